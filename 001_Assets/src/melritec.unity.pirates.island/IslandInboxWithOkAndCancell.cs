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
        }

        public virtual void ButtonOKHandler(object sender)
        {
            RemoveMessage();
        }

        public virtual void ButtonCancelHandler(object sender)
        {
            RemoveMessage();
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
