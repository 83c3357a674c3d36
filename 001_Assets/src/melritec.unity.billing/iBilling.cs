using System;

namespace melritec.unity.billing
{
    public interface iBilling
    {
        event Action OnTransactionCompleteError;
        event Action<string, string, float> OnTransactionCompletePurchased;

        void Connect();
        bool IsConnected();
        void Purchase(string id);
    }
}
