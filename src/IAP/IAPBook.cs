/*
 * A purchasable book that records ownership by adding its bookName to an encrypted string in
 * IAPManager's save file. The receipt overload grants the book only when the receipt's product ID
 * matches one of the product's IDs. The parameterless overload decrypts, appends, re-encrypts and
 * saves, and it gives user feedback only when purchaseOption is Manual.
 */
using CoreUtils.Utilities;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Purchasing.Security;

namespace IAP
{
	public class IAPBook : IAPProduct
	{
		public string buyText;
		public string bookName;
		public string price;

		public override void Purchase(IPurchaseReceipt receipt)
		{
			if (CheckID(receipt.productID))
			{
				Purchase();
			}
		}

		public override void Purchase()
		{
            string booksStr = string.Empty;
            // An empty saved value means no books are owned yet, so decryption is skipped and the
            // string starts empty.
            if (!string.IsNullOrEmpty(IAPManager.instance.saveFile.books))
            {
                booksStr = CryptoUtility.Decrypt(IAPManager.instance.saveFile.books, IAPManager.saveFileName);
            }

            // Appending only when the name is absent keeps repeat purchases and restores from
            // adding the name again.
            if (!booksStr.Contains(bookName))
            {
                booksStr += bookName;
            }
		
            // The whole string is re-encrypted with saveFileName as the key and saved at once, so
            // ownership survives even if the feedback below never runs.
            IAPManager.instance.saveFile.books = CryptoUtility.Encrypt(booksStr, IAPManager.saveFileName);
            IAPManager.Save();

            switch (IAPManager.instance.purchaseOption)
            {
                // Automatic and Restore purchases save quietly, with no event, sound or pop-up.
                case InitiatedPurchaseOption.Automatic:
                    break;
                case InitiatedPurchaseOption.Manual:
                    EventManager.TriggerEvent("OnPurchaseSuccessful");
                    FirebaseAnalytics.LogEvent("Purchase_Event", "Result", "Successfully purchased " + bookName);
                    EventManager.soundEvent.Invoke("Achievement", Audio.VolumeType.SFX);
                    EventManager.popUpEvent.Invoke("Purchase successful! Thank you", null, PopUpType.LongText, "Ok");
                    break;
                case InitiatedPurchaseOption.Restore:
                    break;
            }
		}
	}
}
