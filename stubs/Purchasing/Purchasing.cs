// Stand-in for Unity IAP (namespace UnityEngine.Purchasing). Not the real library: no billing
// service is rebuilt. The store initializes with the products it was given, every product is
// available and unpaid (no receipt), and a purchase answers OnPurchaseFailed(product, UserCancelled),
// unless the host sets UnityPurchasing.NextPurchaseSucceeds before it: then that one purchase goes
// through, the product gets a receipt made by this store and ProcessPurchase is called with it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable = 1
    }

    public enum PurchaseFailureReason
    {
        UserCancelled = 1,
        DuplicateTransaction
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    /// <summary>
    /// Receives the store's answers.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>
    /// The initialized store.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    /// <summary>
    /// Gives the store-specific extensions.
    /// </summary>
    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    /// <summary>
    /// The Apple store's extension.
    /// </summary>
    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    /// <summary>
    /// A product of the store.
    /// </summary>
    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        internal Product(string id)
        {
            definition = new ProductDefinition(id);
        }

        public override string ToString()
        {
            return definition.id;
        }
    }

    /// <summary>
    /// The store's products.
    /// </summary>
    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    /// <summary>
    /// A purchase that went through.
    /// </summary>
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    /// <summary>
    /// Store ids of one product, filled with a collection initializer {id, storeName}.
    /// </summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>
    /// The purchasing module.
    /// </summary>
    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    /// <summary>
    /// The products the store is started with.
    /// </summary>
    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public void AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (!productIds.Contains(id))
            {
                productIds.Add(id);
            }
        }
    }

    /// <summary>
    /// Starts the store.
    /// </summary>
    public static class UnityPurchasing
    {
        /// <summary>
        /// Host-facing: the next purchase goes through (the product gets a receipt and ProcessPurchase
        /// is called) instead of answering UserCancelled. Used up by that purchase.
        /// </summary>
        public static bool NextPurchaseSucceeds;

        /// <summary>
        /// Initializes the store with the builder's products; OnInitialized is called synchronously.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener);
            foreach (string id in builder.productIds)
            {
                store.products.all.Add(new Product(id));
            }
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store behind the controller and the extensions.
    /// </summary>
    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        const string ReceiptMarker = "StandInStore";

        /// <summary>Receipts this store has made; only these pass the validator.</summary>
        static readonly HashSet<string> issuedReceipts = new HashSet<string>();
        static int transactionCount;

        readonly IStoreListener listener;
        readonly ProductCollection productCollection = new ProductCollection();

        public ProductCollection products { get { return productCollection; } }

        public StandInStore(IStoreListener listener)
        {
            this.listener = listener;
        }

        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.NextPurchaseSucceeds)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            UnityPurchasing.NextPurchaseSucceeds = false;
            transactionCount++;
            product.receipt = ReceiptMarker + "|" + product.definition.id + "|" + transactionCount;
            issuedReceipts.Add(product.receipt);
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>()
        {
            return this is T extension ? extension : default(T);
        }

        /// <summary>
        /// Hands every product bought here to ProcessPurchase again; answers whether there was one.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            bool restored = false;
            foreach (Product product in productCollection.all)
            {
                if (product.hasReceipt)
                {
                    restored = true;
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
            callback(restored);
        }

        /// <summary>
        /// The product id of a receipt this store made, or null for any other string.
        /// </summary>
        internal static string ProductIdOf(string receipt)
        {
            if (receipt == null || !issuedReceipts.Contains(receipt))
            {
                return null;
            }
            return receipt.Split('|')[1];
        }
    }
}
