/*
 * Runs one persistent Unity IAP store listener that loads saved purchase data, builds the product
 * catalogue from productManager and starts store initialization. Awake keeps a single instance,
 * and Start loads the save before initializing. OnInitialized stores the controller and extensions
 * in static fields, and Buy and RestorePurchase check those fields before doing anything. A
 * completed purchase reaches ProcessPurchase, where each receipt is validated and handed to
 * Purchase, which unlocks the matching IAPProduct. A failed purchase goes to purchaseEvent, whose
 * OnFail listener logs it to Firebase Analytics. Restores set purchaseOption so that
 * OnRestoreResult acts only on results it started.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

namespace IAP
{
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        /*These are the 2 things you really need to know to work and interract with the IAP systems.*/
        // The one in charge of all the In-App Purchases. Could be buying things, checking status and so on.
        private static IStoreController m_StoreController;
        // We usually dont mess around with this one. It handles the reciepts.
        private static IExtensionProvider m_StoreExtensionProvider;
        // The save file, for rememering which purchases are completed.
        public static string saveFileName = "JGIEVNPWKDM";
        /// <summary>
        /// Set by the first Awake; Save reads instance.saveFile, so Save needs an Awake to have run
        /// first.
        /// </summary>
        public static IAPManager instance;
        public IAPProductManager productManager;

        public IAPSave saveFile;
        /// <summary>
        /// Acts as a gate: OnRestoreResult handles a result only while this is Restore, then sets
        /// it back to Automatic.
        /// </summary>
        public InitiatedPurchaseOption purchaseOption;

        /// <summary>
        /// True from the call to UnityPurchasing.Initialize until either OnInitialized or
        /// OnInitializeFailed runs.
        /// </summary>
        public bool initializing;

        /// <summary>
        /// Static, so listeners survive scene loads; it is invoked with the failed Product and the
        /// PurchaseFailureReason.
        /// </summary>
        public static PurchaseEvent purchaseEvent = new PurchaseEvent();

        // Use this for instansiation
        private void Awake()
        {
            // The first instance survives scene loads and adds OnFail once; later copies destroy
            // themselves, so the static event never gets a second OnFail listener.
            if(instance == null)
            {
                instance = this;
                DontDestroyOnLoad(this.gameObject);
                purchaseEvent.AddListener(OnFail);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
        // Start is called before the first frame update
        void Start()
        {
            // A null result means nothing could be loaded, and an empty IAPSave is used in its
            // place.
            saveFile = SaveLoadManager.LoadGame<IAPSave>(saveFileName);
            if(saveFile == null)
            {
                saveFile = new IAPSave();
            }

            // Runs after the save is ready, so store callbacks never see a null saveFile.
            InitializePurchasing();
        }
        #region Buy logic
        /* Call this to initialize the IAP system. */
        private void InitializePurchasing()
        {
            // A repeated call does not rebuild the catalogue once the controller and extensions
            // are stored.
            if(IsInitialized())
            {
                return;
            }
            initializing = true;
            var builder = productManager.AddProducts();
            // Initialization is asynchronous: the outcome arrives later through OnInitialized or
            // OnInitializeFailed on this listener.
            UnityPurchasing.Initialize(this, builder);
        }

        /*When the system inizilizes successfully.*/
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            initializing = false;
            // Both fields have to be set before IsInitialized returns true.
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;

        }

        /*When the system inizilizes but it Fails.*/
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Only the flag is cleared; the static fields stay null, so later Buy and Restore
            // calls keep taking their failure branch.
            initializing = false;
        }

        /*Confirm if the store is initialized*/
        public bool IsInitialized() { return m_StoreController != null && m_StoreExtensionProvider != null; }

        /*Make a purchase with this function. Using the unity ID to set up.*/
        public void Buy(string unityID)
        {
            if (IsInitialized())
            {
                // Returns null when the ID is not in the catalogue built by productManager.
                Product product = m_StoreController.products.WithID(unityID);

                if (product != null && product.availableToPurchase)
                {
                    // The store answers later through ProcessPurchase on success or
                    // OnPurchaseFailed on failure.
                    m_StoreController.InitiatePurchase(product);

                    Debug.Log("Waiting reponse from app store... Product: " + unityID);

                }
                else
                {
                    Debug.Log("Cannot find product: " + unityID + " Product: " + product);
                }
            }
            else
            {
                // Calling Buy before initialization only runs the failure callback, which clears
                // initializing; no purchase is attempted.
                OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
            }

        }
        public void RestorePurchase()
        {
            if (IsInitialized())
            {
                // Set before either branch, because OnRestoreResult ignores any result that
                // arrives while this is not Restore.
                purchaseOption = InitiatedPurchaseOption.Restore;
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
                {
                    // On Apple platforms the restore goes through the store extension, and its
                    // boolean result is passed to OnRestoreResult.
                    var appleExtensions = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                    appleExtensions.RestoreTransactions((result)=>{OnRestoreResult(result);});
                }
                else
                {
                    // On other platforms the store is not called; the restore succeeds when any
                    // book has a receipt. For example, three books with one receipt gives true,
                    // and an empty books array gives false.
                    bool unlockItem = false;
                    for(int i = 0; i < productManager.books.Length; i++)
                    {
                        if(HasPurchased(productManager.books[i].unity_ID))
                        {
                            unlockItem = true;
                        }
                    }
                    if(unlockItem)
                    {
                        OnRestoreResult(true);
                    }
                    else
                    {
                        OnRestoreResult(false);
                    }
                }
            }
            else
            {
                OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
            }
        }
        public void OnRestoreResult(bool isSuccess)
        {
            // Drops results from restores this class did not start, such as a second callback
            // after the flag was reset.
            if(purchaseOption != InitiatedPurchaseOption.Restore)
            {
                return;
            }
            if(isSuccess)
            {
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Restore_Purchase", "Result", "Success");
                EventManager.soundEvent.Invoke("Achievement", Audio.VolumeType.SFX);
                EventManager.popUpEvent.Invoke("Restore purchase successful!", null, PopUpType.LongText, new string[] { "Ok" });
                
            }
            else
            {
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Restore_Purchase", "Result", "Failed");
                EventManager.popUpEvent.Invoke("Restore purchase failed!", null, PopUpType.LongText, new string[] { "Ok" });
            }
            // Reset after either outcome, so any later callback is ignored.
            purchaseOption = InitiatedPurchaseOption.Automatic;
        }

        /*Confirm if the product has a reciept in our store controller.*/
        public bool HasPurchased(string unity_ID)
        {
            // Reads the receipt flag of the product with that ID from the controller, so it needs
            // the store to be initialized.
            return m_StoreController.products.WithID(unity_ID).hasReceipt;
        }

        /*This is here just if the user has connection problems. For example if the app store call the purchase confirmation several times while disconnected.
        The system consider the purchase unreliable and must validate it. This function process the reciept, unlock the product, and save it in the device.*/
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // The validator checks receipts against the Google Play and Apple tangle data and the
            // app's bundle identifier.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
             try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(e.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log("Processing purchase: " + productReceipt);
                    // Every validated receipt is unlocked, which on Apple stores can mean several
                    // products from one receipt.
                    Purchase(productReceipt);
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("IAP Security exception.");
            }
            // Returned both after validation and after an IAPSecurityException, so the store
            // treats the transaction as finished either way.
            return PurchaseProcessingResult.Complete;
        }

        /*Here also just in case of connection troubles, this tells ut he reciept was already successfully validate.*/
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            /*We can call things this way, to check the reason for the failure, and make actions if needed. For example, play a sound for the player.
            Check the purchaseFailureReason enumerator for more information.*/
            if(p == PurchaseFailureReason.DuplicateTransaction)
            {
                // A duplicate transaction means the product was already paid for, so its existing
                // receipt is validated and unlocked in the same way as in ProcessPurchase.
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
                 try
                {
                    // On Google Play, result has a single product ID.
                    // On Apple stores, receipts contain multiple products.
                    var result = validator.Validate(i.receipt);
                    // For informational purposes, we list the receipt(s)
                    foreach (IPurchaseReceipt productReceipt in result)
                    {
                        Debug.Log("Processing purchase: " + productReceipt);
                        Purchase(productReceipt);
                    }
                }
                catch (IAPSecurityException e)
                {
                    Debug.Log("IAP Security exception error. " + e.Message);
                }
                catch (System.Exception e)
                {
                    Debug.Log("Generic exception error. " + e.Message);
                }
            }
            
            /*No matter what, if the purchase fails, Invoke the event listeners.*/
            purchaseEvent.Invoke(i, p);
        }

        private void OnFail(Product i, PurchaseFailureReason p)
        {
            // The enum name of the reason is appended to the logged result.
            Firebase.Analytics.FirebaseAnalytics.LogEvent("Purchase_Event", "Result", "Failed with reason: " + p.ToString());
        }

        /*Here we define what to do in case of purchase was success, to make it simpler.*/
        private void Purchase(IPurchaseReceipt receipt)
        {
            // Looks up the local product by the productID that the validated receipt carries.
            IAPProduct product = productManager.GetProduct(receipt.productID);
            Debug.Log("Purchasing: " + product.unity_ID);

            try
            {
                // Exceptions from the product's own unlock are logged and swallowed, so the
                // remaining receipts in the caller's loop still get processed.
                product.Purchase(receipt);
            }
            catch(System.Exception e)
            {
                Debug.Log("Error: " + e.Message + "\n");
            }
            
        }

        /*For the next 2 functions. Unlock() invokes a function to unlock what is selected. And Save() saves the data, no matter where the program closes.
        just remember to invoke it whenever you close the app.*/
        private void Unlock()
        {
            // Unlocks whichever book SelectionManager currently holds as BookToPurchase, without
            // looking at any receipt.
            SelectionManager.instance.BookToPurchase.Purchase();
        }

        public static void Save()
        {
            // Writes the live instance's saveFile under saveFileName.
            SaveLoadManager.SaveGame(instance.saveFile, saveFileName);
        }
        #endregion
    }

}
