/*
 * A private chat panel with one friend. LoadChat clears the previous items and replays the stored
 * history. MessageReceived instantiates each item at a fixed top position and pushes older items
 * down. Update refreshes every item's time label once per step while timing is on. Items are kept
 * oldest first and trimmed from the front. CloseChat sends a visit-chat request if the chat is
 * active and stops timing; the back button returns to the friends list.
 */
using melritec.unity.analytics;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.ui.island {
   public class PlayerChat : MonoBehaviour {

      #region Fields
      private bool m_CalculateTime;
      private float m_CurTime;
      /// <summary>
      /// The check runs before the add, so the list holds up to 11 items: with 11 present, the
      /// oldest is removed and the new one brings the count back to 11.
      /// </summary>
      private const short m_MAX_CHAT_MESSAGES = 10;
      /// <summary>
      /// Seconds between refreshes of the message time labels.
      /// </summary>
      private float m_UpdateTimeStepTime = 60f;
      public UILabel PlayerName;
      public UILabel PlayerLabel;
      public UILabel MessageInputLabel;
      public UITexture PlayerIcon;
      public UIButtonClick ButtonBack;
      public GameObject ChatParent;
      public UIScrollView ScrollView;
      /// <summary>
      /// Local Y at which every new item is placed; older items are moved below it.
      /// </summary>
      private float m_MessageInitPos = 210;
      /// <summary>
      /// Gap added to the new item's height when shifting the older items down.
      /// </summary>
      private float m_MessageOffset = 110;

      private List<ChatMessageItem> m_Messages = new List<ChatMessageItem>();
      #endregion

      #region Public Methods
      public List<ChatMessageItem> GetMessages() {
         return m_Messages;
      }
      public float UpdateTimeStepTime {
         get { return m_UpdateTimeStepTime; }
      }

      #endregion

      #region MonoBehaviour Methods
      private void Start() {
         ButtonBack.AddCallback(ButtonBackHandler);
      }
      #endregion

      #region MonoBehaviour Methods
      private void Update() {
         if (m_CalculateTime) {
            m_CurTime += Time.deltaTime;
            // The refresh fires on the first frame the counter passes 60 seconds, and the counter
            // then restarts from zero rather than carrying over the remainder.
            if (m_CurTime > m_UpdateTimeStepTime) {
               m_CurTime = 0f;
               foreach (ChatMessageItem item in m_Messages)
                  item.UpdateMessageTime();
            }
         }
      }
      #endregion

      #region Public Methods
      public void LoadChat(List<ReceivedMessageData> messagesData, FriendData playerData, Texture playerFacebookIcon) {
         PlayerName.text = playerData.HeroName;
         PlayerLabel.text = string.Format("{0}{1}", LocalizationManager.GetText("LevelShort"), playerData.HeroLevel);
         PlayerIcon.mainTexture = playerFacebookIcon;
         // Clears one notification for each message being loaded.
         ChatManager.Instance.TabFriendsContent.RemoveMessageNotifications(messagesData.Count);
         // The previous friend's items are destroyed before the new history is built.
         foreach (ChatMessageItem item in m_Messages) Destroy(item.gameObject);
         m_Messages.Clear();

         if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);
         if (messagesData.Count > 0)
            StartCalculateTime();
         foreach (ReceivedMessageData item in messagesData)
            MessageReceived(item.DeserializedChatMessage, item.Date, item.IsRead);
         // Everything is marked read only after all items are displayed, so each Display call
         // still received its message's stored read flag.
         ChatManager.Instance.TabFriendsContent.SetAllMessagesRead();
         ScrollView.ResetPosition();
      }

      public void MessageReceived(DeserializedChatMessage deserializedChatMessage, long date, bool isRead) {
         ChatMessageItem messageItem = Instantiate(ChatManager.Instance.TabFriendsContent.ChatMessageItemPrefab);
         messageItem.transform.parent = ChatParent.transform;
         messageItem.transform.localScale = Vector3.one;
         messageItem.transform.localPosition = new Vector3(0, m_MessageInitPos, 20);

            // The player's own messages are relabelled with the localized self name and lose the
            // visit button; all other messages allow a PvP request.
            if (deserializedChatMessage.IsSelfMessage) {
            deserializedChatMessage.SenderName = LocalizationManager.GetText("ChatSelfMessage");
            if (messageItem.VisitButton != null)
               messageItem.VisitButton.gameObject.SetActive(false);
         } else messageItem.CanPvPRequest = true;
         messageItem.Display(deserializedChatMessage, date, isRead, false, false);
         // The arrival animation plays only for unread messages while the chat and this panel are
         // both visible.
         if (ChatManager.Instance.ChatIsActive && this.gameObject.activeSelf && !messageItem.IsRead) {
            messageItem.PlayAnimation();
         }

         // For example, with an offset of 110 and a new item whose SizeY is 40, every existing
         // item moves down 150, which frees the top slot for the new item.
         foreach (ChatMessageItem message in m_Messages)
            message.transform.localPosition = new Vector3(message.transform.localPosition.x, message.transform.localPosition.y - m_MessageOffset - messageItem.SizeY, message.transform.localPosition.z);

         if (m_Messages.Count > m_MAX_CHAT_MESSAGES) {
            Destroy(m_Messages[0].gameObject);
            m_Messages.RemoveAt(0);
         }
         // The time label is filled at once instead of waiting up to a full refresh step.
         messageItem.UpdateMessageTime();
         m_Messages.Add(messageItem);

         if (!m_CalculateTime) StartCalculateTime();
      }
      private void StartCalculateTime() {
         m_CurTime = 0;
         m_CalculateTime = true;
      }
      public void CloseChat() {
         // The reply goes to VisitChatReceived, which ignores it.
         if (ChatManager.Instance.ChatIsActive)
            GameSettings.Instance.Player.RequestVisitChat(VisitChatReceived, ChatManager.Instance.TabFriendsContent.CurrentPlayerID);
         PlayerIcon.mainTexture = null;
         StopCalculateTime();
      }

      private void StopCalculateTime() {
         m_CalculateTime = false;
         m_CurTime = 0;
      }
      #endregion

      #region Private Methods
      private void VisitChatReceived(SFSObject data) {
      }


      /// <summary>
      /// Shows the player list and then re-initialises the friends tab.
      /// </summary>
      void ButtonBackHandler(object sender) {
         ChatManager.Instance.TabFriendsContent.ShowPlayersList();
         ChatManager.Instance.TabFriendsContent.Init();
      }
      #endregion
   }
}
