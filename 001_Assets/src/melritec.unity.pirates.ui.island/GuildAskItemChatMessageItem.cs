/*
 * Shows a guild member's request for an inventory item, using the reinforcement item's layout with
 * the ask title and send button text. The item type from the message picks both the localized
 * title key and the icon sprite name; InventoryItemType.Max leaves both as they are. Pressing send
 * gives that item to the requesting player.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.localizations;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class GuildAskItemChatMessageItem : GuildReinforcementChatMessageItem
    {
        public UISprite ItemIcon;
        
        private InventoryItemType m_ItemType;

        public override void Display(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, bool playerIsMuted, bool receivedFromHistory)
        {
            base.Display(deserializedChatMessage, date, isRead, playerIsMuted, receivedFromHistory);

            // Written after base.Display, so these texts replace whatever the base set.
            SenderMessage.text = LocalizationManager.GetText("ChatAskTitle");
            SendButtonLabel.text = LocalizationManager.GetText("DonateUnitSendButton");

            var msg = (DeserializedChatMessageGuild) deserializedChatMessage;

            m_ItemType = msg.ItemType;
            if (m_ItemType != InventoryItemType.Max)
            {
                SendTitleLabel.text = LocalizationManager.GetText(m_ItemType.ToString());
                ItemIcon.spriteName = m_ItemType.ToString();
            }
                        
            // Layout is recalculated after the texts change, because the label contents affect the
            // item's size.
            RecalculateColliderSizeAndPosition();
            RecalculateScaleSendButton();
        }
        
        protected override void SendReinforcementHandler(object sender)
        {
            // The windows are closed only when GiveItem reports success, so on failure the chat
            // stays open.
            if (ItemsExchanger.GiveItem(m_ItemType, m_playerID, true))
                IslandWindowsManager.Instance.HideAllWindows();
        }

        public override string Key()
        {
            // Returned by Key(), which the tab compares in UpdateMessageState so that only ask
            // items from the matching player are refreshed.
            return "a";
        }
        
    }
}
