// Stand-in for Unity IAP receipt validation (namespace UnityEngine.Purchasing.Security) and the
// generated tangle classes. Not the real library: the tangle data is empty and nothing decodes it;
// the validator accepts only receipts made by the stand-in store.
using System;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// One validated purchase in a receipt.
    /// </summary>
    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    /// <summary>
    /// Thrown for a receipt that does not validate.
    /// </summary>
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Google Play key data; holds none.
    /// </summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>
    /// Apple root certificate data; holds none.
    /// </summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>
    /// Validates receipts. The key data is not used.
    /// </summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>
        /// One receipt with the product id for a receipt the stand-in store made; otherwise throws IAPSecurityException.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            string productId = StandInStore.ProductIdOf(unityIAPReceipt);
            if (productId == null)
            {
                throw new IAPSecurityException("Receipt not made by this store.");
            }
            return new IPurchaseReceipt[] { new Receipt(productId) };
        }

        class Receipt : IPurchaseReceipt
        {
            public string productID { get; private set; }

            public Receipt(string productID)
            {
                this.productID = productID;
            }

            public override string ToString()
            {
                return productID;
            }
        }
    }
}
