/*
 * Runs one chat tab: it instantiates message item prefabs under ItemsParent, keeps them in
 * m_Messages with the oldest first, and stacks them so the newest sits at m_MessageInitPos and
 * each older one sits below its successor. PublicMessageReceived shifts the existing items down
 * before it appends the new one, and it trims the oldest entry past the cap. The tab also keeps an
 * unread badge counter, sends typed text through ChatManager, and turns a short click on a message
 * collider into that item's visit action. Subclasses change the item type and the removal rules
 * through the virtual hooks.
 */
using System;
using System.Collections.Generic;
using melritec.unity.analytics;
using melritec.unity.pirates.island;
using melritec.unity.pirates.localizations;
using melritec.unity.pirates.misc;
using melritec.unity.pirates.network.multiPlayer;
using melritec.unity.pirates.windows;
using PiratesMP.network.multiPlayer;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class GlobalChatTab : MonoBehaviour
    {
        public UILabel MessageInputLabel;
        public UIInput MessageInput;
        public UIButtonClick SendMessageButton;
        public GameObject ItemsParent;
        public IslandNotification ChatNotification;
        public UIScrollView ScrollView;
        public bool TabIsActive;
        public ChatMessageItem ChatMessageItemPrefab;
        /// <summary>
        /// Tabs that are marked inactive when this tab's Init runs, so only one tab counts as
        /// active.
        /// </summary>
        public GlobalChatTab[] OtherTabs;
        
        protected const short m_MAX_CHAT_MESSAGES = 30;
        /// <summary>
        /// Vertical gap added between stacked items on top of the lower neighbour's SizeY.
        /// </summary>
        protected float m_MessageOffset = 110f;
        /// <summary>
        /// Local y of the newest item, which every other item's position is measured from.
        /// </summary>
        protected float m_MessageInitPos = 210f;
        protected string m_LabelDefaultText = string.Empty;
        /// <summary>
        /// Ordered oldest to newest; index 0 is the item dropped when the cap is exceeded.
        /// </summary>
        protected  List<ChatMessageItem> m_Messages = new List<ChatMessageItem>();
        
        /// <summary>
        /// Unread count shown on ChatNotification; it goes up only while the tab is inactive.
        /// </summary>
        private int m_MessageCount;
        private ChatMessageItem m_ClickedItem;
        /// <summary>
        /// Vector3.zero marks that no message press is pending, so a mouse-up is ignored until a
        /// press on a message records a position.
        /// </summary>
        private Vector3 m_MouseButtonDown = Vector3.zero;
        /// <summary>
        /// Compared against the squared screen distance, so a press and release up to about 7.07
        /// pixels apart (the square root of 50) still count as a click.
        /// </summary>
        private static float m_MouseUpDownOffset = 50f;
        
        protected virtual void Start()
        {
            SendMessageButton.AddCallback(SendMessagehandler);
            m_LabelDefaultText = LocalizationManager.GetText("ChatInputEnterDefault");
            MessageInputLabel.text = m_LabelDefaultText;
        }
        
        public virtual void Init()
        {
            // The friends list is shown only when switching in from another tab, not when Init
            // runs again on the tab that is already active.
            if(!TabIsActive)
                ChatManager.Instance.TabFriendsContent.ShowPlayersList();
            
            TabIsActive = true;

            foreach (var tab in OtherTabs)
            {
                tab.TabIsActive = false;
            }
            
            ClearMessageNotification();
            
            PlayAnimation();

            ChatManager.Instance.SetGlobalMessagesRead();
            // Alpha 0.5 dims the input label until SelectInputHandler brings it back to 1.
            MessageInputLabel.color = new Color(MessageInputLabel.color.r,MessageInputLabel.color.g,MessageInputLabel.color.b,0.5f);
        }

        public virtual void PrivateMessageReceived(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, int friendIDChat)
        {
            //noOp
        }
        
        public virtual void PublicMessageReceived(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, bool receivedFromHistory)
        {
            var newMessage = CreateMessageItem(m_MessageInitPos, deserializedChatMessage);
            
            // SenderName is replaced before Display runs, so own messages show the localized self
            // label instead of the player's name.
            if (deserializedChatMessage.IsSelfMessage)
            {
                deserializedChatMessage.SenderName = LocalizationManager.GetText("ChatSelfMessage");
                if(newMessage.VisitButton != null)
                    newMessage.VisitButton.gameObject.SetActive(false);
            }

            bool playerIsMuted = false;
            // For other players the visit button is shown and the mute state is looked up, so
            // Display can present the item as muted.
            if (deserializedChatMessage.PlayerAccountID != GameSettings.Instance.Player.PlayerCharacter.ID)
            {
                if(newMessage.VisitButton != null)
                    newMessage.VisitButton.gameObject.SetActive(true);

                playerIsMuted = ChatManager.Instance.IsMutted(deserializedChatMessage.PlayerAccountID);
            }
                
            
            newMessage.Display(deserializedChatMessage, date, isRead, playerIsMuted, receivedFromHistory);
            // Set after Display, so it holds whatever Display itself did with this flag.
            newMessage.CanPvPRequest = true;
            
            if (ChatManager.Instance.ChatIsActive && TabIsActive)
                newMessage.PlayAnimation();
            
            // The badge counts only unread messages from others that arrive while this tab is not
            // active.
            if (!TabIsActive && !isRead && !deserializedChatMessage.IsSelfMessage)
                ShowMessageNotification();
            
            // Older items move down by the new item's size before it joins the list, so the new
            // item itself is not shifted.
            RepositionOldMessages(newMessage, receivedFromHistory);
            
            // The cap is checked before the append, so with 31 stored the oldest is destroyed and
            // the list returns to 31 after the add.
            if (m_Messages.Count > m_MAX_CHAT_MESSAGES)
            {
                Destroy(m_Messages[0].gameObject);
                m_Messages.RemoveAt(0);
            }
            
            if (!receivedFromHistory)
            {
                // When a subclass removes earlier items for this message, the destroyed entries
                // compare equal to null under Unity's overloaded ==, and AlignNulMessages drops
                // them from the list.
                if (RemoveMessages(deserializedChatMessage))
                {
                    m_Messages.Add(newMessage);
                    AlignNulMessages();
                }
                else
                {
                    m_Messages.Add(newMessage);
                } 
            }
            else
            {
                m_Messages.Add(newMessage);
            }
                
        }
        
        
        public void PlayAnimation()
        {
            foreach (var message in m_Messages)
            {
                message.PlayAnimation();
                
            }
        }

        public void ClearMessages()
        {
            foreach (var message in m_Messages)
            {
                Destroy(message.gameObject);
            }
            
            m_Messages.Clear();
        }
        
        protected virtual void ShowMessageNotification()
        {
            if (!ChatNotification.gameObject.activeSelf)
                ChatNotification.gameObject.SetActive(true);
            
            // Each call adds one and rewrites the badge text, so the badge always shows the
            // running total.
            m_MessageCount++;
            ChatNotification.Text.text = m_MessageCount.ToString();
        }
        
        protected virtual void ClearMessageNotification()
        {
            m_MessageCount = 0;
            ChatNotification.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// The text is written before clamping, but the badge is hidden whenever the count falls to
        /// zero or below, e.g. 3 minus 5 resets it to 0 and hides it.
        /// </summary>
        public virtual void RemoveMessageNotifications(int amount)
        {
            m_MessageCount -= amount;
            ChatNotification.Text.text = m_MessageCount.ToString();
            
            if (m_MessageCount <= 0)
            {
                m_MessageCount = 0;
                ChatNotification.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// The message argument is unused here; overrides can use it to pick a prefab per message
        /// kind.
        /// </summary>
        public virtual ChatMessageItem CreateMessageItem(float messageInitPos, DeserializedChatMessage deserializedChatMessage = null)
        {
            return CreateItem(ChatMessageItemPrefab, messageInitPos);
        }
        
        protected ChatMessageItem CreateItem(ChatMessageItem prefab, float messageInitPos)
        {
            var messageItem = Instantiate(prefab);
            messageItem.transform.parent = ItemsParent.transform;
            messageItem.transform.localScale = Vector3.one;
            // New items spawn at the newest slot; z 20 is fixed for every item.
            messageItem.transform.localPosition = new Vector3(0, messageInitPos, 20);

            return messageItem;
        }

        protected virtual void RepositionOldMessages(ChatMessageItem messageItem, bool fromHisory)
        {
            // Each existing item moves down by the gap plus the new item's SizeY, e.g. 110 + 40
            // moves an item from 210 to 60.
            foreach (var message in m_Messages)
            {
                if(message != null)
                    message.transform.localPosition = new Vector3(message.transform.localPosition.x,
                                                                  message.transform.localPosition.y - m_MessageOffset - messageItem.SizeY,
                                                                  message.transform.localPosition.z);
            }
        }
        
        public void UpdateMessagePositions(ChatMessageItem messageItem)
        {
            // Only the items older than the given one are restacked, each below its newer
            // neighbour; an item missing from the list gives index -1, and the loop then does not
            // run.
            var index = m_Messages.IndexOf(messageItem);
            
            for (int i = index-1; i >= 0; i--)
            {
                m_Messages[i].transform.localPosition = new Vector3(m_Messages[i].transform.localPosition.x,
                                                                    m_Messages[i + 1].transform.localPosition.y - m_MessageOffset - m_Messages[i + 1].SizeY,
                                                                    m_Messages[i].transform.localPosition.z);
            }
        }
        
        

        public void UpdateSendTime(long curTime)
        {
            foreach (var message in m_Messages)
            {
                message.UpdateSendTime(curTime);
            }
        }

        public void UpdateOnlineStatus(bool state, int accountID)
        {
            foreach (var message in m_Messages)
            {
                message.UpdateOnlineStatus(state, accountID);
            }
        }

        public virtual void UpdateMessageState(int accountID, string key)
        {
            for (int i = 0; i < m_Messages.Count; i++)
            {
                var message = m_Messages[i];
                // Both the sender and the item kind from Key() must match, so only one kind of
                // item per player is refreshed.
                if(accountID == message.PlayerID && key == message.Key())
                message.UpdateMessageState();
            }
        }

        public virtual void OnSubmitMessage()
        {
            // Banned players get a notice and a cleared input, and nothing is sent.
            if (GameSettings.Instance.Player.PlayerCharacter.IsBaned())
            {
                WindowsManager.Instance.MessageStringController.ShowString(StringShow.StringsType.BannedInChat,string.Empty,WindowsManager.Instance.InstantiateRoot, true);
                MessageInputLabel.text = m_LabelDefaultText;
                MessageInputLabel.color = new Color(MessageInputLabel.color.r,MessageInputLabel.color.g,MessageInputLabel.color.b,1f);
                MessageInput.value = string.Empty;
                return;
            }
            
            if (MessageInput.value.Length > 0 && ChatManager.Instance.SendMessageEnabled)
            {
                // The send time is server time in seconds plus the local seconds since the last
                // sync, e.g. ServerTime 1000000 with 2.5 seconds elapsed gives (long)1002.5 =
                // 1002.
                var t1 = DateTime.Now;
                var seconds = (t1 - ChatManager.Instance.LocalTime).TotalSeconds;
                var time = (long)(ChatManager.Instance.ServerTime / 1000 + seconds);
                
                ChatManager.Instance.SendPublicChatMessage(MessageInput.value, time);
                MessageInputLabel.text = m_LabelDefaultText;
                MessageInputLabel.color = new Color(MessageInputLabel.color.r, MessageInputLabel.color.g, MessageInputLabel.color.b, 1f);
                MessageInput.value = string.Empty;
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.SendMessageChat), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.OpenChatGlobal));
            }
                
        }

        /// <summary>
        /// Hook for subclasses that replace earlier messages; returning true makes
        /// PublicMessageReceived compact the list.
        /// </summary>
        public virtual bool RemoveMessages(DeserializedChatMessage deserializedChatMessage)
        {
            return false;
        }

        public virtual bool RemoveFromHistory()
        {
            return false;
        }
        
        protected void AlignNulMessages()
        {
            // RemoveAt shifts the remaining items down, so i is stepped back to check the element
            // that moved into the freed slot.
            for (int i = 0; i < m_Messages.Count; i++)
            {
                if (m_Messages[i] == null)
                    m_Messages.RemoveAt(i--);
            }
        }
        
        public void RealignMessages()
        {
            if (m_Messages.Count == 0)
            {
                return;
            }
            
            // The newest item is reset to the top slot, and each older item is placed below its
            // newer neighbour using that neighbour's SizeY.
            m_Messages[m_Messages.Count-1].transform.localPosition = new Vector3(m_Messages[m_Messages.Count-1].transform.localPosition.x, m_MessageInitPos,
                                                                                m_Messages[m_Messages.Count-1].transform.localPosition.z);
                        
            for (var i = m_Messages.Count-2; i >= 0; i--)
            {
                if(m_Messages[i] != null)
                    m_Messages[i].transform.localPosition = new Vector3(m_Messages[i].transform.localPosition.x,
                                                                        m_Messages[i + 1].transform.localPosition.y - m_MessageOffset - m_Messages[i+1].SizeY,
                                                                        m_Messages[i].transform.localPosition.z);
            }
        }
        
        private void SendMessagehandler(object sender)
        {
            OnSubmitMessage();
        }

        public virtual void SelectInputHandler()
        {
            MessageInputLabel.color = new Color(MessageInputLabel.color.r,MessageInputLabel.color.g,MessageInputLabel.color.b,1f);
        }
        
        public virtual void UnselectInputHandler()
        {
            MessageInputLabel.color = new Color(MessageInputLabel.color.r,MessageInputLabel.color.g,MessageInputLabel.color.b,0.5f);
            MessageInputLabel.text = m_LabelDefaultText;
        }

        public void MutePlayer(int playerID, bool state)
        {
            // The mute state is stored in ChatManager first, and then every visible item from that
            // player is updated.
            ChatManager.Instance.Mute(playerID, state);

            foreach (var message in m_Messages)
            {
                if(message.PlayerID == playerID)
                    message.Mute(state);
            }

            // The restack starts at the second-newest item and uses each neighbour's current
            // SizeY, so the newest item keeps its place.
            for (int i = m_Messages.Count-2; i >= 0 ; i--)
            {
                m_Messages[i].transform.localPosition = new Vector3(m_Messages[i].transform.localPosition.x,
                m_Messages[i+1].transform.localPosition.y - m_Messages[i+1].SizeY - m_MessageOffset,
                m_Messages[i].transform.localPosition.z);
            }
        }
        
        
        protected virtual ChatMessageItem GetMessageHitOrNull(Collider collider)
        {
            foreach (var message in m_Messages)
            {
                // Matching is by collider identity, so only colliders that belong to items in
                // m_Messages count as hits.
                if (collider.Equals(message.Collider))
                    return message;
            }

            return null;
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                var ray = IslandUIManager.Instance.cam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out var hit))
                {
                    var hittedMessage = GetMessageHitOrNull(hit.collider);
                    if (hittedMessage != null)
                    {
                        // A second press on the same item while the info window is showing closes
                        // the window and records no press, so the following mouse-up does nothing.
                        if (m_ClickedItem != null && m_ClickedItem == hittedMessage &&
                            ObjectInfoController.Instance.IsShowing())
                        {
                            ObjectInfoController.Instance.HideWindow();
                            m_ClickedItem = null;
                        }
                        else
                        {
                            m_ClickedItem = hittedMessage;
                            m_MouseButtonDown = Input.mousePosition;
                        }
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (m_MouseButtonDown != Vector3.zero)
                {
                    // The visit action fires on release only when the pointer stayed within the
                    // click threshold of the press.
                    if ((Input.mousePosition - m_MouseButtonDown).sqrMagnitude <= m_MouseUpDownOffset
                        && m_ClickedItem != null)
                        m_ClickedItem.VisitButtonHandler(this);
                    
                    m_MouseButtonDown = Vector3.zero;
                }
            }
        }
    }
}
