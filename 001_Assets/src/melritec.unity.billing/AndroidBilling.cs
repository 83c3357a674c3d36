// Stand-in for the Google Play billing service (not on this machine): the store never connects and every purchase fails.
using System;
using UnityEngine;

namespace melritec.unity.billing
{
    public class AndroidBilling : iBilling
    {
        private bool m_BillingConnected;

        public event Action OnTransactionCompleteError;
        public event Action<string, string, float> OnTransactionCompletePurchased;

        public void Connect()
        {
            Debug.Log("AndroidBilling: billing service not available");
        }

        public bool IsConnected()
        {
            return m_BillingConnected;
        }

        public void Purchase(string id)
        {
            Debug.Log("AndroidBilling: purchase failed " + id);
            if (OnTransactionCompleteError != null)
            {
                OnTransactionCompleteError();
            }
        }
    }
}
