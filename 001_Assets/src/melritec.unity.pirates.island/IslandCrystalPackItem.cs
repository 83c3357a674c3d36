namespace melritec.unity.pirates.island {
	using System;
	using UnityEngine;
	using melritec.unity.pirates.windows;
	using melritec.unity.analytics;
	using Sfs2X.Entities.Data;
	using MiniJSON;

	public class IslandCrystalPackItem : IslandTreasureShopItem {
		public string Id;
		public playerData.CrystallPacksData.CrystalPackTypes AndroidPackType;
		public playerData.CrystallPacksData.CrystalPackTypes IOSPackType;

		public GameObject SaleParent;
		public UILabel SaleLabel;

		public GameObject PackTypeParent;
		public UILabel PackTypeLabel;
		public UISprite PackTypeSprite;

		public playerData.CrystallPacksData.CrystalPackTypes PackType {
			get{
				if(!m_IsInitialized) {
					Initialize();
				}
				return m_PackType;}
			set{ m_PackType = value;}
		}

		public string MarketCost {
			set {m_MarketCost = value;}
		}
		private bool m_IsInitialized = false;
		private playerData.CrystallPacksData.CrystalPackTypes m_PackType;
		private string m_MarketCost = string.Empty;

		protected override void Start() {
			base.Start();
			Name.text = LocalizationManager.GetText("MoneyType" + Id);
			if(!m_IsInitialized) {
				Initialize();
			}
		}

		private void Initialize() {
			m_PackType = AndroidPackType;
			m_IsInitialized = true;
		}

		public override void OnTreasureBuy() {
			GameSettings.Instance.Player.RequestServerTime(ServerTimeReceived);
		}

		public void EnableSale(int salePercent) {
			if(salePercent > 0) {
				if(salePercent < 100) {
					SaleLabel.text = string.Format("- {0}%", salePercent);
				} else {
					SaleLabel.text = LocalizationManager.GetText("SaleTitle");
				}
				
				SaleParent.SetActive(true);
			}
		}

		public void EnablePackType(playerData.CrystallPacksData.SpecialOffer offer) {
			switch(offer) {
			case playerData.CrystallPacksData.SpecialOffer.BestOffer:
				PackTypeLabel.text = LocalizationManager.GetText("ShopBestOffer");
				PackTypeSprite.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.PackTypeBestOffer);
				PackTypeParent.gameObject.SetActive(true);
				break;
			case playerData.CrystallPacksData.SpecialOffer.Popular:
				PackTypeLabel.text = LocalizationManager.GetText("ShopPopular");
				PackTypeSprite.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.PackTypePopular);
				PackTypeParent.gameObject.SetActive(true);
				break;
			default:
				break;
			}
		}

		private void ServerTimeReceived(SFSObject data) {
			InformationWindowsManager.IsShowingExternal = true;
			melritec.unity.billing.BillingManager.OnTransactionCompletePurchased += MarketConnection_OnTransactionCompletePurchased;
			melritec.unity.billing.BillingManager.OnTransactionCompleteError += MarketConnection_OnTransactionCompleteError;

			//	функция покупки
			melritec.unity.billing.BillingManager.Purchase(playerData.CrystallPacksData.GetCrystalPackNameByType(
				m_PackType));
		}

		private void BuyCrystalPackReceived(SFSObject data) {
			if(data.ContainsKey("addedCrystals")) {
				GameSettings.Instance.Player.PlayerResources.CrystalMoney += data.GetInt("addedCrystals");
			} else {
				Debug.LogError("Error: No addedCrystals key");
			}
			melritec.unity.pirates.ui.island.IslandUIManager.Instance.UpdateUIResources();
			IslandShopManager.Instance.CloseWindow();
		}

		private void ServerTimeReceivedIOS(SFSObject data) {
			AnalyticsEvents.AnalyticsSubEventTypes marketType = AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeGoogle;
			#if UNITY_IOS
			marketType = AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeApple;
			#endif
			Analytics.TrackAnalytics(AnalyticsEvents.
				EventName(AnalyticsEvents.AnalyticsEventTypes.InAppTry),
				AnalyticsEvents.SubEventName(marketType),
				Id,
				m_MarketCost);

			InformationWindowsManager.IsShowingExternal = true;
			IslandShopManager.Instance.EnableInput(false, transform.parent.transform.parent.GetComponent<IslandShopTab>());
			market.MarketConnector.OnTransactionCompletePurchased += MarketConnection_OnTransactionCompletePurchased;
			market.MarketConnector.OnTransactionCompleteError += MarketConnection_OnTransactionCompleteError;
		}

		private void MarketConnection_OnTransactionCompletePurchased(string transactionIdentifier, string currencyCode, float price) {
			melritec.unity.billing.BillingManager.OnTransactionCompletePurchased -= MarketConnection_OnTransactionCompletePurchased;
			melritec.unity.billing.BillingManager.OnTransactionCompleteError -= MarketConnection_OnTransactionCompleteError;
			InformationWindowsManager.IsShowingExternal = false;

			// MAT tracking
			try {
				MAT(this.PackType);
			} catch (Exception ex) {
				Debug.LogError("ERROR IN MAT: " + ex.Message);
			}

			// Analytics
			AnalyticsEvents.AnalyticsSubEventTypes marketType = AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeGoogle;
			#if UNITY_IOS
			marketType = AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeApple;
			#endif
			Analytics.TrackRealPaymentAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.InAppSuccess),
				price,
				playerData.CrystallPacksData.GetCrystalPackNameByType(this.PackType),
				AnalyticsEvents.SubEventName(marketType),
				transactionIdentifier, currencyCode);
			Analytics.TrackAnalytics(AnalyticsEvents.EventName(
				AnalyticsEvents.AnalyticsEventTypes.InAppSuccess),
				AnalyticsEvents.SubEventName(marketType),
				Id, 
				m_MarketCost);
			Analytics.Dispatch();

			Application.LoadLevel(Application.loadedLevel);

			Debug.Log("Complete");
		}

		private void MarketConnection_OnTransactionCompleteError() {
			melritec.unity.billing.BillingManager.OnTransactionCompletePurchased -= MarketConnection_OnTransactionCompletePurchased;
			melritec.unity.billing.BillingManager.OnTransactionCompleteError -= MarketConnection_OnTransactionCompleteError;
			InformationWindowsManager.IsShowingExternal = false;

			AnalyticsEvents.AnalyticsSubEventTypes marketType = AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeGoogle;
			#if UNITY_IOS
			marketType = AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeApple;
			#endif
			Analytics.TrackAnalytics(AnalyticsEvents.
				EventName(AnalyticsEvents.AnalyticsEventTypes.InAppError),
				AnalyticsEvents.SubEventName(marketType),
				Id,
				m_MarketCost);

			Application.LoadLevel(Application.loadedLevel);
			Analytics.Dispatch();

			Debug.LogError("Error in transaction");
		}

		private void MAT(playerData.CrystallPacksData.CrystalPackTypes type) {
			playerData.CrystallPacksData.CrystalPackData data = null;
			try {
				data = playerData.CrystallPacksData.GetCrystallPackData(type);
			} catch {
				throw new Exception();
			}
		}
	}
}
