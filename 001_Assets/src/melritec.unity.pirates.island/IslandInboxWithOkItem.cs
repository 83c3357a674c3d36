/*
 * Base for inbox entries with a single OK button. Load resets the title, labels and hooks the OK
 * button, shows the unconfirmed state and keeps the data. OK marks the entry confirmed, removes
 * the data from the player's inbox list and refreshes the inbox notification.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
    public class IslandInboxWithOkItem : IslandInboxAprovedItem
    {
        protected InboxDataWithOK m_Data;
        public InboxDataWithOK Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        public override void Load(int clickIndex, melritec.unity.pirates.playerData.InboxData data)
        {
            Title.text = string.Empty;
            OKTitle.text = LocalizationManager.GetText("LowSystemMemoryButtonText");
            ButtokOK.AddCallback(ButtonOKHandler);
            ConfirmMessage(false);

            // The cast comes after the UI setup; it throws if the data is not an InboxDataWithOK.
            m_Data = (InboxDataWithOK)data;
        }

        public override void ButtonOKHandler(object sender)
        {
            ConfirmMessage(true);
            // Removal matches the stored data object, so the entry must still be the one that Load
            // received.
            GameSettings.Instance.Player.PlayerInboxData.Remove(m_Data);
            IslandInboxManager.Instance.ShowInboxNotification();
        }

        public override void ConfirmMessage(bool state)
        {
            base.ConfirmMessage(state);
            // The OK button hides once the entry is confirmed, so it cannot be pressed twice.
            ButtokOK.gameObject.SetActive(!state);
        }
    }
}
