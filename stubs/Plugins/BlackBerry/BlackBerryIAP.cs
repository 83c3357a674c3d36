// Stand-in for BlackBerryIAP (BlackBerry 10 in-app payments plug-in for Unity): purchases and price requests fail.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackBerryIAP : MonoBehaviour
{
    public enum ErrorCode { UserCancelled, PaymentError }

    public class ErrorEventArgs
    {
        public ErrorCode Error;
        public string ErrorText, RequestId;
    }

    public class PurchaseEventArgs
    {
        public string DigitalGoodSKU, RequestId;
    }

    public class PriceEventArgs
    {
        public string Price, DigitalGoodSKU, RequestId, RenewalPrice, InitialPeriod;
    }

    public class ExistingPurchase
    {
        public string DigitalGoodSku, PurchaseId, Date, LicenseKey, Metadata;
    }

    public class ExistingSubscription : ExistingPurchase
    {
        public string ItemState, StartDate, EndDate, InitialPeriod;
    }

    public class ExistingPurchasesEventArgs
    {
        public List<ExistingPurchase> ExistingPurchases = new List<ExistingPurchase>();
        public List<ExistingSubscription> ExistingSubscriptions = new List<ExistingSubscription>();
    }

    public class CancelSubscriptionEventArgs
    {
        public string RequestId, PurchaseId;
        public bool Cancelled;
    }

    public class IsSubscriptionActiveEventArgs
    {
        public string RequestId;
        public bool Active;
    }

    public static event Action<PurchaseEventArgs> PurchaseSuccessfulEvent;
    public static event Action<ErrorEventArgs> PurchaseFailedEvent;
    public static event Action<PriceEventArgs> GetPriceSuccessfulEvent;
    public static event Action<ErrorEventArgs> GetPriceFailedEvent;
    public static event Action<ExistingPurchasesEventArgs> ExistingPurchasesSuccessfulEvent;
    public static event Action<ErrorEventArgs> ExistingPurchasesFailedEvent;
    public static event Action<IsSubscriptionActiveEventArgs> IsSubscriptionActiveSuccessfulEvent;
    public static event Action<ErrorEventArgs> IsSubscriptionActiveFailedEvent;
    public static event Action<CancelSubscriptionEventArgs> CancelSubscriptionSuccessfulEvent;
    public static event Action<ErrorEventArgs> CancelSubscriptionFailedEvent;

    public static bool LocalTesting { get; private set; }

    private static int s_RequestId;

    public static void SetConnectionMode(bool localTesting)
    {
        LocalTesting = localTesting;
    }

    public static void Purchase(string sku, string name, string metadata, string purchaseAppName, string purchaseAppIcon, string extraParameterKey, string extraParameterValue)
    {
        if (PurchaseFailedEvent != null)
            PurchaseFailedEvent(Failure(sku));
    }

    public static void GetPrice(string sku)
    {
        if (GetPriceFailedEvent != null)
            GetPriceFailedEvent(Failure(sku));
    }

    private static ErrorEventArgs Failure(string sku)
    {
        return new ErrorEventArgs { Error = ErrorCode.PaymentError, ErrorText = "payment service not available: " + sku, RequestId = (++s_RequestId).ToString() };
    }
}
