using System;

namespace melritec.unity.pirates.market
{
    // Purchases go through melritec.unity.billing.BillingManager; no connector raises these.
    public static class MarketConnector
    {
        public static event Action OnTransactionCompleteError;
        public static event Action<string, string, float> OnTransactionCompletePurchased;
    }
}
