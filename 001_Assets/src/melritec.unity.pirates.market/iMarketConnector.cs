/*
 * Internal contract for a market connection that reports connection, connection failure and
 * transaction outcomes through events. It also covers achievements, a device identifier and
 * billing, including two Purchase overloads: both take a product id, and one also carries a
 * payload string.
 */
using System;
using melritec.unity.pirates.playerData;


namespace melritec.unity.pirates.market {

	internal interface iMarketConnector
	{
		bool AchivementsLoaded { get; }
		event Action OnConnected;
		event Action OnConnectionFailed;
		event Action OnTransactionCompleteError;
		/// <summary>
		/// Handlers receive two strings and then a float, in that order.
		/// </summary>
		event Action<string, string, float> OnTransactionCompletePurchased;

		void Connect();
		void Disconnect();
		bool IsConnected();
		string DeviceID();
		void ShowAchivementsUI();
		void IncrementAchivement(AchivementTypes type, int curState, int maxState, int level);
		void ResetAchivement(string id);
		void MergeAchivements();
		void ResetAchivements();
		void BillingConnect();
		bool IsBillingConnected();
		void Purchase(string id);
		void Purchase(string id, string payload);
	}
}
