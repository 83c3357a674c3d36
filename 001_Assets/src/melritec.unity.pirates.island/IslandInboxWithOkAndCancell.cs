using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
    public class IslandInboxWithOkAndCancell : IslandInboxItem
    {
        public UILabel OKTitle;
        public UILabel CancelButtonLabel;
        public UIButtonClick ButtonOK;
        public UIButtonClick ButtonCancel;

        private InboxData m_InboxData;

        public override void Load(int clickIndex, InboxData data)
        {
            m_InboxData = data;
            ButtonOK.AddCallback(ButtonOKHandler);
            ButtonCancel.AddCallback(ButtonCancelHandler);
            InboxDataInviteFriend friend = data as InboxDataInviteFriend;
            Title.text = LocalizationManager.GetText("Inbox" + ((InboxDataWithOKAndCancell)data).MessageType + "Title");
            Description.text = friend != null ? friend.HeroName : ((InboxDataWithOKAndCancell)data).Message;
            OKTitle.text = LocalizationManager.GetText("GuildInboxAccept");
            CancelButtonLabel.text = LocalizationManager.GetText("GuildInboxDecline");
        }

        public virtual void ButtonOKHandler(object sender)
        {
            switch (((InboxDataWithOKAndCancell)m_InboxData).MessageType)
            {
                case InboxDataWithOKAndCancell.MessageTypes.GuildRequest:
                    GameSettings.Instance.Player.RequestInviteToGuild(null, ((InboxDataWithOKAndCancellGuildRequests)m_InboxData).AccountID);
                    break;
                case InboxDataWithOKAndCancell.MessageTypes.GuildInvite:
                    GameSettings.Instance.Player.RequestJoinToGuild(JoinToGuildReceived, ((InboxDataWithOKAndCancellGuildRequests)m_InboxData).GuildData.ID);
                    break;
                case InboxDataWithOKAndCancell.MessageTypes.InviteRecived:
                    GameSettings.Instance.Player.RequestAcceptFriend(((InboxDataInviteFriend)m_InboxData).SenderID);
                    break;
            }
            RemoveMessage();
        }

        public virtual void ButtonCancelHandler(object sender)
        {
            switch (((InboxDataWithOKAndCancell)m_InboxData).MessageType)
            {
                case InboxDataWithOKAndCancell.MessageTypes.GuildRequest:
                    GameSettings.Instance.Player.RequestDeclineJoinToGuild(null, ((InboxDataWithOKAndCancellGuildRequests)m_InboxData).AccountID);
                    break;
                case InboxDataWithOKAndCancell.MessageTypes.GuildInvite:
                    GameSettings.Instance.Player.RequestDeclineInviteToGuild(null, ((InboxDataWithOKAndCancellGuildRequests)m_InboxData).GuildData.ID);
                    break;
                case InboxDataWithOKAndCancell.MessageTypes.InviteRecived:
                    GameSettings.Instance.Player.RequestDeclineFriend(((InboxDataInviteFriend)m_InboxData).SenderID);
                    break;
            }
            RemoveMessage();
        }

        private void JoinToGuildReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            if (data.ContainsKey("Joined"))
                Tavern.Instance.EnterGuild(((InboxDataWithOKAndCancellGuildRequests)m_InboxData).GuildData, ScoreDataGuild.PlayerTypes.Member);
        }

        private void RemoveMessage()
        {
            ButtonOK.gameObject.SetActive(false);
            ButtonCancel.gameObject.SetActive(false);
            GameSettings.Instance.Player.RemoveInboxMessage(m_InboxData);
            IslandInboxManager.Instance.ShowInboxNotification();
        }
    }
}
