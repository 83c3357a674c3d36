/*
 * Shows one shield offer in the island shop and buys it for crystals. OnShieldBuy compares the
 * price with the local crystal balance and either opens a confirmation window or switches the shop
 * to the treasure tab. Confirming sends the buy request. BuyShieldReceived then applies the reply
 * to the player's shield flag and crystals, refreshes the island UI, closes the shop and
 * reschedules the shield-finished notification.
 */
using UnityEngine;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using melritec.unity.iTweens;
using melritec.unity.pirates.playerData;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.optimization;
using melritec.unity.pirates.windows;
using static melritec.unity.pirates.playerData.CharacterData;
using melritec.unity.pirates.playerData.ResponseBase;
using melritec.unity.pirates.ui.island;
using melritec.unity.localnotifications;
using melritec.unity.analytics;

namespace melritec.unity.pirates.island
{
    public class IslandShieldShopItem : IslandShopItem
    {
        public UILabel Name;
        public UILabel Cost;
        public UILabel ShieldTime;

        public UISprite Icon;

        public ShieldTypes ShieldType;
        public ResourceTypes ResourceType;
        public UIButtonClick InfoButton;

        /// <summary>
        /// Shield price, set from outside through ShieldCost. It is shown in the confirmation
        /// window and always compared with crystals, whatever ResourceType holds.
        /// </summary>
        private int m_Cost;

        public int ShieldCost
        {
            get { return m_Cost; }
            set { m_Cost = value; }
        }

        protected override void Start()
        {
            base.Start();

            if (InfoButton != null)
            {
                InfoButton.AddCallback(InfoButtonHandler);
            }
        }


        public void OnShieldBuy()
        {
            // Only an affordable shield reaches the confirmation window; the request itself is
            // sent from ConfirmOKHandler.
            if (ShieldCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                IslandWindowsManager.Instance.ShowWindowCurrencyButton(LocalizationManager.GetText("ShieldShopTitle"),
                        string.Format(LocalizationManager.GetText("ShieldShopText"), LocalizationManager.GetText(ShieldType.ToString()), ShieldTime.text),
                        m_Cost.ToString(), ConfirmOKHandler, ConfirmCancelHandler, ResourceType);
            }
            else
            {
                IslandShopManager.Instance.SelectTabTreasure();
            }
        }

        private void ConfirmOKHandler(object sender)
        {
            GameSettings.Instance.Player.RequestBuyShield(BuyShieldReceived, ShieldType);
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        private void ConfirmCancelHandler(object sedner)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        private void BuyShieldReceived(SFSObject data)
        {
            // A reply without the NoResources key is a completed purchase; with it, the player is
            // sent to the treasure tab.
            if (data.ContainsKey("NoResources") == false)
            {
                // The reply's crystals value is the new balance, and the crystals spent are the
                // local balance minus it, computed before the overwrite below. For example, 100
                // held and 70 returned reports 30 spent and 70 left.
                int oldCrystal = data.GetInt("crystals");
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                        AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BuyShield), ShieldType.ToString(), (GameSettings.Instance.Player.PlayerResources.CrystalMoney - oldCrystal).ToString(), oldCrystal.ToString());

                int leftSeconds = data.GetInt("shieldLeftSeconds");
                // Shield flag and remaining seconds come from the reply, not from local state.
                GameSettings.Instance.Player.PlayerCharacter.IsShield = data.GetBool("isShield");
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = oldCrystal;

                IslandUIManager.Instance.UpdateUIResources();
                IslandUIManager.Instance.UpdateShieldInfo(leftSeconds);
                IslandShopManager.Instance.CloseWindow();

                // The existing shield-finished notification is cancelled first. A new one is then
                // scheduled for leftSeconds minus 60, one minute before the remaining shield time
                // runs out.
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.ShieldFinished);
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.ShieldFinished, leftSeconds - 60);
            }
            else
            {
                IslandShopManager.Instance.SelectTabTreasure();
            }
        }

        private void InfoButtonHandler(object sender)
        {
            IslandWindowsManager.Instance.ShowInfoWindowWithClose(LocalizationManager.GetText("ShieldInfoTitle"),
                                                                  LocalizationManager.GetText(ShieldType.ToString() + "Info"),
                                                                  (a) => { IslandWindowsManager.Instance.HideWindowOnTop(); });
        }
    }
}
