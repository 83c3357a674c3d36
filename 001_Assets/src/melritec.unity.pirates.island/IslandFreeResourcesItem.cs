/*
 * Shop item offering free rum or gold. Whichever Init override runs picks a FreeResources
 * strategy, and a buy on an active item is handed to that strategy. Rum opens the rewarded-video
 * approval window and tracks its analytics event, while gold only tracks the trial-pay offer
 * event.
 */
namespace melritec.unity.pirates.island {
	using UnityEngine;
	using melritec.unity.pirates.windows;
	using melritec.unity.analytics;

	public class IslandFreeResourcesItem : IslandBaseResourceItem {
		public UILabel FreeLabel;
		public UISprite FreeLabelBG;
		private const int m_RumAmount = 250;

		private FreeResources m_FreeResources;

		public override void OnTreasureBuy() {
			if(!isActive) {
				return;
			}
			m_FreeResources.GetFreeResources();
		}

		protected override void InitRum() {
			base.InitRum();
			Name.text = LocalizationManager.GetText("FillRes");
			FreeLabel.text = LocalizationManager.GetText("FreeTitle");
			// Only the rum variant renames the item with the FillRes text.
			m_FreeResources = new FreeRum();
		}

		protected override void InitGold() {
			base.InitGold();
			FreeLabel.text = LocalizationManager.GetText("FreeTitle");
			m_FreeResources = new FreeGold();
		}

		/// <summary>
		/// Dims the free label and its background to half alpha, on top of the base disabled look.
		/// </summary>
		public override void DisableItem() {
			base.DisableItem();
			FreeLabel.alpha = 0.5f;
			FreeLabelBG.alpha = 0.5f;
		}

		private interface FreeResources {
			void GetFreeResources();
		}

		private class FreeRum : FreeResources {
			#region FreeResources implementation
			public void GetFreeResources() {
				island.WindowApproveRewardedVideo iw = (island.WindowApproveRewardedVideo)IslandWindowsManager.Instance.ShowApproveRewardedVideoWindow();
				Analytics.TrackAnalytics(AnalyticsEvents.
				EventName(AnalyticsEvents.AnalyticsEventTypes.RewardedVideoOpenFromShop));
			}
			#endregion
		}

		private class FreeGold : FreeResources {
			#region FreeResources implementation
			public void GetFreeResources() {
				Analytics.TrackAnalytics(AnalyticsEvents.
				EventName(AnalyticsEvents.AnalyticsEventTypes.TrialPayOfferOpen));
			}
			#endregion	
		}
	}
}
