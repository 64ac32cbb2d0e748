using UnityEngine;

namespace IAP
{
    /// <summary>
    /// Button that buys its book: picks it for the purchase, marks the purchase as the player's own
    /// and opens the parental gate when the lock is on.
    /// </summary>
    public class BuyBookButton : MonoBehaviour
    {
        public IAPProduct product;

        public void OnPointerClick()
        {
            SelectionManager.instance.BookToPurchase = product;
            IAPManager.instance.purchaseOption = InitiatedPurchaseOption.Manual;
            if (Settings.parentalLock)
            {
                ParentalGateManager.SetActive(true, ParentalEventType.IAP);
            }
            else
            {
                // With the lock off, this raises the same event a correct gate answer would.
                EventManager.parentalGateEvent.Invoke(true, ParentalEventType.IAP);
            }
        }
    }
}
