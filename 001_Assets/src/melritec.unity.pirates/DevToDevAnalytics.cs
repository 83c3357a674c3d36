/*
 * Implements the IAnalyticTracker contract with members that all have empty bodies, so each
 * tracking call returns at once without storing or sending anything. No state is kept, so the
 * order of calls, including Dispatch, makes no difference.
 */
namespace melritec.unity.pirates
{
    using melritec.unity.pirates.playerData;
    using melritec.unity.analytics;

    public class DevToDevAnalytics : IAnalyticTracker
    {
        public DevToDevAnalytics()
        {
            
        }

		/// <summary>
		/// The passed PlayerData is not kept, so later Track calls carry no player context.
		/// </summary>
		public void SetPlayerData(PlayerData playerData)
        {

        }

		/// <summary>
		/// The Track overloads take zero to four extra string parameters, and none of them reads
		/// its arguments.
		/// </summary>
		public void Track(string data)
        {
        }

        public void Track(string data, string param)
        {
        }

        public void Track(string data, string param1, string param2)
        {
        }

        public void Track(string data, string param1, string param2, string param3)
        {
        }

        public void Track(string data, string param1, string param2, string param3, string param4)
        {
        }

        public void TrackTutorialStepAnalytics(string eventName, int step)
        {
        }

        public void TrackLevelUpAnalytics(string eventName, int level, int gold, int rum, int crystals, int singleMissionsOpen)
        {
        }

        public void TrackRealPaymentAnalytics(string eventName, float price, string productID, string marketType)
        {
        }

        public void TrackCurrencyAccrualAnalytics(int amount, string currencyName, int accuralType)
        {
        }

        public void TrackSocialNetworkConnectAnalytics(int socialNetwork)
        {
        }

        public void TrackPostingToSocialNetworkAnalytics(int socialNetwork, string reason)
        {
        }

        public void Dispatch()
        {
        }

		/// <summary>
		/// Like the four-argument overload, this one ignores every argument, so null strings are
		/// accepted.
		/// </summary>
		public void TrackRealPaymentAnalytics(string eventName, float price, string productID, string marketType, string transactionIdentifier, string currencyCode)
        {
        }
    }
}
