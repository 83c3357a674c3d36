// Stand-in for SA.IOSNative.StoreKit (Stan's Assets iOS Native, StoreKit): the store loads with no products; every purchase fails.
using System;
using System.Collections.Generic;
using SA.Common.Models;

namespace SA.IOSNative.StoreKit
{
    public enum PurchaseState { Purchased, Restored, Deferred, Failed }

    public class Product
    {
        public string Id;
        public string LocalizedPrice;
        public string CurrencyCode;
        public float Price;
    }

    public class PurchaseResult
    {
        public PurchaseResult(string productIdentifier, PurchaseState state)
        {
            ProductIdentifier = productIdentifier;
            State = state;
        }

        public string ProductIdentifier { get; private set; }
        public PurchaseState State { get; private set; }
        public string Receipt { get; private set; }
    }

    public class PaymentManager
    {
        public static event Action<Result> OnStoreKitInitComplete;
        public static event Action<PurchaseResult> OnTransactionComplete;

        public readonly List<string> ProductIds = new List<string>();
        public readonly List<Product> Products = new List<Product>();

        public void AddProductId(string id)
        {
            ProductIds.Add(id);
        }

        public void LoadStore(bool forceLoad)
        {
            if (OnStoreKitInitComplete != null)
                OnStoreKitInitComplete(new Result(true));
        }

        public void BuyProduct(string id)
        {
            if (OnTransactionComplete != null)
                OnTransactionComplete(new PurchaseResult(id, PurchaseState.Failed));
        }

        public Product GetProductById(string id)
        {
            return Products.Find(p => p.Id == id);
        }
    }
}
