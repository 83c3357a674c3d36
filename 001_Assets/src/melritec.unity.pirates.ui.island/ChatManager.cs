/*
 * Runs the island chat panel, which has global, guild and private conversations, on top of the
 * player's server connection. Server callbacks for history and live messages are decoded from a
 * text wire format: the message text, a '|', then player fields joined by '/'. Each decoded
 * message goes to the matching tab view, and the unread counter is raised while the panel is
 * closed. Outgoing text is cleaned by ShieldMessage and encoded by the Serialize methods before it
 * is sent. Update slides the panel between its shown and hidden x positions, using the state that
 * Show, Hide and Move set.
 */
using UnityEngine;
using System;
using Sfs2X.Util;
using System.Collections.Generic;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.analytics;
using Sfs2X.Entities.Data;
using static melritec.unity.pirates.playerData.ChatHistoryData;
using static melritec.unity.pirates.playerData.ResponseReciver;
using static melritec.unity.pirates.playerData.GuildBonusesData;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.ui.island
{
    /// <summary>
    /// The instance in Instance is set in Awake only when GameSettings is initialised, and the
    /// public and private receive handlers update the UI only once it is set. Global and guild
    /// messages are kept in memory lists, so reopening a tab replays them into a freshly cleared
    /// view.
    /// </summary>
    public class ChatManager : MonoBehaviour
    {
        /// <summary>
        /// The negative values only identify the kind of guild system message;
        /// SerializeSystemMessage turns each one into its short text code and never writes the
        /// number itself.
        /// </summary>
        private enum SystemMessages : int
        {
            ReinforcementReceived = -1,
            EnterGuild = -2,
            LeaveGuild = -3,
            AskItem = -4,
        }

        #region public static fields

        public static ChatManager Instance;

        /// <summary>
        /// Every character listed here is replaced with a space before user text is serialized.
        /// This stops user text from adding the '|' and '/' separators or the '*' system marker to
        /// the wire format.
        /// </summary>
        public static char[] DEPRECATED_INPUT_SYMBOLS = new char[] { '|', '/', '*', '&', '~' };
        #endregion
        #region public fields

        public UIButtonClick TabGlobal;
        public UIButtonClick TabGuild;
        public UIButtonClick TabFriends;

        public GameObject ChatButtonRoot;
        public UIButtonClick ChatButton;
        public GameObject ChatButtonBG;

        public ChatFriendItem ChatFriendItemPrefab;
        public FindFriendItem FindFriendItemPrefab;
        public GlobalChatTab TabGlobalContent;
        public FriendsChatTab TabFriendsContent;
        public GuildChatTab TabGuildContent;

        public UILabel GlobalLabel;
        public UILabel GuildLabel;
        public UILabel FriendLabel;

        public GameObject NotificationParent;

        public GameObject BorderParent;
        public GameObject BorderTop;
        public GameObject BorderBottom;

        #endregion

        #region public properties

        /// <summary>
        /// This is false from the moment a private message is sent until the server answers the
        /// send request.
        /// </summary>
        public bool SendMessageEnabled { get { return m_SendMessageEnabled; } }

        public bool ChatIsActive { get { return m_ChatIsActive; } }

        /// <summary>
        /// Server clock in milliseconds, as received in ServerTimeReceived. It stays 0 until then,
        /// and Show uses 0 to mean the time has not been requested yet.
        /// </summary>
        public long ServerTime { get { return m_ServerTime; } }

        /// <summary>
        /// Local clock reading taken when the server time arrived. Show uses it to measure how much
        /// time has passed since then.
        /// </summary>
        public DateTime LocalTime { get { return m_LocalTime; } }

        #endregion

        #region private fields

        /// <summary>
        /// Count of unread messages shown on the notification badge. It is reset when the chat
        /// opens.
        /// </summary>
        private int m_MessageCount = 0;

        /// <summary>
        /// Set by Hide so that, when the slide ends, Update knows to clear textures and deactivate
        /// the tab contents.
        /// </summary>
        private bool m_Hide = false;
        /// <summary>
        /// True while Update is interpolating the panel between m_StartPos and m_DestPos.
        /// </summary>
        private bool m_CanMove = false;
        private bool m_ChatIsActive = false;
        private bool m_SendMessageEnabled = true;
        /// <summary>
        /// Set by every Mute call, even when nothing changed. Hide writes the list to PlayerPrefs
        /// only while this is set.
        /// </summary>
        private bool m_MuttedIdsChanged = false;

        /// <summary>
        /// Length of one slide in seconds. m_CutTime counts up to it.
        /// </summary>
        private float m_TotalTime = 0.2f;
        private float m_CutTime = 0.0f;

        private Vector3 m_StartPos = Vector3.zero;
        private Vector3 m_DestPos = Vector3.zero;

        private long m_ServerTime = 0;
        private DateTime m_LocalTime;

        private UISprite m_CloseButtonSprite;

        private IslandNotification m_ChatNotification;

        /// <summary>
        /// Global and guild message strings, kept for replay. History entries are stored as read,
        /// and live entries are stored as unread unless their tab is visible.
        /// </summary>
        private List<SavedGlobalChatMessage> m_Messages = new List<SavedGlobalChatMessage>();
        private List<SavedGlobalChatMessage> m_GuildMessages = new List<SavedGlobalChatMessage>();
        private List<int> m_MuttedIds = new List<int>();

        /// <summary>
        /// False while a server-time request is pending, so repeated Show calls do nothing until
        /// ServerTimeReceived enables it again.
        /// </summary>
        private bool m_CanShowChat = true;

        #endregion

        #region static constants

        /// <summary>
        /// Local x positions of the panel when it is open and when it is closed. The y and z values
        /// are taken from m_StartPos.
        /// </summary>
        private const float m_SHOW_POS = 230f;
        private const float m_HIDE_POS = -355f;

        /// <summary>
        /// Splits the message text from the sender data. Mute persistence reuses the same character
        /// as its list separator.
        /// </summary>
        private const char m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR = '|';
        private const char m_CHAT_MESSAGE_DATA_SEPARATOR = '/';
        private const char m_DEPRECATED_SYMBOLS_REPLACER = ' ';
        private const string m_MUTTED_IDS_KEY = "mutted_id";
        private const string m_CLOSE_BUTTON_SPRITE_NAME_CHAT_OPEN = "close_chat";
        private const string m_CLOSE_BUTTON_SPRITE_NAME_CHAT_CLOSE = "chat";
        /// <summary>
        /// Marker in the first field of a guild system message. It is followed by one of the short
        /// codes below.
        /// </summary>
        private const string m_SYSTEM_MESSAGE_SPEC = "*";
        private const string m_SYSTEM_MESSAGE_REINFORCEMENT_SENT = "r";
        private const string m_SYSTEM_MESSAGE_PLAYER_ENTERED_GUILD = "eg";
        private const string m_SYSTEM_MESSAGE_PLAYER_LEAVED_GUILD = "lg";
        private const string m_SYSTEM_MESSAGE_ASK_ITEM = "a";

        private const string m_TEST_MESSAGE_GLOBAL = "Test message|Capt. Marlow/1010/2/7833/0/123123123/0/Guild Name/31/7/1";
        private const string m_TEST_MESSAGE_GLOBAL_GUILD = "Test message Test message Test message Test message Test message Test message|Capt. Marlow/1010/2/7834/0/1/Test Guild Name/35/7/52";
        private const string m_TEST_MESSAGE_GUILD = "Test Message|Capt. Marlow/1025/2/7834/1";
        private const string m_TEST_MESSAGE_REINFORCEMENT = "Player Name/1/Request message/7834/1010/2";
        private const string m_TEST_MESSAGE_SERVICE = "*/r/7834/";
        private const string m_TEST_MESSAGE_ASK_ITEM = "Player Name/1/Rivet/7833/1";

        #endregion

        #region MonoBehaviour function

        /// <summary>
        /// The chat button stays hidden until the global history callback turns it on. If settings
        /// are not initialised, no history is requested and Instance stays null.
        /// </summary>
        void Awake()
        {
            ChatButtonRoot.SetActive(false);

            if (!GameSettings.isInit)
            {
                return;
            }

            // The language code is passed as the history key. The guild history request later
            // passes the guild ID through the same parameter.
            GameSettings.Instance.Player.RequestPublicChatHistory(GlobatChatHistoryRecived, LocalizationManager.language.ToString());
            GameSettings.Instance.Player.RequestPrivateChatHistory(PrivateChatHistoryRectived);
            Instance = this;
        }

        /// <summary>
        /// Hooks up the buttons and server handlers. Mute state is loaded here, and the global tab
        /// content starts inactive.
        /// </summary>
        void Start()
        {
            ChatButton.AddCallback(ChatButtonHandler);
            TabGlobal.AddCallback(TabGlobalHandler);
            TabGuild.AddCallback(TabGuildHandler);
            TabFriends.AddCallback(TabFriendsHandler);

            LoadMuttedIds();

            GlobalLabel.text = LocalizationManager.GetText("ChatTabGlobal");
            FriendLabel.text = LocalizationManager.GetText("ChatTabFriends");
            GuildLabel.text = LocalizationManager.GetText("ChatTabGuilds");

            // m_CloseButtonSprite is only assigned here, so Hide skips the slide if it runs before
            // Start.
            m_CloseButtonSprite = ChatButton.GetComponent<UISprite>();
            GameSettings.Instance.Player.SetPublicMessageHandler(PublicMessageReceivedHandler);
            GameSettings.Instance.Player.SetPrivateMessageHandler(PrivateMessageReceivedHandler);
            GameSettings.Instance.Player.SetGuildMessageHandler(GuildMessageReceivedHandler);
            TabGlobalContent.gameObject.SetActive(false);

            GameSettings.Instance.Player.SetPlayerRoomEnterHandler(PlayerRoomEnterHandlerRecived);
            GameSettings.Instance.Player.SetPlayerRoomExitHandler(PlayerRoomExitHandlerRecived);
        }

        /// <summary>
        /// Slides the panel. The parameter t is elapsed time divided by m_TotalTime, for example
        /// 0.1 s / 0.2 s = 0.5, which puts the panel halfway. Vector3.Lerp clamps t at 1, so the
        /// last frame lands exactly on the destination.
        /// </summary>
        void Update()
        {
            if (m_CanMove)
            {
                m_CutTime += Time.deltaTime;

                transform.localPosition = Vector3.Lerp(m_StartPos, m_DestPos, m_CutTime / m_TotalTime);

                // End of the slide. What happens next depends on whether the panel was closing or
                // which tab is active.
                if (m_CutTime >= m_TotalTime)
                {
                    m_CanMove = false;
                    m_CutTime = 0.0f;

                    // When closing, loaded textures are freed and the friend and global contents
                    // are switched off, so an idle hidden panel holds no icons.
                    if (m_Hide)
                    {
                        m_Hide = false;
                        TabFriendsContent.ClearTextures();
                        TabGuildContent.ClearTexture();
                        TabFriendsContent.ShowPlayerIcons = false;
                        TabFriendsContent.gameObject.SetActive(false);
                        TabGlobalContent.gameObject.SetActive(false);
                    }
                    else if (TabFriendsContent.TabIsActive)
                    {
                        TabFriendsContent.ShowPlayerIcons = true;
                        TabFriendsContent.LoadFacebookFriendsIcon();
                        TabFriends.GetComponent<UIToggle>().value = true;
                    }
                    else if (TabGuildContent.TabIsActive)
                    {
                        TabGuild.GetComponent<UIToggle>().value = true;
                        TabGuildContent.UpdateTabState();
                    }
                    else
                    {
                        TabGlobal.GetComponent<UIToggle>().value = true;
                    }
                }
            }
        }
        #endregion

        #region chat history

        /// <summary>
        /// Fills the global list from the server history and marks each entry read, so replaying it
        /// never raises the badge. The guild history is then requested only for a player in a
        /// guild, with the guild ID as the key.
        /// </summary>
        public void GlobatChatHistoryRecived(SFSObject data)
        {
            if (data.ContainsKey("chatData"))
            {
                var globalChatHistoryList = data.GetSFSArray("chatData");
                // Each element of the SFS array is read as a string in the global wire format.
                foreach (string globalMessage in globalChatHistoryList)
                {
                    m_Messages.Add(new SavedGlobalChatMessage(globalMessage, true));
                }
            }

            // The chat button appears only once this first history answer has been handled.
            ChatButtonRoot.SetActive(true);

            if (GameSettings.Instance.Player.IsInGuild)
            {
                GameSettings.Instance.Player.RequestPublicChatHistory(GuildhatHistoryRecived, GameSettings.Instance.Player.PlayerGuild.ID.ToString());
            }
        }

        /// <summary>
        /// The history is stored in the player's chat history object first and then read back as a
        /// list, so the friends tab gets the stored form. If there is no "chatHistory" array,
        /// nothing is shown.
        /// </summary>
        private void PrivateChatHistoryRectived(SFSObject data)
        {
            var chatHistory = data.GetSFSArray("chatHistory");

            if (chatHistory != null)
            {
                GameSettings.Instance.Player.ChatHistory.SetChatHistory(chatHistory);
                ReceivePrivateChatHistory(GameSettings.Instance.Player.ChatHistory.GetPrivateChatHistory());
            }
        }

        #endregion

        #region global chat

        /// <summary>
        /// Clears the global tab and re-adds every saved message, keeping each message's own read
        /// flag.
        /// </summary>
        public void ReceiveGlobalChatHistory()
        {
            TabGlobalContent.ClearMessages();

            foreach (SavedGlobalChatMessage savedMessage in m_Messages)
            {
                ReceivePublicMessage(savedMessage.Message, savedMessage.IsRead);
            }
        }

        /// <summary>
        /// A message that fails to decode is dropped silently here; the deserializer has already
        /// logged it. The player's own messages count as read, so they never raise the badge.
        /// </summary>
        private void ReceivePublicMessage(string message, bool isRead = false)
        {
            DeserializedChatMessageGlobal deserializedMessage = DeserializeGlobalMessage(message);

            if (deserializedMessage != null)
            {
                if (deserializedMessage.IsSelfMessage)
                {
                    isRead = true;
                }

                if (!m_ChatIsActive && !isRead)
                {
                    ShowMessageNotification();
                }

                // Zero is passed for the time here; the tab gets the send time from the decoded
                // message.
                TabGlobalContent.PublicMessageReceived(deserializedMessage, 0L, isRead, false);
            }
        }

        /// <summary>
        /// The text is cleaned, then wrapped with the local player's data in the global format, and
        /// sent.
        /// </summary>
        public void SendPublicChatMessage(string senderMessage, long sendTime)
        {
            GameSettings.Instance.Player.SendMessage(CreateGlobalMessage(senderMessage, sendTime));
        }

        /// <summary>
        /// Marks the saved global entries read, so replaying them later does not raise the badge
        /// again.
        /// </summary>
        public void SetGlobalMessagesRead()
        {
            foreach (SavedGlobalChatMessage message in m_Messages)
            {
                if (!message.IsRead)
                {
                    message.IsRead = true;
                }
            }
        }

        public void ClearGlobalChatHistory()
        {
            m_Messages.Clear();
        }

        /// <summary>
        /// Every live global message is saved before anything else, so it survives a tab refresh
        /// even when Instance is null.
        /// </summary>
        private void PublicMessageReceivedHandler(string sender, string message)
        {
            SavedGlobalChatMessage savedMessage = new SavedGlobalChatMessage(message);
            m_Messages.Add(savedMessage);

            if (Instance != null)
            {
                // A message that arrives while the global tab is on screen is saved as read.
                // ReceivePublicMessage below is still called with its default unread flag.
                if (m_ChatIsActive && TabGlobalContent.TabIsActive)
                {
                    savedMessage.IsRead = true;
                }

                ReceivePublicMessage(message);
            }
        }

        #endregion

        #region private chat

        /// <summary>
        /// Replays stored private messages with their own date and read flag. A null list does
        /// nothing.
        /// </summary>
        public void ReceivePrivateChatHistory(List<ChatHistoryMessage> chatHistoryMessage)
        {
            if (chatHistoryMessage != null)
            {
                foreach (ChatHistoryMessage message in chatHistoryMessage)
                {
                    ReceivePrivateMessageFromHistory(message.Message, message.IsRead, message.Date, message.RecepientID, message.SenderID);
                }
            }
        }

        /// <summary>
        /// Handles a live private message, including the local echo of one just sent. The
        /// conversation key is the other party: the recipient ID, unless that is the local player,
        /// in which case it is the sender ID.
        /// </summary>
        private void ReceivePrivateMessage(string message)
        {
            DeserializedChatMessage deserializedMessage = DeserializePrivateMessage(message);

            if (deserializedMessage != null)
            {
                int playerId = deserializedMessage.RecepientAccountID;

                if (playerId == GameSettings.Instance.Player.PlayerCharacter.ID)
                {
                    playerId = deserializedMessage.PlayerAccountID;
                }

                Debug.Log(message);
                // The message is added to the player's private history with time 0 and the sender
                // and recipient IDs taken from the decoded data.
                GameSettings.Instance.Player.ChatHistory.AddPrivateChatHistoryMessage(new ChatHistoryMessage(message, 0L, deserializedMessage.PlayerAccountID, deserializedMessage.RecepientAccountID));

                // Live private messages raise the badge whenever the panel is closed, even the
                // player's own echoed sends.
                if (!m_ChatIsActive)
                {
                    ShowMessageNotification();
                }

                TabFriendsContent.PrivateMessageReceived(deserializedMessage, 0L, false, playerId);
            }
        }

        /// <summary>
        /// Uses the recipient and sender IDs and the date stored with the history entry rather than
        /// the decoded ones. Own messages are treated as read.
        /// </summary>
        private void ReceivePrivateMessageFromHistory(string message, bool isRead, long date, int recepientAccoutID, int senderID)
        {
            DeserializedChatMessage deserializedMessage = DeserializePrivateMessage(message);

            if (deserializedMessage != null)
            {
                if (deserializedMessage.IsSelfMessage)
                {
                    isRead = true;
                }

                if (!m_ChatIsActive && !isRead)
                {
                    ShowMessageNotification();
                }

                // Same keying rule as for live messages. For example, a history entry with
                // recipient equal to the local ID and sender 42 is shown in conversation 42.
                int playerId = recepientAccoutID;

                if (playerId == GameSettings.Instance.Player.PlayerCharacter.ID)
                {
                    playerId = senderID;
                }

                TabFriendsContent.PrivateMessageReceived(deserializedMessage, date, isRead, playerId);
            }
        }

        /// <summary>
        /// Sending is disabled until the server answers. The message is echoed locally through the
        /// receive path, so it appears and is stored at once, and then it is sent to the one
        /// recipient.
        /// </summary>
        public void SendPrivateChatMessage(string senderMessage, int recepientAccoutID)
        {
            m_SendMessageEnabled = false;
            string message = CreatePrivateMessage(senderMessage, recepientAccoutID);
            PrivateMessageReceivedHandler("Me", message);
            GameSettings.Instance.Player.RequestSendPrivateMessages(RequestSendPrivateMessagesResponce, new int[1]
            {
                recepientAccoutID
            }, message);
        }

        /// <summary>
        /// Any answer re-enables sending; the response content is not examined.
        /// </summary>
        private void RequestSendPrivateMessagesResponce(SFSObject data)
        {
            m_SendMessageEnabled = true;
        }

        /// <summary>
        /// Live private messages are dropped if Instance was never set.
        /// </summary>
        private void PrivateMessageReceivedHandler(string sender, string message)
        {
            if (Instance != null)
            {
                ReceivePrivateMessage(message);
            }
        }

        #endregion

        #region guild

        /// <summary>
        /// Guild history entries are stored as read and are shown only when ReceiveGuildChatHistory
        /// replays them.
        /// </summary>
        public void GuildhatHistoryRecived(SFSObject data)
        {
            if (data.ContainsKey("chatData"))
            {
                var guildChatHistoryList = data.GetSFSArray("chatData");
                foreach (string globalMessage in guildChatHistoryList)
                {
                    m_GuildMessages.Add(new SavedGlobalChatMessage(globalMessage, true));
                }
            }
        }

        /// <summary>
        /// Replays guild messages into a cleared tab. It then re-applies every recorded system
        /// state update by index, because those updates may name messages that were only just
        /// added. Removal and realignment run last, on the complete list.
        /// </summary>
        public void ReceiveGuildChatHistory()
        {
            TabGuildContent.ClearMessages();

            foreach (SavedGlobalChatMessage savedMessage in m_GuildMessages)
            {
                ReceiveGuildMessage(savedMessage.Message, savedMessage.IsRead, true);
            }

            for (int i = 0; i < m_UpdateStateMEssages.Count; i++)
            {
                TabGuildContent.UpdateMessageState(m_UpdateStateMEssages[i], m_UpdateStateMEssages1[i]);
            }
            TabGuildContent.RemoveFromHistory();
            TabGuildContent.RealignMessages();
        }
        /// <summary>
        /// These two lists are parallel. Entry i of the first holds the account ID from a system
        /// message, and entry i of the second holds its code. DeserializeGuildMessage always
        /// appends to both together.
        /// </summary>
        List<int> m_UpdateStateMEssages = new List<int>();
        List<string> m_UpdateStateMEssages1 = new List<string>();
        /// <summary>
        /// Same read and badge rules as the global path. receivedFromHistory is passed through to
        /// the tab view.
        /// </summary>
        private void ReceiveGuildMessage(string message, bool isRead, bool receivedFromHistory)
        {
            DeserializedChatMessageGuild deserializedMessage = DeserializeGuildMessage(message);

            if (deserializedMessage != null)
            {
                if (deserializedMessage.IsSelfMessage)
                {
                    isRead = true;
                }

                if (!m_ChatIsActive && !isRead)
                {
                    ShowMessageNotification();
                }

                TabGuildContent.PublicMessageReceived(deserializedMessage, 0L, isRead, receivedFromHistory);
            }
        }

        /// <summary>
        /// The message is saved even when the player is not in a guild, but it is shown only for a
        /// guild member with Instance set. As with global messages, it is saved as read if the
        /// guild tab is on screen.
        /// </summary>
        private void GuildMessageReceivedHandler(string sender, string message)
        {
            SavedGlobalChatMessage savedMessage = new SavedGlobalChatMessage(message);
            m_GuildMessages.Add(savedMessage);

            if (Instance != null && GameSettings.Instance.Player.IsInGuild)
            {
                if (m_ChatIsActive && TabGuildContent.TabIsActive)
                {
                    savedMessage.IsRead = true;
                }

                ReceiveGuildMessage(message, false, false);
            }
        }

        /// <summary>
        /// Cleans the text and sends it in the guild format through the guild channel.
        /// </summary>
        public void SendGuildChatMessage(string senderMessage, long sendTime)
        {
            GameSettings.Instance.Player.SendGuildMessage(CreateGuildMessage(senderMessage, sendTime));
        }

        /// <summary>
        /// Only the request text is cleaned. The sender data, ship levels and shipyard level come
        /// from the player state.
        /// </summary>
        public void SendReinforcementMessage(string message)
        {
            GameSettings.Instance.Player.SendGuildMessage(CreateReinforcementMessage(message));
        }

        /// <summary>
        /// The item type and the player data form the whole message, so no cleaning is needed.
        /// </summary>
        public void SendGuildAskItemMessage(InventoryItemType itemType)
        {
            GameSettings.Instance.Player.SendGuildMessage(CreateGuildAskItemMessage(itemType));
        }

        public void SendSystemMessageGuildBonus(int curState, GuildBonusTypes type)
        {
            GameSettings.Instance.Player.SendGuildMessage(CreateGuildBonusMessage(curState, type));
        }

        /// <summary>
        /// The local player's ID and name become the data of the "entered guild" system message.
        /// </summary>
        public void SendSystemMessageEnterGuild()
        {
            SendSystemMessage(GameSettings.Instance.Player.PlayerCharacter.ID, SystemMessages.EnterGuild, GameSettings.Instance.Player.PlayerCharacter.characterName);
        }

        /// <summary>
        /// The ID and name are given by the caller. Receivers who match that ID do not show the
        /// message.
        /// </summary>
        public void SendSystemMessageLeaveGuild(int id, string characterName)
        {
            SendSystemMessage(id, SystemMessages.LeaveGuild, characterName);
        }

        /// <summary>
        /// Sent with empty data, which still gives four '/' fields, as the guild deserializer
        /// expects.
        /// </summary>
        public void SendSystemMessageReinforcement(int accountID)
        {
            SendSystemMessage(accountID, SystemMessages.ReinforcementReceived, string.Empty);
        }

        public void SendSystemAskItem(int accountID)
        {
            SendSystemMessage(accountID, SystemMessages.AskItem, string.Empty);
        }

        /// <summary>
        /// All system messages go through the guild channel, so only guild members get them.
        /// </summary>
        private void SendSystemMessage(int id, SystemMessages messageType, string data)
        {
            GameSettings.Instance.Player.SendGuildMessage(CreateSystemMessage(id, messageType, data));
        }

        #endregion

        #region mutted

        /// <summary>
        /// Adding an ID already present, or removing one that is absent, leaves the list unchanged,
        /// so the list holds no duplicates. The change flag is still set.
        /// </summary>
        public void Mute(int playerID, bool state)
        {
            if (state)
            {
                if (!m_MuttedIds.Contains(playerID))
                {
                    m_MuttedIds.Add(playerID);
                }
            }
            else
            {
                if (m_MuttedIds.Contains(playerID))
                {
                    m_MuttedIds.Remove(playerID);
                }
            }

            m_MuttedIdsChanged = true;
        }

        public bool IsMutted(int playerID)
        {
            return m_MuttedIds.Contains(playerID);
        }

        /// <summary>
        /// Joins the IDs with '|'. For example, IDs 12 and 40 give "12|40", and an empty list gives
        /// an empty string.
        /// </summary>
        public void SaveMuttedIds()
        {
            int i = 0;
            string serialized = string.Empty;

            foreach (int muttedID in m_MuttedIds)
            {
                serialized += muttedID;

                if (i != m_MuttedIds.Count - 1)
                {
                    serialized += m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR;
                }

                ++i;
            }

            PlayerPrefs.SetString(m_MUTTED_IDS_KEY, serialized);
        }

        /// <summary>
        /// Reads back the '|'-joined IDs. An empty saved string adds nothing, IDs of zero or below
        /// are skipped, and int.Parse throws on a part that is not a number. IDs are added without
        /// clearing the list first, so calling this once per instance keeps it free of duplicates.
        /// </summary>
        public void LoadMuttedIds()
        {
            string serialized = PlayerPrefs.GetString(m_MUTTED_IDS_KEY, string.Empty);
            if (serialized != string.Empty)
            {
                var strToMutIds = serialized.Split(m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR);
                if (strToMutIds != null && strToMutIds.Length > 0)
                {
                    foreach (string strId in strToMutIds)
                    {
                        int id = int.Parse(strId);
                        if (id > 0)
                        {
                            m_MuttedIds.Add(id);
                        }

                    }
                }
                else
                {
                    Debug.LogError("Error: Serialized mutted ids is null or length is 0");
                }
            }
        }

        #endregion

        #region ui

        /// <summary>
        /// Opens the panel. The first call only asks for the server time and returns, and
        /// ServerTimeReceived calls Show again once it arrives.
        /// </summary>
        public void Show()
        {
            if (!m_CanShowChat)
            {
                return;
            }

            // if server time no recived
            if (m_ServerTime == 0)
            {
                m_CanShowChat = false;
                GameSettings.Instance.Player.RequestServerTime(ServerTimeReceived);
                return;
            }

            // The opening steps run only while the panel is closed and not sliding, so repeated
            // clicks during the slide do nothing.
            if (m_ChatIsActive == false && m_CanMove == false)
            {
                if (TabFriendsContent.TabIsActive)
                {
                    TabFriendsContent.gameObject.SetActive(true);
                    TabFriendsContent.FillFriends();
                    TabFriendsContent.PlayAnimation();
                }
                else if (TabGlobalContent.TabIsActive)
                {
                    TabGlobalContent.gameObject.SetActive(true);
                    TabGlobalContent.PlayAnimation();
                    SetGlobalMessagesRead();
                }

                m_ChatIsActive = true;
                m_CloseButtonSprite.spriteName = m_CLOSE_BUTTON_SPRITE_NAME_CHAT_OPEN;
                ClearMessageNotifications();
                // The destination keeps y and z from m_StartPos. These are zero before the first
                // slide, and after that they come from the start of the previous slide.
                Move(transform.localPosition, new Vector3(m_SHOW_POS, m_StartPos.y, m_StartPos.z));
                
                // Estimates the current server time in seconds: server milliseconds divided by
                // 1000, plus seconds elapsed locally since reception. For example, 5,000,000 ms
                // received 30 s ago gives 5,000 + 30 = 5,030. Instance is used here, so it must
                // already be set.
                var curDateTime = DateTime.Now;
                double delta = (curDateTime - LocalTime).TotalSeconds;
                long curServerTime = (long)(Instance.ServerTime / 1000 + delta);

                TabGlobalContent.UpdateSendTime(curServerTime);
                TabGuildContent.UpdateSendTime(curServerTime);
            }

            // An analytics event is tracked on every call that gets past the first two checks,
            // even when the panel was already open.
            if (TabGlobalContent.TabIsActive)
            {
                Analytics.TrackAnalytics(
                AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.OpenChat),
                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.OpenChatGlobal));
            }
            else if (TabGuildContent.TabIsActive)
            {
                Analytics.TrackAnalytics(
                AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.OpenChat),
                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.OpenChatGuild));
            }
            else if (TabFriendsContent.TabIsActive)
            {
                Analytics.TrackAnalytics(
                AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.OpenChat),
                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.OpenChatFriends));
            }
        }

        /// <summary>
        /// Unlike HideChat, this closes even while a slide is in progress or the chat is already
        /// closed.
        /// </summary>
        public void HideWhenShowDropDownWindow()
        {
            Hide();
        }

        /// <summary>
        /// Closes only an open panel that is not moving, so a toggle click during a slide is
        /// ignored.
        /// </summary>
        private void HideChat()
        {
            if (m_ChatIsActive && m_CanMove == false)
            {
                Hide();
            }
        }

        /// <summary>
        /// The mute list is saved on close, and only if it changed. The slide back and the cleanup
        /// after it need the close button sprite, which exists only after Start.
        /// </summary>
        private void Hide()
        {
            TabFriendsContent.ShowPlayersList();
            m_ChatIsActive = false;

            if (m_MuttedIdsChanged)
            {
                SaveMuttedIds();
            }

            if (m_CloseButtonSprite != null)
            {
                m_Hide = true;
                m_CloseButtonSprite.spriteName = m_CLOSE_BUTTON_SPRITE_NAME_CHAT_CLOSE;
                Move(transform.localPosition, new Vector3(m_HIDE_POS, m_StartPos.y, m_StartPos.z));
            }
        }

        /// <summary>
        /// Restarts the timer and records the endpoints. Update does the actual movement.
        /// </summary>
        private void Move(Vector3 startPosition, Vector3 destPosition)
        {
            m_CutTime = 0.0f;
            m_StartPos = startPosition;
            m_DestPos = destPosition;
            m_CanMove = true;
        }

        #endregion

        #region serealization / deserealization of chat data

        /// <summary>
        /// Format: text|name/trophies/level/ID/0/sendTime/inGuild, followed by
        /// /guildName/background/decalTexture/decalColor when the player is in a guild. This gives
        /// 7 fields without a guild and 11 with one, after the '|'.
        /// </summary>
        private string SerializeGlobalMessage(string senderMessage, long sendTime)
        {
            var stringBuilder = new System.Text.StringBuilder(200);
            stringBuilder.Append(senderMessage);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.characterName);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerResources.Trophy);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.level);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.ID);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            // The field after the ID is always written as 0. The global deserializer skips it when
            // reading.
            stringBuilder.Append(0);// isFemale
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(sendTime);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            bool isInGuild = GameSettings.Instance.Player.IsInGuild;
            stringBuilder.Append(isInGuild ? 1 : 0); // in guild

            if (isInGuild)
            {
                stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
                stringBuilder.Append(GameSettings.Instance.Player.PlayerGuild.GuildName);

                stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
                stringBuilder.Append(GuildIconCostumizer.GetBackgroundColorParamByType(GameSettings.Instance.Player.PlayerGuild.IconData.BackgroundColorType).ID);

                stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
                stringBuilder.Append(GuildIconCostumizer.GetDecalTextureParamByType(GameSettings.Instance.Player.PlayerGuild.IconData.DecalTextureType).ID);

                stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
                stringBuilder.Append(GuildIconCostumizer.GetDecalColorParamByType(GameSettings.Instance.Player.PlayerGuild.IconData.DecalColorType).ID);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Format: text|name/trophies/level/ID/guildRole/sendTime, which is 6 fields. This matches
        /// the 6-field case of DeserializeGuildMessage, and 5-field entries are read without a
        /// time.
        /// </summary>
        private string SerializeGuildMessage(string senderMessage, long sendTime)
        {
            var stringBuilder = new System.Text.StringBuilder(200);
            stringBuilder.Append(senderMessage);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.characterName);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerResources.Trophy);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.level);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.ID);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append((int)GameSettings.Instance.Player.PlayerGuild.PlayerType);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(sendTime);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Has no '|' and writes name/role/text/ID/trophies/level, then eleven ship levels and the
        /// shipyard level: 6 + 11 + 1 = 18 fields. That is the count DeserializeGuildMessage checks
        /// for this kind. Text containing '/' would change the count, which is why the text is
        /// cleaned first.
        /// </summary>
        private string SerializeGuildReinforcementMessage(string senderMessage)
        {
            var stringBuilder = new System.Text.StringBuilder(100);

            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.characterName);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append((int)GameSettings.Instance.Player.PlayerGuild.PlayerType);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(senderMessage);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.ID);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerResources.Trophy);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.level);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);

            // Types 0 through 10 inclusive give exactly the eleven values the deserializer reads
            // into unitsLevel.
            for (int i = 0; i <= 10; i++)
            {
                stringBuilder.Append(GetUnitMaxLevel((ShipTypes)i));
                stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            }

            // Shipyard.Instance must exist here. Its level becomes the last field, index 17.
            stringBuilder.Append(Shipyard.Instance.CurrentUpgrade.Level);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Has no '|' and writes name/role/itemType/ID/level, which is 5 fields. The item type is
        /// written by its enum name, so the reader can use Enum.Parse.
        /// </summary>
        private string SerializeGuildAskItemMessage(InventoryItemType itemType)
        {
            var stringBuilder = new System.Text.StringBuilder(50);

            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.characterName);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append((int)GameSettings.Instance.Player.PlayerGuild.PlayerType);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(itemType);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.ID);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.level);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Has no '|' and writes name/role/level/ID/curState/0/bonusType, which is 7 fields. This
        /// 7-field layout is what selects the guild-bonus case when reading.
        /// </summary>
        private string SerializeGuildBonusMessage(int curState, GuildBonusTypes type)
        {
            var stringBuilder = new System.Text.StringBuilder(50);

            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.characterName);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append((int)GameSettings.Instance.Player.PlayerGuild.PlayerType);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.level);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.ID);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(curState);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(0);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(type);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Format: text|name/trophies/level/senderID/recipientID, exactly the 5 fields that
        /// DeserializePrivateMessage requires.
        /// </summary>
        private string SerializePrivateMessage(string senderMessage, int recepientAccoutID)
        {
            var stringBuilder = new System.Text.StringBuilder(200);
            stringBuilder.Append(senderMessage);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.characterName);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerResources.Trophy);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.level);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(GameSettings.Instance.Player.PlayerCharacter.ID);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            stringBuilder.Append(recepientAccoutID);

            return stringBuilder.ToString();
        }

        private string SerializeSystemMessage(int accountID, SystemMessages messageType, string data)
        {
            var stringBuilder = new System.Text.StringBuilder(20);

            stringBuilder.Append(m_SYSTEM_MESSAGE_SPEC);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);

            switch (messageType)
            {
                case SystemMessages.ReinforcementReceived:
                    stringBuilder.Append(m_SYSTEM_MESSAGE_REINFORCEMENT_SENT);
                    stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
                    break;
                case SystemMessages.EnterGuild:
                    stringBuilder.Append(m_SYSTEM_MESSAGE_PLAYER_ENTERED_GUILD);
                    stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
                    break;
                case SystemMessages.LeaveGuild:
                    stringBuilder.Append(m_SYSTEM_MESSAGE_PLAYER_LEAVED_GUILD);
                    stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
                    break;
                case SystemMessages.AskItem:
                    stringBuilder.Append(m_SYSTEM_MESSAGE_ASK_ITEM);
                    stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
                    break;
            }

            stringBuilder.Append(accountID);
            stringBuilder.Append(m_CHAT_MESSAGE_DATA_SEPARATOR);
            // data is not cleaned, so a character name that contains '/' gives more than four
            // fields.
            stringBuilder.Append(data);

            return stringBuilder.ToString();
        }

        #region desirializes chat messages

        /// <summary>
        /// Returns null for an empty string, for a message without exactly one '|', or for fewer
        /// than 7 data fields, and logs in the last two cases. Fields are read by a running index
        /// because the time and guild fields are optional.
        /// </summary>
        private DeserializedChatMessageGlobal DeserializeGlobalMessage(string message)
        {
            if (!message.Equals(string.Empty))
            {
                var deserializeMessage = message.Split(m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR);
                if (deserializeMessage.Length == 2)
                {
                    var deserializeMessageContent = deserializeMessage[1].Split(m_CHAT_MESSAGE_DATA_SEPARATOR);
                    if (deserializeMessageContent.Length >= 7)
                    {
                        int contentIndex = 0;

                        string playerName = deserializeMessageContent[contentIndex];
                        contentIndex++;

                        int playerTrophy = -1;
                        int.TryParse(deserializeMessageContent[contentIndex], out playerTrophy);
                        contentIndex++;

                        int playerLevel = -1;
                        int.TryParse(deserializeMessageContent[contentIndex], out playerLevel);
                        contentIndex++;

                        // The ID field is compared as text with the local ID to detect the
                        // player's own messages.
                        bool isSelfMessage = deserializeMessageContent[contentIndex].Equals(GameSettings.Instance.Player.PlayerCharacter.ID.ToString());

                        // Sex index of chat message too
                        contentIndex += 2;

                        long time = -1;
                        // long.TryParse writes 0 when parsing fails. So the index moves past the
                        // time field unless it is literally -1, and time is 0 for text that is not
                        // a number.
                        long.TryParse(deserializeMessageContent[contentIndex], out time);

                        if (time != -1)
                        {
                            contentIndex++;
                        }

                        bool isGuildMember = false;
                        string guildName = string.Empty;
                        int guildBGIndex = -1;
                        int guildTexIndex = -1;
                        int guildDecIndex = -1;

                        int containGuildName = -1;
                        // The in-guild flag: a value above 0 means guild fields follow, and 0 or a
                        // failed parse means none. Indexing past the end throws if a message
                        // claims guild membership but has fewer than 11 fields.
                        int.TryParse(deserializeMessageContent[contentIndex], out containGuildName);
                        contentIndex++;
                        if (containGuildName > -1)
                        {
                            isGuildMember = containGuildName > 0 ? true : false;
                        }

                        if (isGuildMember)
                        {
                            guildName = deserializeMessageContent[contentIndex];
                            contentIndex++;

                            // The three values after the guild name are read in order into
                            // guildDecIndex, guildTexIndex and guildBGIndex.
                            int.TryParse(deserializeMessageContent[contentIndex], out guildDecIndex);
                            contentIndex++;

                            int.TryParse(deserializeMessageContent[contentIndex], out guildTexIndex);
                            contentIndex++;

                            int.TryParse(deserializeMessageContent[contentIndex], out guildBGIndex);
                        }

                        // TryParse gives 0 on failure, so this rejects only messages whose trophy
                        // and level both parse to negative numbers.
                        if (playerTrophy >= 0 || playerLevel >= 0)
                        {
                            return new DeserializedChatMessageGlobal(
                                deserializeMessage[0],
                                playerName,
                                playerTrophy,
                                playerLevel,
                                int.Parse(deserializeMessageContent[3]),
                                int.Parse(deserializeMessageContent[4]),
                                isSelfMessage,
                                isGuildMember,
                                guildName,
                                guildDecIndex,
                                guildBGIndex,
                                guildTexIndex,
                                time);
                        }
                        else
                        {
                            Debug.LogError("Error parse int data");
                        }
                    }
                    else
                    {
                        Debug.LogError("Message: " + deserializeMessage[1] + " . Error. Message data");
                    }
                }
                else
                {
                    Debug.LogError("Message: " + message + " . Error. No message data");
                }
            }

            return null;
        }

        /// <summary>
        /// Dispatches on structure. With one '|', it reads 5 or 6 fields as a normal guild message.
        /// With no '|', it goes by the number of '/' fields: 18 for reinforcement, 4 for system, 5
        /// for item request and 7 for guild bonus. Any other shape returns null.
        /// </summary>
        private DeserializedChatMessageGuild DeserializeGuildMessage(string message)
        {
            if (!message.Equals(string.Empty))
            {
                var deserializeMessage = message.Split(m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR);
                if (deserializeMessage.Length == 2)
                {
                    var deserializeMessageContent = deserializeMessage[1].Split(m_CHAT_MESSAGE_DATA_SEPARATOR);
                    if (deserializeMessageContent.Length == 6 || deserializeMessageContent.Length == 5)
                    {
                        string playerName = deserializeMessageContent[0];

                        int playerTrophy = -1;
                        int.TryParse(deserializeMessageContent[1], out playerTrophy);

                        int playerLevel = -1;
                        int.TryParse(deserializeMessageContent[2], out playerLevel);

                        bool isSelfMessage = deserializeMessageContent[3].Equals(GameSettings.Instance.Player.PlayerCharacter.ID.ToString());

                        int playerInd = 0;
                        // The fifth field is the sender's guild role, written as an int by
                        // SerializeGuildMessage.
                        int.TryParse(deserializeMessageContent[4], out playerInd);

                        long time = -1;
                        // A 5-field message has no time, so indexing field 5 throws. The catch
                        // keeps time at -1 and logs.
                        try
                        {
                            long.TryParse(deserializeMessageContent[5], out time);
                        }
                        catch (IndexOutOfRangeException)
                        {
                            Debug.LogError("Received old message - Send time is set to -1");
                        }

                        if (playerTrophy >= 0 || playerLevel >= 0)
                        {
                            return new DeserializedChatMessageGuild(
                                deserializeMessage[0],
                                playerName,
                                playerTrophy,
                                playerLevel,
                                int.Parse(deserializeMessageContent[3]),
                                isSelfMessage,
                                playerInd,
                                time);
                        }
                        else
                        {
                            Debug.LogError("Error parse int data");
                        }
                    }
                    else
                    {
                        Debug.LogError("Message: " + deserializeMessage[1] + " . Error. Message data");
                    }
                }
                else if (deserializeMessage.Length == 1)
                {
                    var deserializeMessageContent = deserializeMessage[0].Split(m_CHAT_MESSAGE_DATA_SEPARATOR);
                    // Reinforcement layout: 0 name, 1 role, 2 request text, 3 ID, 4 trophies, 5
                    // level, 6 to 16 the eleven ship levels, and 17 the shipyard level.
                    if (deserializeMessageContent.Length == 18)
                    {
                        int level = int.Parse(deserializeMessageContent[3]);

                        int playerTrophy = -1;
                        int.TryParse(deserializeMessageContent[4], out playerTrophy);

                        int playerLevel = -1;
                        int.TryParse(deserializeMessageContent[5], out playerLevel);

                        bool isSelfMessage = deserializeMessageContent[3].Equals(GameSettings.Instance.Player.PlayerCharacter.ID.ToString());

                        int playerInd = 0;
                        int.TryParse(deserializeMessageContent[1], out playerInd);

                        int senderInd = 1;
                        int.TryParse(deserializeMessageContent[17], out senderInd);

                        int[] unitsLevel = new int[11];
                        for (int i = 0; i < unitsLevel.Length; i++)
                        {
                            // int.Parse throws if any of the eleven ship level fields is not a
                            // number.
                            unitsLevel[i] = int.Parse(deserializeMessageContent[6 + i]);
                        }

                        if (playerTrophy >= 0 || playerLevel >= 0)
                        {
                            return new DeserializedChatMessageGuild(
                                    deserializeMessageContent[2],
                                    deserializeMessageContent[0],
                                    playerTrophy,
                                    playerLevel,
                                    level,
                                    isSelfMessage,
                                    playerInd,
                                    senderInd,
                                    unitsLevel);
                        }
                    }
                    else if (deserializeMessageContent.Length == 4)
                    {
                        // A system message changes an existing message rather than adding one. The
                        // reinforcement and item codes are recorded for later replay and applied
                        // to the tab at once, and they fall through to return null.
                        if (deserializeMessageContent[0].Equals(m_SYSTEM_MESSAGE_SPEC))
                        {
                            if (deserializeMessageContent[1].Equals(m_SYSTEM_MESSAGE_REINFORCEMENT_SENT))
                            {
                                m_UpdateStateMEssages.Add(int.Parse(deserializeMessageContent[2]));
                                m_UpdateStateMEssages1.Add(m_SYSTEM_MESSAGE_REINFORCEMENT_SENT);
                                TabGuildContent.UpdateMessageState(int.Parse(deserializeMessageContent[2]), m_SYSTEM_MESSAGE_REINFORCEMENT_SENT);
                            }
                            else if (deserializeMessageContent[1].Equals(m_SYSTEM_MESSAGE_ASK_ITEM))
                            {
                                m_UpdateStateMEssages.Add(int.Parse(deserializeMessageContent[2]));
                                m_UpdateStateMEssages1.Add(m_SYSTEM_MESSAGE_ASK_ITEM);
                                TabGuildContent.UpdateMessageState(int.Parse(deserializeMessageContent[2]), m_SYSTEM_MESSAGE_ASK_ITEM);
                            }
                            else if (deserializeMessageContent[1].Equals(m_SYSTEM_MESSAGE_PLAYER_ENTERED_GUILD))
                            {
                                // Join and leave notices become a localized text line, with the
                                // name from field 3 placed into the template.
                                var text = string.Format(LocalizationManager.GetText("GuildPlayerJoined"), deserializeMessageContent[3]);
                                return new DeserializedChatMessageGuild(text);
                            }
                            else if (deserializeMessageContent[1].Equals(m_SYSTEM_MESSAGE_PLAYER_LEAVED_GUILD))
                            {
                                // The player who left does not see their own leave notice.
                                if (int.Parse(deserializeMessageContent[2]) == GameSettings.Instance.Player.PlayerCharacter.ID)
                                {
                                    return null;
                                }

                                var text = string.Format(LocalizationManager.GetText("GuildPlayerLeft"), deserializeMessageContent[3]);
                                return new DeserializedChatMessageGuild(text);
                            }
                        }
                    }
                    else if (deserializeMessageContent.Length == 5)
                    {
                        // Item request layout: 0 name, 1 role (read here into playerTrophy), 2
                        // item enum name, 3 ID, 4 level. Enum.Parse throws on an unknown item
                        // name.
                        string playerName = deserializeMessageContent[0];

                        int playerTrophy = 0;
                        int.TryParse(deserializeMessageContent[1], out playerTrophy);

                        InventoryItemType itemType = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), deserializeMessageContent[2]);

                        int playerId = int.Parse(deserializeMessageContent[3]);
                        bool isSelModeMessage = playerId.Equals(GameSettings.Instance.Player.PlayerCharacter.ID);

                        int playerLvl = -1;
                        int.TryParse(deserializeMessageContent[4], out playerLvl);

                        // The message is kept when the item is anything other than Max, or when
                        // the level parses to 0 or more.
                        if (itemType != InventoryItemType.Max || playerLvl >= 0)
                        {
                            return new DeserializedChatMessageGuild(playerName,
                                    playerLvl,
                                    playerId,
                                    isSelModeMessage,
                                    playerTrophy,
                                    itemType);
                        }
                    }
                    else if (deserializeMessageContent.Length == 7)
                    {
                        // Guild bonus layout: 0 name, 1 role (read into playerTrophy), 2 level, 3
                        // ID, 4 state, 5 the zero field, 6 bonus enum name. The int.Parse and
                        // Enum.Parse calls throw on bad input.
                        string playerName = deserializeMessageContent[0];
                        int playerTrophy = 0;
                        int.TryParse(deserializeMessageContent[1], out playerTrophy);
                        int playerLvl = -1;
                        int.TryParse(deserializeMessageContent[2], out playerLvl);
                        int playerId = int.Parse(deserializeMessageContent[3]);
                        int curState = int.Parse(deserializeMessageContent[4]);
                        int descrIndex = int.Parse(deserializeMessageContent[5]);
                        GuildBonusTypes type = (GuildBonusTypes)Enum.Parse(typeof(GuildBonusTypes), deserializeMessageContent[6]);
                        bool isSelModeMessage = playerId.Equals(GameSettings.Instance.Player.PlayerCharacter.ID);

                        if (playerLvl >= 0)
                        {
                            return new DeserializedChatMessageGuild(playerName,
                                    playerLvl,
                                    playerId,
                                    isSelModeMessage,
                                    playerTrophy,
                                    curState,
                                    type);
                        }
                    }
                    else
                    {
                        Debug.LogError("Message: " + deserializeMessage[0] + " . Error. Message data");
                    }
                }
                else
                {
                    Debug.LogError("Message: " + message + " . Error. No message data");
                }
            }

            return null;
        }

        /// <summary>
        /// Requires exactly one '|' and exactly 5 data fields. Fields 3 and 4 are parsed as the
        /// sender and recipient account IDs, and int.Parse throws if they are not numbers.
        /// </summary>
        private DeserializedChatMessage DeserializePrivateMessage(string message)
        {
            if (!message.Equals(string.Empty))
            {
                var deserializeMessage = message.Split(m_CHAT_MESSAGE_DATA_TYPE_SEPARATOR);
                if (deserializeMessage.Length == 2)
                {
                    var deserializeMessageContent = deserializeMessage[1].Split(m_CHAT_MESSAGE_DATA_SEPARATOR);
                    if (deserializeMessageContent.Length == 5)
                    {
                        string playerName = deserializeMessageContent[0];

                        int playerTrophy = -1;
                        int.TryParse(deserializeMessageContent[1], out playerTrophy);

                        int playerLevel = -1;
                        int.TryParse(deserializeMessageContent[2], out playerLevel);

                        bool isSelfMessage = deserializeMessageContent[3].Equals(GameSettings.Instance.Player.PlayerCharacter.ID.ToString());

                        if (playerTrophy >= 0 || playerLevel >= 0)
                        {
                            return new DeserializedChatMessage(
                                deserializeMessage[0],
                                playerName,
                                playerTrophy,
                                playerLevel,
                                int.Parse(deserializeMessageContent[3]),
                                int.Parse(deserializeMessageContent[4]),
                                isSelfMessage);
                        }
                        else
                        {
                            Debug.LogError("Error parse int data");
                        }
                    }
                    else
                    {
                        Debug.LogError("Message: " + deserializeMessage[1] + " . Error. Message data");
                    }
                }
                else
                {
                    Debug.LogError("Message: " + message + " . Error. No message data");
                }
            }

            return null;
        }

        #endregion

        #endregion

        /// <summary>
        /// Creates the badge once, under NotificationParent, and then only updates its count. While
        /// the chat button is inactive the badge is switched off, but the count still grows.
        /// </summary>
        public void ShowMessageNotification()
        {
            if (m_ChatNotification == null)
            {
                m_ChatNotification = Instantiate(IslandUIManager.Instance.NotificationObj) as IslandNotification;
                m_ChatNotification.transform.parent = NotificationParent.transform;
                m_ChatNotification.transform.localScale = Vector3.one;
                m_ChatNotification.transform.localPosition = Vector3.zero;
            }

            if (!ChatButton.gameObject.activeSelf)
            {
                m_ChatNotification.gameObject.SetActive(false);
            }

            m_MessageCount++;
            m_ChatNotification.Text.text = m_MessageCount.ToString();
        }

        /// <summary>
        /// The badge object is destroyed, not hidden. Unity's overloaded null check reports a
        /// destroyed object as null, so the next notification builds a new one.
        /// </summary>
        public void ClearMessageNotifications()
        {
            if (m_ChatNotification != null)
            {
                Destroy(m_ChatNotification.gameObject);
            }

            m_MessageCount = 0;
        }

        #region message creation helpers

        private string CreateGlobalMessage(string message, long sendTime)
        {
            return SerializeGlobalMessage(ShieldMessage(message), sendTime);
        }

        private string CreateGuildMessage(string message, long sendTime)
        {
            return SerializeGuildMessage(ShieldMessage(message), sendTime);
        }

        private string CreateReinforcementMessage(string message)
        {
            return SerializeGuildReinforcementMessage(ShieldMessage(message));
        }

        private string CreateGuildAskItemMessage(InventoryItemType itemType)
        {
            return SerializeGuildAskItemMessage(itemType);
        }

        private string CreateGuildBonusMessage(int curState, GuildBonusTypes type)
        {
            return SerializeGuildBonusMessage(curState, type);
        }

        private string CreateSystemMessage(int id, SystemMessages messageType, string data)
        {
            return SerializeSystemMessage(id, messageType, data);
        }

        private string CreatePrivateMessage(string message, int recepientAccoutID)
        {
            return SerializePrivateMessage(ShieldMessage(message), recepientAccoutID);
        }

        /// <summary>
        /// Replaces each reserved character with a space, for example "a/b|c" becomes "a b c". It
        /// then replaces surrogate code units, so a character outside the basic plane becomes two
        /// spaces. A null message throws.
        /// </summary>
        public static string ShieldMessage(string message)
        {
            for (int i = 0; i < DEPRECATED_INPUT_SYMBOLS.Length; i++)
            {
                if (message.Contains(DEPRECATED_INPUT_SYMBOLS[i].ToString()))
                {
                    message = message.Replace(DEPRECATED_INPUT_SYMBOLS[i].ToString(), m_DEPRECATED_SYMBOLS_REPLACER.ToString());
                }
            }

            // The loop enumerates the string as it was when the loop began. Reassigning message
            // inside it does not affect the iteration, and each Replace removes every copy of that
            // code unit.
            foreach (var character in message)
            {
                if (char.IsSurrogate(character))
                {
                    message = message.Replace(character.ToString(), m_DEPRECATED_SYMBOLS_REPLACER.ToString());
                }
            }

            return message;
        }

        /// <summary>
        /// Stores the server time and the local clock reading as a matching pair, so Show can later
        /// compute the elapsed time. It clears the pending flag before calling Show again,
        /// otherwise Show would return at once.
        /// </summary>
        private void ServerTimeReceived(SFSObject data)
        {
            m_CanShowChat = true;
            m_ServerTime = data.GetLong("timeMillis");
            m_LocalTime = DateTime.Now;

            Show();
        }

        #endregion

        /// <summary>
        /// Shows or hides the chat button, its background and the badge, if there is one, together.
        /// </summary>
        public void DisableUI(bool state)
        {
            ChatButton.gameObject.SetActive(state);
            ChatButtonBG.gameObject.SetActive(state);
            if (m_ChatNotification)
            {
                m_ChatNotification.gameObject.SetActive(state);
            }
        }

        public void EnableUICollider(bool state)
        {
            ChatButton.gameObject.GetComponent<Collider>().enabled = state;
        }

        #region handlers

        /// <summary>
        /// Toggles the panel. Closing goes through HideChat, which ignores clicks while the panel
        /// is sliding.
        /// </summary>
        private void ChatButtonHandler(object sender)
        {
            if (m_ChatIsActive)
            {
                HideChat();
            }
            else
            {
                Show();
            }
        }

        private void TabGlobalHandler(object sender)
        {
            // Selecting the global tab initialises it and also re-enables friend icons.
            TabGlobalContent.Init();
            TabFriendsContent.ShowPlayerIcons = true;
        }

        private void TabGuildHandler(object sender)
        {
            TabGuildContent.Init();
        }

        private void TabFriendsHandler(object sender)
        {
            TabFriendsContent.Init();
        }

        #endregion

        /// <summary>
        /// Returns the highest level among the player's units of that ship type, or 0 if the player
        /// owns none.
        /// </summary>
        private int GetUnitMaxLevel(ShipTypes shipType)
        {
            int lvl = 0;

            foreach (UnitData unitData in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (unitData.shipType == shipType && unitData.level > lvl)
                {
                    lvl = unitData.level;
                }
            }

            return lvl;
        }

        /// <summary>
        /// A room name that parses to a positive number is treated as a guild room. The player ID
        /// becomes 0 if it is not a number, and -1 only if it is literally -1.
        /// </summary>
        void PlayerRoomEnterHandlerRecived(string roomName, string playerID)
        {
            int roomId = -1;
            int.TryParse(roomName, out roomId);

            // if guild room
            if (roomId > 0)
            {
                int playerInd = -1;
                int.TryParse(playerID, out playerInd);

                TabGuildContent.UpdateOnlineStatus(true, playerInd);
            }
        }

        /// <summary>
        /// Mirrors the enter handler and marks the player offline in the guild tab.
        /// </summary>
        void PlayerRoomExitHandlerRecived(string roomName, string playerID)
        {
            int roomId = -1;
            int.TryParse(roomName, out roomId);

            // if guild room
            if (roomId > 0)
            {
                int playerInd = -1;
                int.TryParse(playerID, out playerInd);

                TabGuildContent.UpdateOnlineStatus(false, playerInd);
            }
        }
    }
}
