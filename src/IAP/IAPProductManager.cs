/*
 * Keeps a dictionary of products keyed by unity_ID, built from the books array, and turns it into
 * a Unity IAP ConfigurationBuilder with the Apple and Google IDs of each product. Awake builds the
 * dictionary, but AddProducts and GetProduct build it themselves if they run first, using the
 * initialized flag. GetProduct falls back to matching Android IDs. HasAccess decrypts the
 * owned-books string that IAPBook.Purchase writes and checks it against the books' names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using CoreUtils.Utilities;

namespace IAP
{
    public class IAPProductManager : MonoBehaviour
    {
        private Dictionary<string, IAPProduct> products = new Dictionary<string, IAPProduct>();

        [Header("Non Consumables")]
        public IAPBook[] books;

        private bool initialized = false;

        private void Awake()
        {
            InitializeDictionary();
        }

        public ConfigurationBuilder AddProducts()
        {
            // The builder uses the standard purchasing module; the caller passes it on to
            // initialize Unity IAP.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            if (!initialized)
            {
                InitializeDictionary();
            }

            foreach (KeyValuePair<string, IAPProduct> keyPair in products)
            {
                // Each product is registered under its unity_ID, with its iOS and Android IDs
                // mapped to the store names, so each store uses its own ID.
                builder.AddProduct(keyPair.Value.unity_ID, keyPair.Value.productType, new IDs{
                    {keyPair.Value.iosId, AppleAppStore.Name},
                    {keyPair.Value.androidId, GooglePlay.Name}
                    });
            }
            Debug.Log("Added all the products to IAP.");
            return builder;
        }

        private void InitializeDictionary()
        {
            // The flag is set before filling, so later calls to AddProducts or GetProduct don't
            // rebuild the dictionary.
            initialized = true;

            // Initialize the dictionary containing the products
            AddToDictionary(books);
        }

        private void AddToDictionary(IAPProduct[] productsToAdd)
        {
            IAPProduct product = null;
            for (int i = 0; i < productsToAdd.Length; i++)
            {
                // If unity_IDs repeat, the first book wins. For example, with books[0] and
                // books[2] both set to "bookA", only books[0] is registered and returned.
                if (products.TryGetValue(productsToAdd[i].unity_ID, out product))
                {
                }
                else
                {
                    products.Add(productsToAdd[i].unity_ID, productsToAdd[i]);
                }
            }
        }

        public IAPProduct GetProduct(string unityID)
        {
            if (!initialized)
            {
                Debug.Log("Initializing dictionary...");
                InitializeDictionary();
            }

            IAPProduct product;
            if (products.TryGetValue(unityID, out product))
            {
                Debug.Log("Product found!");
                return product;
            }
            else
            {
                // A linear fallback that compares the argument only with androidId, so a Google
                // Play product ID still finds its product.
                foreach (KeyValuePair<string, IAPProduct> keyPair in products)
                {
                    if (keyPair.Value.androidId == unityID)
                    {
                        return keyPair.Value;
                    }
                }
            }

            Debug.Log("Product not found!");
            return null;
        }

        public bool HasAccess(string bookName)
        {
            string booksStr = string.Empty;
            if (!string.IsNullOrEmpty(IAPManager.instance.saveFile.books))
            {
                booksStr = CryptoUtility.Decrypt(IAPManager.instance.saveFile.books, IAPManager.saveFileName);
            }

            // Returns true as soon as the decrypted string contains the name of any book in the
            // array; an empty save file gives false unless a bookName is empty.
            for (int i = 0; i < books.Length; i++)
            {
                if (booksStr.Contains(books[i].bookName))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
