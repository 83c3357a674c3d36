using melritec.unity.pirates.playerData;

namespace melritec.unity.analytics
{
    public interface IAnalyticTracker
    {
        void SetPlayerData(PlayerData playerData);
        void Track(string data);
        void Track(string data, string param);
        void Track(string data, string param1, string param2);
        void Track(string data, string param1, string param2, string param3);
        void Track(string data, string param1, string param2, string param3, string param4);
        void TrackTutorialStepAnalytics(string eventName, int step);
        void TrackRealPaymentAnalytics(string eventName, float price, string productID, string marketType, string transactionIdentifier, string currencyCode);
        void TrackCurrencyAccrualAnalytics(int amount, string currencyName, int accuralType);
        void TrackPostingToSocialNetworkAnalytics(int socialNetwork, string reason);
        void Dispatch();
    }
}
