/*
 * Shows one global chat message with the sender's guild name and guild icon on top of the shared
 * chat item behavior. Display caches the message as its global type, lets the base fill the common
 * fields, then refreshes the guild name and icon. Layout, the invite check, the guild data for the
 * info window and the fade-in all branch on whether the sender is in a guild.
 */
using melritec.unity.analytics;
using melritec.unity.pirates.island;
using melritec.unity.pirates.localizations;
using melritec.unity.pirates.misc;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class GlobalChatMessageItem : ChatMessageItem
    {
        public UILabel GuildName;
        public GameObject GuildIconParent;
        /// <summary>
        /// Fixed local y for the sender message label, applied only when the sender has no guild.
        /// </summary>
        private const float m_SENDER_MESSAGE_POSITION_NO_GUILD = 18f;
        
        /// <summary>
        /// Copied from the message on Display; -1 turns the relative time text off in
        /// UpdateSendTime.
        /// </summary>
        private long m_SendTime;
        private GuildIconController m_IconController;
        private DeserializedChatMessageGlobal m_DeserializedGlobalChatMessage;
        
        public override void Display(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, bool playerIsMuted, bool receivedFromHistory)
        {
            // Cast before base.Display so any override reached from there reads this message; a
            // message of another type throws InvalidCastException here.
            m_DeserializedGlobalChatMessage = (DeserializedChatMessageGlobal) deserializedChatMessage;
            base.Display(deserializedChatMessage, date, isRead, playerIsMuted, receivedFromHistory);
            UpdateMessageGuildIconState();
            m_SendTime = m_DeserializedGlobalChatMessage.SendTime;
        }

        public void UpdateMessageGuildIconState()
        {
            if (m_DeserializedGlobalChatMessage.IsInGuild)
                GuildName.text = m_DeserializedGlobalChatMessage.GuildName;
            else
                GuildName.text = string.Empty;
            
            if (m_DeserializedGlobalChatMessage.IconData != null)
            {
                // The controller is created once and then rebuilt for each new icon; a message
                // without icon data destroys the existing icon object instead.
                if (m_IconController == null)
                    m_IconController = PrefabsLibrary.Instance.CreateGuildIcon(GuildIconParent, 1f);
                m_IconController.BuildIcon(m_DeserializedGlobalChatMessage.IconData);
            }
            else if (m_IconController != null)
            {
                Destroy(m_IconController.gameObject);
            }
        }
        
        public override void UpdateSendTime(long curTime)
        {
            if (m_SendTime == -1)
                return;
            
            // Elapsed time; any gap up to SECONDS_IN_MINUTES leaves the label empty, and only a
            // longer gap gets the formatted span.
            var dateDif = curTime - m_SendTime;            
            MessageDate.text = dateDif > WindowsManager.SECONDS_IN_MINUTES ? dateDif.TimeToStringDaysNoSeconds() : string.Empty;
        }
        
        protected override bool CanMutePlayer()
        {
            return true;
        }
        
        protected override bool CanInviteToGuild()
        {
            return m_DeserializedGlobalChatMessage.IsInGuild;
        }

        protected override ScoreDataGuild CreateGuildData()
        {
            if (m_DeserializedGlobalChatMessage.IsInGuild)
            {
                // Only the name and icon come from the message; the other arguments are fixed
                // values.
                var myGuild = new ScoreDataGuild(m_DeserializedGlobalChatMessage.GuildName, string.Empty, m_DeserializedGlobalChatMessage.IconData,
                                                 ScoreDataGuild.GuildTypes.Opened, 0, 0, -1, 0, ScoreDataGuild.PlayerTypes.Member);
                
                return myGuild;
            }
            return base.CreateGuildData();
        }
        
        protected override void RecalculateColliderSizeAndPosition()
        {
            // Guild rows get the fixed collider call plus 45 extra size for the guild line, while
            // rows without a guild keep the base collider and pin the sender label's y.
            if (m_DeserializedGlobalChatMessage.IsInGuild)
                Calculate(0, -40f, 50f);
            else
                base.RecalculateColliderSizeAndPosition();
            
            if (!m_DeserializedGlobalChatMessage.IsInGuild)
                SenderMessage.transform.localPosition = new Vector3(SenderMessage.transform.localPosition.x,
                                                                    m_SENDER_MESSAGE_POSITION_NO_GUILD, SenderMessage.transform.localPosition.z);
            else
                m_Size += 45;
        }
        
        protected override void UpdateLabels(float curTimeState)
        {
            base.UpdateLabels(curTimeState);
            // Mathf.Lerp clamps its factor, so 0.25 gives alpha 0.25 and anything above 1 gives 1.
            GuildName.alpha = Mathf.Lerp(0.0f, 1f, curTimeState);
        }
    }
}
