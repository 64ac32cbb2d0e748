/*
 * The base component for store products. It holds the Unity, Android and iOS IDs and the product
 * type used to register the product with Unity IAP. Every instance listens for parental gate
 * answers. After a successful IAP answer, an instance buys itself only if it is SelectionManager's
 * BookToPurchase, so only one of the many listeners starts a purchase.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;

namespace IAP
{
    public class IAPProduct : MonoBehaviour
    {
        public string unity_ID;
        public string androidId;
        public string iosId;

        public ProductType productType;

        private void OnEnable()
        {
            EventManager.parentalGateEvent.AddListener(OnParentalGateEvent);
        }

        private void OnDisable()
        {
            EventManager.parentalGateEvent.RemoveListener(OnParentalGateEvent);
        }

        private void OnParentalGateEvent(bool isAnswer, ParentalEventType eventType)
        {
            if (eventType == ParentalEventType.IAP)
            {
                if (isAnswer)
                {
                    // The comparison is by unity_ID, so products that share a unity_ID would all
                    // call Buy.
                    if (SelectionManager.instance.BookToPurchase.unity_ID == unity_ID)
                    {
                        IAPManager.instance.Buy(unity_ID);
                    }
                }
            }               
        }

        /// <summary>
        /// Both Purchase overloads do nothing here; IAPBook overrides them to record ownership.
        /// </summary>
        public virtual void Purchase(IPurchaseReceipt receipt){ }

        protected bool CheckID(string id)
        {
            // A receipt may carry the cross-store unity_ID or either store-specific ID, and any of
            // them counts as a match.
            return id == unity_ID || id == androidId || id == iosId;
        }

        public virtual void Purchase(){ }
    }


    [Serializable]
    public class GameInfo
    {
        public int id;
        public string unity_id;
        public string fullPrice;
        public string halfPrice;
    }
}
