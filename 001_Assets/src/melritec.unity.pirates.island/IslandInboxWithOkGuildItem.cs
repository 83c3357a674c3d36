/*
 * Shows a guild item received in the inbox. After the base Load, it keeps the message id, shows
 * the item's sprite and localized name, and on OK runs the base confirmation and then asks the
 * server to remove the message by id.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
    public class IslandInboxWithOkGuildItem : IslandInboxWithOkItem
    {
        public UISprite ItemIcon;

        /// <summary>
        /// Stays -1 until Load runs.
        /// </summary>
        private long m_Id = -1;
        public override void Load(int clickIndex, InboxData data)
        {
            base.Load(clickIndex, data);
            InboxDataGuildItem obj = (InboxDataGuildItem)data;
            m_Id = obj.ID;
            // The enum member name serves as both the sprite name and the localization key, so
            // atlas sprites must use the same names.
            ItemIcon.spriteName = obj.SendedItemType.ToString();
            Description.text = string.Format(LocalizationManager.GetText("GuildItemReceivedItemInboxDescription"), obj.Message, LocalizationManager.GetText(obj.SendedItemType.ToString()));
        }

        public override void ButtonOKHandler(object sender)
        {
            base.ButtonOKHandler(sender);

            GameSettings.Instance.Player.RequestRemoveObtainItemMessage(RemoveObtainItemMessageReceived, m_Id);
        }

        /// <summary>
        /// The removal reply is not used.
        /// </summary>
        private void RemoveObtainItemMessageReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            
        }
    }
}
