using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace IAP
{
    /// <summary>
    /// Raised when a purchase fails, with the product and the store's reason.
    /// </summary>
    public class PurchaseEvent : UnityEvent<Product, PurchaseFailureReason> { }
}
