/*
 * Shows one guild chat message with the sender's guild rank and an online marker sprite. Display
 * caches the message as its guild type, then sets the rank label from the key "GuildPlayerType"
 * plus the numeric state, e.g. 2 gives "GuildPlayerType2", and then colors the marker. Your own
 * messages and live messages from others show green, and a live message also marks its sender
 * online in the guild tab. Messages from others that come from history start red until
 * UpdateOnlineStatus reports otherwise.
 */
using melritec.unity.pirates.localizations;
using melritec.unity.pirates.misc;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class GuildChatMessageItem : ChatMessageItem
    {
        public UILabel SenderGuildState;
        public UISprite Sprite;
        
        /// <summary>
        /// Set at the start of Display; UpdateOnlineStatus returns early while it is still null.
        /// </summary>
        protected DeserializedChatMessageGuild m_DeserializedGuildChatMessage;
        
        private long m_SendTime;
        
        
        public override void Display(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, bool playerIsMuted, bool receivedFromHistory)
        {
            // Cast before base.Display so any override reached from there reads this message; a
            // message of another type throws InvalidCastException.
            m_DeserializedGuildChatMessage = (DeserializedChatMessageGuild)deserializedChatMessage;
            base.Display(deserializedChatMessage, date, isRead, playerIsMuted, receivedFromHistory);
            
            SenderGuildState.text = LocalizationManager.GetText(string.Format("GuildPlayerType{0}", m_DeserializedGuildChatMessage.PlayerState));
            m_SendTime = m_DeserializedGuildChatMessage.SendTime;

            if(m_DeserializedGuildChatMessage.PlayerAccountID == GameSettings.Instance.Player.PlayerCharacter.ID)
            {
                if(Sprite != null)
                    Sprite.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GreenColorReportItem);
            }
            else
            {
                if(m_ReceivedFromHistory)
                {
                    if(Sprite != null)
                        Sprite.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
                }
                else
                {
                    if(Sprite != null)
                        Sprite.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GreenColorReportItem);
                    
                    // A fresh message is taken as proof that its sender is online, so every guild
                    // tab item from that account is turned green.
                    ChatManager.Instance.TabGuildContent.UpdateOnlineStatus(true, m_DeserializedGuildChatMessage.PlayerAccountID);
                }
            }
        }
        
        public override void UpdateSendTime(long curTime)
        {
            // Items without a date label, or with a -1 send time, keep no relative time.
            if (m_SendTime == -1 || MessageDate == null)
                return;
            
            var dateDif = curTime - m_SendTime;            
            // Any gap up to SECONDS_IN_MINUTES leaves the label empty.
            MessageDate.text = dateDif > WindowsManager.SECONDS_IN_MINUTES ? dateDif.TimeToStringDaysNoSeconds() : string.Empty;
        }
        
        public override void UpdateOnlineStatus(bool state, int accountID)
        {
            if (m_DeserializedGuildChatMessage == null)
                return;
            
            // Your own items are never recolored, and other items change only for the matching
            // account.
            if(m_DeserializedGuildChatMessage.PlayerAccountID != GameSettings.Instance.Player.PlayerCharacter.ID && m_DeserializedGuildChatMessage.PlayerAccountID == accountID)
            {
                if (state)
                {
                    if(Sprite != null)
                        Sprite.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GreenColorReportItem);
                    
                }
                else
                {
                    if(Sprite != null)
                        Sprite.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
                }
            }
        }

        protected override void RecalculateColliderSizeAndPosition()
        {
            base.RecalculateColliderSizeAndPosition();

            // Regular chat rows, meaning neither reinforcement nor service messages, get the extra
            // collider call and 45 more size for the rank line.
            if (!m_DeserializedGuildChatMessage.IsReinforcementMessage && !m_DeserializedGuildChatMessage.IsServiceMessage)
            {
                Calculate(0, -40f, 50f);
                m_Size += 45;
            }
        }
        
        protected override ScoreDataGuild CreateGuildData()
        {
            // The guild record is copied from the local player's own guild, and only the player
            // type comes from the message sender's state.
            var myGuild = new ScoreDataGuild(GameSettings.Instance.Player.PlayerGuild);
            myGuild.PlayerType = (ScoreDataGuild.PlayerTypes) m_DeserializedGuildChatMessage.PlayerState;
            return myGuild;
        }
    }
}
