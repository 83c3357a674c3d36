/*
 * Shows a guild bonus collection message with a progress bar out of 100, on top of the ask item
 * layout. Display sets the bonus name and the building icon, then either shows the collected state
 * (m_State 100, full bar, different layout) or sets the bar fill and positions it after a short
 * delay. Pressing send opens the contribution window for the building that matches the bonus, or
 * shows a notice when the player has no guild or that building does not exist.
 */
using System.Collections;
using melritec.unity.pirates.island;
using melritec.unity.pirates.localizations;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class GuildBonusChatMessageItem : GuildAskItemChatMessageItem
    {
        public UISprite BG;
        public GameObject Active;
        
        /// <summary>
        /// Holds 100 only after a collected message has been displayed; RecalculateScaleSendButton
        /// changes the layout only in that state.
        /// </summary>
        private int m_State;
        
        private GuildBonusesData.GuildBonusTypes m_GuildBonusType;
        private const int m_PROGRESS_BAR_SIZE = 390;

        public override void Display(DeserializedChatMessage deserializedChatMessage, long date, bool isRead,
            bool playerIsMuted, bool receivedFromHistory)
        {
            base.Display(deserializedChatMessage, date, isRead, playerIsMuted, receivedFromHistory);

            SenderMessage.text = LocalizationManager.GetText("ChatGuildBonusTitle");
            SendButtonLabel.text = LocalizationManager.GetText("DonateUnitSendButton");

            var msg = (DeserializedChatMessageGuild) deserializedChatMessage;
            
            m_GuildBonusType = msg.GuildBonusType;

            SenderName.text = msg.SenderName;
            // The localization key is the enum name plus "Name", and the same key is used in the
            // missing-building notice.
            SendTitleLabel.text = LocalizationManager.GetText(m_GuildBonusType.ToString() + "Name");

            // Bonus types not listed here keep the sprite that base.Display left.
            switch (m_GuildBonusType)
            {
                case GuildBonusesData.GuildBonusTypes.IncreaseShipDamage:
                    ItemIcon.spriteName = "armory";
                    break;
                case GuildBonusesData.GuildBonusTypes.IncreaseShipDefence:
                    ItemIcon.spriteName = "forge";
                    break;
                case GuildBonusesData.GuildBonusTypes.ShipRepairAccelerate:
                    ItemIcon.spriteName = "manufactory";
                    break;
            }
            
            ItemIcon.MakePixelPerfect();
            
            ProgressLabel.text = string.Format("{0}/{1}", msg.CurState, 100);
            RecalculateColliderSizeAndPosition();
            RecalculateScaleSendButton();

            // Collected bonuses lay out a second time with the collected title and the m_State 100
            // layout.
            if (msg.CurState >= 100)
            {
                m_State = 100;
                UpdateMessageState();
                Active.SetActive(true);
                Active.GetComponent<UISprite>().color = Color.white;
                ProgressFG.gameObject.SetActive(true);
                ProgressLabel.text = "100/100";
                SenderMessage.text = LocalizationManager.GetText("ChatGuildBonusCollected");
                RecalculateColliderSizeAndPosition();
                RecalculateScaleSendButton();
            }
            else
            {
                // The fill bar is detached from its anchors before fillAmount is set, e.g.
                // CurState 45 gives 0.45.
                ProgressFG.SetAnchor( (Transform)null );
                ProgressFG.ResetAnchors();
                ProgressFG.UpdateAnchors();
                ProgressFG.fillAmount = msg.CurState / 100f;
                // The coroutine runs on IslandManager rather than on this item, and it is started
                // only when this object is active; OnEnable covers the case where the item becomes
                // active later.
                if (gameObject.activeSelf)
                    IslandManager.Instance.StartCoroutine(Wait());
            }
        }
        
        IEnumerator Wait()
        {
            yield return new WaitForSeconds(0.1f);
            // Unity's == null is also true for destroyed objects, so an item destroyed during the
            // 0.1 second wait is skipped.
            if (ProgressFG != null && BG != null)
            {
                ProgressFG.transform.localPosition = new Vector3(ProgressFG.transform.localPosition.x,
                    BG.transform.localPosition.y, ProgressFG.transform.localPosition.z);
                ProgressFG.gameObject.SetActive(true);
            }
        }

        void OnEnable()
        {
            IslandManager.Instance.StartCoroutine(Wait());
        }
        
        protected override void SendReinforcementHandler(object sender)
        {
            if(GameSettings.Instance.Player.IsInGuild)
            {
                // Each bonus type maps to one building singleton; a null result means the player
                // does not have that building yet.
                GuildBonusStructures structure = null;
                switch (m_GuildBonusType)
                {
                    case GuildBonusesData.GuildBonusTypes.IncreaseShipDamage:
                        structure = Armory.Instance;
                        break;
                    case GuildBonusesData.GuildBonusTypes.IncreaseShipDefence:
                        structure = Forge.Instance;
                        break;
                    case GuildBonusesData.GuildBonusTypes.ShipRepairAccelerate:
                        structure = Manufactory.Instance;
                        break;
                }

                if (structure == null)
                {
                    IslandWindowsManager.Instance.MessageStringController.ShowString(
                        StringShow.StringsType.ReqToBuildGuildBonus,
                        LocalizationManager.GetText(m_GuildBonusType.ToString()+"Name"),
                        WindowsManager.Instance.InstantiateRoot, false);
                    return;
                }

                var window = IslandWindowsManager.Instance.ShowGuildBonusContributeWindow() as IslandBonusContribute;
                // The window is filled from the building's current level and bonus values; the
                // bonus ID lookup always uses 1.
                window.Init(structure.GetCurrentLevelID(), structure.GetBonusID(1), structure.GetCurrentBonusPercent(),
                    structure.CurBuildingType, false, structure.CurLevel);
            }
            else
            {
                IslandWindowsManager.Instance.MessageStringController.ShowString(StringShow.StringsType.GuildBonusReqGuild,
                    string.Empty, WindowsManager.Instance.InstantiateRoot, false);
            }
        }

        protected override void RecalculateScaleSendButton()
        {
            // Only the collected state resizes the item; the plain progress state adds nothing
            // here.
            if (m_State == 100)
            {
                ResetSendButtonPosition(true);
                Calculate(0, -100, 120);
                m_Size += 210;
            }
        }
        
        public override void UpdateMessageState()
        {
            
        }
    }
}
