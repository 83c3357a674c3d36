/*
 * Lets the player spend crystals to fill gold or rum up to the storage maximum. When set up for a
 * resource, the item computes the missing amount and its crystal price, and shows itself as full
 * and disabled when nothing is missing. Pressing buy on an active, affordable item opens a
 * confirmation window. Confirming sends a fill request to the server, and the reply handler
 * applies the returned crystal and resource totals, records analytics, refreshes the resource
 * display and closes the shop.
 */
namespace melritec.unity.pirates.island {
	using UnityEngine;
	using Sfs2X.Entities.Data;
	using melritec.unity.pirates.playerData;
	using melritec.unity.analytics;
	using windows;

	public class IslandFillResourcesItem : IslandBaseResourceItem {
		/// <summary>
		/// Price set by InitRum or InitGold and later read by OnTreasureBuy and the analytics
		/// calls, so it always reflects the most recent init.
		/// </summary>
		private int m_CrystalCost;

		protected override void InitRum() {
			base.InitRum();

			int amount = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum - GameSettings.Instance.Player.PlayerResources.Rum;
			// The price never drops below 1. If the converter returns 0 for a small gap, the item
			// still costs 1 crystal.
			m_CrystalCost = Mathf.Max(CurrencyConverter.ConvertRumToCrystals(amount), 1);
			AmountLabel.text = amount.ToString();
			CostLabel.text = m_CrystalCost.ToString();
			// Turning the label red only warns the player. The item stays active, and
			// OnTreasureBuy declines to open the confirmation.
			if(m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney) {
				CostLabel.color = Color.red;
			}

			// A zero gap overrides the labels just set, showing the localized full text and a cost
			// of "0" instead of the floored price.
			if(amount == 0) {
				AmountLabel.fontSize = 40;
				AmountLabel.text = LocalizationManager.GetText("SFull");
				CostLabel.text = "0";
				DisableItem();
			}
		}

		/// <summary>
		/// Mirrors InitRum, using the gold maximum and the gold converter.
		/// </summary>
		protected override void InitGold() {
			base.InitGold();

			int amount = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold - GameSettings.Instance.Player.PlayerResources.Gold;
			m_CrystalCost = Mathf.Max(CurrencyConverter.ConvertGoldToCrystals(amount), 1);
			AmountLabel.text = amount.ToString();
			CostLabel.text = m_CrystalCost.ToString();
			if(m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney) {
				CostLabel.color = Color.red;
			}

			if(amount == 0) {
				AmountLabel.fontSize = 40;
				AmountLabel.text = LocalizationManager.GetText("SFull");
				CostLabel.text = "0";
				DisableItem();
			}
		}

		public override void OnTreasureBuy() {
			// An inactive item gets the warehouse-full message instead of a purchase.
			if(!isActive) {
				IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.WarehouseFull);
				return;
			}
			// When crystals are short, the method returns without showing anything.
			if(m_CrystalCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney) {
				//	show confirm window
				string title = string.Empty;
				string description = string.Empty;
				switch(Resource) {
				case ResourceTypes.Gold:
					title = LocalizationManager.GetText("FillResourcesGoldTitle");
					description = LocalizationManager.GetText("FillResourcesGoldText");
					break;
				case ResourceTypes.Rum:
					title = LocalizationManager.GetText("FillResourcesRumTitle");
					description = LocalizationManager.GetText("FillResourcesRumText");
					break;
				default:
					// Only gold and rum can be filled. Any other resource throws before a window
					// is shown.
					throw new UnityException("Wrong currency!");
				}
				var cost = m_CrystalCost.ToString();
				IslandWindowsManager.Instance.ShowWindowCurrencyButton(title, description, cost,
					ConfirmOKHandler, ConfirmCancelHandler, ResourceTypes.Crystals);
			}
		}

		private void ConfirmOKHandler(object sender) {
			// The server does the fill, and its reply arrives in FillResourcesReceived.
			GameSettings.Instance.Player.RequestFillResources(FillResourcesReceived, Resource);	
			IslandWindowsManager.Instance.HideWindowOnTop();
		}

		private void ConfirmCancelHandler(object sedner) {
			IslandWindowsManager.Instance.HideWindowOnTop();
		}

		private void FillResourcesReceived(SFSObject data) {
            // A reply carrying "NoResources" is ignored: no totals change and the shop stays open.
            if (!data.ContainsKey("NoResources"))
            {
                // Поле Ресурса
                ResourceTypes resource = (ResourceTypes)System.Enum.Parse(typeof(ResourceTypes), data.GetUtfString("resourceType"));
                // Crystals and the resource are overwritten with server totals rather than
                // adjusted locally.
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                if (resource == ResourceTypes.Gold)
                {
                    // The earlier total is kept to log the actual gain. For example, 300 before
                    // and 1000 returned records 700 gold.
                    int gold_before = GameSettings.Instance.Player.PlayerResources.Gold;
                    GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("resourceCount");
                    AudioManager.Instance.Play(AudioManager.Instance.AddGoldSound);
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                        AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.FillGold),
                        m_CrystalCost.ToString(),
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                    Analytics.TrackCurrencyAccrualAnalytics(GameSettings.Instance.Player.PlayerResources.Gold - gold_before, "gold", Analytics.AccuralTypes.Purchased);
                }
                else if (resource == ResourceTypes.Rum)
                {
                    int rum_before = GameSettings.Instance.Player.PlayerResources.Rum;
                    GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("resourceCount");
                    AudioManager.Instance.Play(AudioManager.Instance.AddRumSound);
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                        AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.FillRum),
                        m_CrystalCost.ToString(),
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                    Analytics.TrackCurrencyAccrualAnalytics(GameSettings.Instance.Player.PlayerResources.Rum - rum_before, "rum", Analytics.AccuralTypes.Purchased);
                }
                melritec.unity.pirates.ui.island.IslandUIManager.Instance.UpdateUIResources();
                IslandShopManager.Instance.CloseWindow();
            }
		}
	}
}
