/*
 * Static methods pass calls to one billing backend, and the backend's purchase results are
 * re-raised as public events. The static constructor creates an AndroidBilling instance and
 * subscribes to both of its events before any Connect, IsConnected or Purchase call reaches it.
 * Results go through private handlers that log the outcome and then forward it.
 */
using UnityEngine;
using System;


namespace melritec.unity.billing
{
    public static class BillingManager
    {
        public static event Action OnTransactionCompleteError;
        /// <summary>
        /// Arguments are the product ID, currency code and price, passed through unchanged from the
        /// backend.
        /// </summary>
        public static event Action<string, string, float> OnTransactionCompletePurchased;



        /// <summary>
        /// Set once in the static constructor and shared by every static member.
        /// </summary>
        private static iBilling m_Billing;

        static BillingManager()
        {
            m_Billing = new AndroidBilling();
            m_Billing.OnTransactionCompletePurchased += m_MarketConnector_OnTransactionCompletePurchased;
            m_Billing.OnTransactionCompleteError += m_MarketConnector_OnTransactionCompleteError;
        }

        public static void Connect()
        {
            m_Billing.Connect();
        }

        public static bool IsConnected()
        {
            return m_Billing.IsConnected();
        }

        public static void Purchase(string id)
        {
            m_Billing.Purchase(id);
        }

        private static void m_MarketConnector_OnTransactionCompletePurchased(string productID, string currencyCode, float price)
        {
            Debug.Log("BILLING : OnTransactionComplete Purchased");
            // With no subscribers the event is skipped, but the log line above still runs.
            if (OnTransactionCompletePurchased != null)
                OnTransactionCompletePurchased(productID, currencyCode, price);
        }

        private static void m_MarketConnector_OnTransactionCompleteError()
        {
            Debug.LogError("BILLING : OnTransactionComplete Error");
            if (OnTransactionCompleteError != null)
                OnTransactionCompleteError();
        }
    }
}
