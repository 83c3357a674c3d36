/*
 * Guild variant of the global chat tab. It shows either the player's guild name and icon or a
 * find-a-guild panel, picks a message prefab per guild message flag, and sends guild messages
 * stamped with a server-based time. Guild bonus messages are deduplicated by bonus type, both over
 * history in RemoveFromHistory and on demand in RemoveMessages, where removed slots become null so
 * indices stay valid. UpdateTabState builds the guild icon only while none exists, so calling
 * ClearGuildIcon first makes it rebuild; ClearTexture releases the texture loaded for the
 * out-of-guild panel.
 */
using melritec.unity.analytics;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.ui.island {
   public class GuildChatTab : GlobalChatTab {
      #region Fields
      public UIButtonClick GuildInfoButton;

      public GameObject PlayerInGuildParent;

      public GameObject PlayerOutGuildParent;
      public GameObject GuildIconParent;
      public UILabel PlayerOutGuildTitleLabel;
      public UILabel PlayerOutGuildTextLabel;
      public UILabel Name;
      public UITexture FindGuildTexture;
      private GuildIconController m_IconController;

      private const string m_OUT_GUILD_TEXTURE_RPATH = "Textures/Island/UI/invite_to_chat";
      public GuildReinforcementChatMessageItem ReinforcementMessageItem;
      public GuildPlayersChatMessageItem PlayerMessageItem;
      public GuildAskItemChatMessageItem AskItemMessageItem;
      public GuildBonusChatMessageItem GuildBonusMessageItem;
      /// <summary>
      /// Bonus types already kept by RemoveFromHistory; it persists across calls, so a type
      /// recorded earlier causes every later copy of that type to be removed.
      /// </summary>
      private List<GuildBonusesData.GuildBonusTypes> m_ReceivedMessages = new List<GuildBonusesData.GuildBonusTypes>();
      #endregion

      #region MonoBehaviour Methods
      protected override void Start() {
         base.Start();
         GuildInfoButton.AddCallback(GuildInfoButtonHandler);
      }
      #endregion

      #region MonoBehaviour Methods
      public override void Init() {
         // The friends players list is shown only when switching in from an inactive tab, not when
         // Init runs on an already active one.
         if (!TabIsActive) ChatManager.Instance.TabFriendsContent.ShowPlayersList();
         TabIsActive = true;
         for (int i = 0; i < OtherTabs.Length; i++) OtherTabs[i].TabIsActive = false;
         PlayAnimation();
         UpdateTabState();
         ClearMessageNotification();
         MessageInputLabel.text = m_LabelDefaultText;
      }

      public void UpdateTabState() {
         // No guild: hide the guild panel and show the localized find-a-guild texts and texture,
         // which is loaded from Resources each time this branch runs.
         if (GameSettings.Instance.Player.PlayerGuild == null) {
            PlayerInGuildParent.gameObject.SetActive(false);
            PlayerOutGuildTitleLabel.text = LocalizationManager.GetText("ChatPlayerOutGuildTitle");
            PlayerOutGuildTextLabel.text = LocalizationManager.GetText("ChatPlayerOutGuildText");
            PlayerOutGuildParent.gameObject.SetActive(true);
            FindGuildTexture.mainTexture = Resources.Load(m_OUT_GUILD_TEXTURE_RPATH) as Texture;
         } else {
            PlayerOutGuildParent.gameObject.SetActive(false);
            PlayerInGuildParent.gameObject.SetActive(true);
            // The icon is built only once; it stays until ClearGuildIcon nulls the controller,
            // after which the next call builds it from the current guild's icon data.
            if (m_IconController == null) {
               m_IconController = PrefabsLibrary.Instance.CreateGuildIcon(GuildIconParent, 1.5f);
               m_IconController.BuildIcon(GameSettings.Instance.Player.PlayerGuild.IconData);
            }
            Name.text = GameSettings.Instance.Player.PlayerGuild.GuildName;
         }
      }

      public void ClearGuildIcon() {
         if (m_IconController != null) {
            Destroy(m_IconController.gameObject);
            m_IconController = null;
         }
      }

      public void ClearChat() {
         foreach (ChatMessageItem item in m_Messages) {
            // Entries can be null after RemoveMessages, so only live items are destroyed before
            // the list is emptied.
            if (item != null) Destroy(item.gameObject);
         }
         m_Messages.Clear();
      }
      public void ClearTexture() {
         if (FindGuildTexture.mainTexture != null) {
            // The texture came from Resources.Load in UpdateTabState, so it is released with
            // UnloadAsset and the reference dropped.
            Resources.UnloadAsset(FindGuildTexture.mainTexture);
            FindGuildTexture.mainTexture = null;
         }
      }
      #endregion

      #region Public Methods

      public override ChatMessageItem CreateMessageItem(float messageInitPos, DeserializedChatMessage deserializedChatMessage = null) {
         if (deserializedChatMessage != null) {
            DeserializedChatMessageGuild deserializedGuildChatMessage = (DeserializedChatMessageGuild)deserializedChatMessage;
            if (deserializedGuildChatMessage != null) {
               // Flags are checked in this order and the first one set wins; a message with none
               // of them, or no message at all, gets the base chat item.
               if (deserializedGuildChatMessage.IsReinforcementMessage)
                  return CreateItem(ReinforcementMessageItem, messageInitPos);
               if (deserializedGuildChatMessage.IsServiceMessage)
                  return CreateItem(PlayerMessageItem, messageInitPos);
               if (deserializedGuildChatMessage.IsAskItemMessage)
                  return CreateItem(AskItemMessageItem, messageInitPos);
               if (deserializedGuildChatMessage.IsGuildBonusMessage)
                  return CreateItem(GuildBonusMessageItem, messageInitPos);
            }
         }

         return base.CreateMessageItem(messageInitPos);
      }

      public override void OnSubmitMessage() {
         // Empty input, or sending disabled in ChatManager, makes the submit do nothing.
         if (MessageInput.value.Length > 0 && ChatManager.Instance.SendMessageEnabled) {
            System.DateTime date = System.DateTime.Now;
            // Timestamp is ServerTime divided by 1000 plus the seconds passed since LocalTime,
            // truncated to long; e.g. ServerTime 1,700,000 with 12.8 s elapsed gives 1712.
            double ellapsedSeconds = (date - ChatManager.Instance.LocalTime).TotalSeconds;
            long delta = (long)(ChatManager.Instance.ServerTime / 1000L + ellapsedSeconds);
            ChatManager.Instance.SendGuildChatMessage(MessageInput.value, delta);
            MessageInputLabel.text = m_LabelDefaultText;
            MessageInputLabel.color = new Color(MessageInputLabel.color.r, MessageInputLabel.color.g, MessageInputLabel.color.b, 1);
            MessageInput.value = string.Empty;
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.SendMessageChat), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.OpenChatGuild));
         }
      }

      public override void PublicMessageReceived(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, bool receivedFromHistory) {
         // Each received message is placed starting from position zero before the base class
         // handles it.
         m_MessageInitPos = 0f;
         base.PublicMessageReceived(deserializedChatMessage, date, isRead, receivedFromHistory);
      }

      public override bool RemoveFromHistory() {
         bool isRemoveMessages = false;
         // Walks backwards so RemoveAt does not shift entries still to be visited; the first bonus
         // message met of each type (highest index) stays and lower-index duplicates are
         // destroyed. E.g. bonus types [A, B, A] keep indices 2 and 1 and remove index 0.
         for (int i = m_Messages.Count - 1; i >= 0; i--) {
            DeserializedChatMessageGuild deserializedGuildChatMessage = m_Messages[i].MessageData as DeserializedChatMessageGuild;
            if (deserializedGuildChatMessage != null && deserializedGuildChatMessage.IsGuildBonusMessage) {
               if (!m_ReceivedMessages.Contains(deserializedGuildChatMessage.GuildBonusType)) {
                  m_ReceivedMessages.Add(deserializedGuildChatMessage.GuildBonusType);
               } else {
                  Destroy(m_Messages[i].gameObject);
                  m_Messages.RemoveAt(i);
               }
            }
         }
         AlignNulMessages();
         return isRemoveMessages;
      }

      public override bool RemoveMessages(DeserializedChatMessage deserializedChatMessage) {
         bool isRemoveMessages = false;
         DeserializedChatMessageGuild deserializedGuildChatMessage = deserializedChatMessage as DeserializedChatMessageGuild;
         // Only guild bonus messages trigger removal, and every message of that same bonus type is
         // removed, not just the first.
         if (deserializedGuildChatMessage.IsGuildBonusMessage) {
            for (int i = 0; i < m_Messages.Count; i++) {
               DeserializedChatMessageGuild deserializedMessage = m_Messages[i].MessageData as DeserializedChatMessageGuild;
               if (deserializedMessage != null && deserializedMessage.IsGuildBonusMessage && deserializedMessage.GuildBonusType == deserializedGuildChatMessage.GuildBonusType && m_Messages[i] != null) {
                  // Every item before the removed one has its y raised by the message offset plus
                  // the removed item's height; e.g. offset 10 and SizeY 80 move them up by 90.
                  for (int k = i - 1; k >= 0; k--) {
                     if (m_Messages[k] != null)
                        m_Messages[k].transform.localPosition = new Vector3(m_Messages[k].transform.localPosition.x, m_Messages[k].transform.localPosition.y + m_MessageOffset + m_Messages[i].SizeY, m_Messages[k].transform.localPosition.z);
                  }
                  Destroy(m_Messages[i].gameObject);
                  // The slot is nulled rather than removed, so the loop index and the list length
                  // stay consistent while iterating.
                  m_Messages[i] = null;
                  isRemoveMessages = true;
               }
            }
         }
         return isRemoveMessages;
      }
      #endregion

      #region Private methods
      private void GuildInfoButtonHandler(object sender) {
         // In a guild, guild info opens; otherwise joining needs an available Tavern, and without
         // one a message says the structure must be built first.
         if (GameSettings.Instance.Player.IsInGuild)
            IslandUIManager.Instance.ShowGuildInfo();
         else if (Tavern.Instance == null || !Tavern.Instance.IsAvailable()) {
            IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildStructureShouldBuild);
         } else {
            ChatManager.Instance.HideWhenShowDropDownWindow();
            Tavern.Instance.ShowEnterGuildWindow();
         }
      }
      protected override void RepositionOldMessages(ChatMessageItem messageItem, bool fromHisory) {
         // Messages loaded from history skip the base repositioning of older messages.
         if (!fromHisory)
            base.RepositionOldMessages(messageItem, fromHisory);
      }

      #endregion
   }
}
