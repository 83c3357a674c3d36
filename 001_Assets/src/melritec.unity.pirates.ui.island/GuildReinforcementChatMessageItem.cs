/*
 * A guild chat entry for a reinforcement request. Display fills in the base message, sets the
 * localized title and button text, and shows progress as 0/1. It also copies the shipyard level
 * and per-unit maximum levels from the guild message. Pressing send opens the send-unit window,
 * initialised with the requester's ID and those levels. UpdateMessageState marks the request
 * fulfilled: it hides the button, grows the item, shows 1/1 progress and asks the guild tab to
 * re-lay out its messages. The player's own request hides the send button as soon as it is
 * displayed.
 */
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui.island {
   public class GuildReinforcementChatMessageItem : GuildChatMessageItem {
      #region Fields
      public UIButtonClick SendButton;
      public UILabel SendButtonLabel;
      public UILabel SendTitleLabel;
      public UILabel ProgressLabel;
      public UISprite ProgressFG;
      public UISprite ProgressBG;
      /// <summary>
      /// Stays 1 until Display copies the value from the message.
      /// </summary>
      private int m_ShipyardLevel = 1;
      private int[] m_UnitMaxLevels;
      /// <summary>
      /// Guards ReinforcementSend, so the item grows and relayout happens only once however often
      /// UpdateMessageState is called.
      /// </summary>
      private bool m_ReinforcementSent = false;
      #endregion

      #region Public Methods
      public override void Display(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, bool playerIsMuted, bool receivedFromHistory) {
         base.Display(deserializedChatMessage, date, isRead, playerIsMuted, receivedFromHistory);
         SendTitleLabel.text = LocalizationManager.GetText("GuildDonatedShipTitle");
         SendButtonLabel.text = LocalizationManager.GetText("DonateUnitSendButton");
         ProgressLabel.text = "0/1";
         SendButton.AddCallback(SendReinforcementHandler);
         ProgressFG.gameObject.SetActive(false);
         // The cast throws InvalidCastException if the message is not a
         // DeserializedChatMessageGuild, so this item must only receive guild messages.
         DeserializedChatMessageGuild deserializedGuildChatMessage = (DeserializedChatMessageGuild)deserializedChatMessage;
         m_ShipyardLevel = deserializedGuildChatMessage.ShipyardLevel;
         m_UnitMaxLevels = deserializedGuildChatMessage.UnitMaxLevels;
         RecalculateScaleSendButton();
      }

      #endregion

      #region Protected methods
      virtual protected void RecalculateScaleSendButton() {
         // A request sent by the local player shows no send button, and the item is enlarged by
         // 210 instead.
         if (m_playerID == GameSettings.Instance.Player.PlayerCharacter.ID) {
            ResetSendButtonPosition(true);
            Calculate(0, -100, 120);
            m_Size += 210;
         }
      }

      virtual protected void SendReinforcementHandler(object sender) {
         IslandSendUnitManager islandSendUnitManager = IslandWindowsManager.Instance.ShowSendUnitWindow() as IslandSendUnitManager;
         islandSendUnitManager.Init(m_playerID, m_ShipyardLevel, m_UnitMaxLevels);
      }
      #endregion
      protected override void RecalculateColliderSizeAndPosition() {
         // Only reinforcement, ask-item and guild bonus messages get the extra height; any other
         // guild message keeps the base size.
         if(m_DeserializedGuildChatMessage.IsReinforcementMessage || m_DeserializedGuildChatMessage.IsAskItemMessage || m_DeserializedGuildChatMessage.IsGuildBonusMessage) {
            Calculate(0, -150, 250);
            m_Size += 260;
         }
      }

      public override void UpdateMessageState() {
         ReinforcementSend();
      }

      private void ReinforcementSend() {
         if (m_ReinforcementSent)
            return;
         m_ReinforcementSent = true;
         ResetSendButtonPosition();
         Calculate(0, -100, 120);
         m_Size += 200;
         ProgressFG.gameObject.SetActive(true);
         ProgressLabel.text = "1/1";
         // Called last, so the guild tab repositions the messages using the already enlarged
         // m_Size.
         ChatManager.Instance.TabGuildContent.UpdateMessagePositions(this);
      }

      /// <summary>
      /// Detaches the sprite from its anchors, re-anchors the button to the title label and hides
      /// the button. Both callers rely on it ending with the button hidden.
      /// </summary>
      protected void ResetSendButtonPosition(bool state = false) {
         UIWidget Widget = SendButton.GetComponent<UISprite>() as UIWidget;
         Widget.bottomAnchor.target = null;
         Widget.topAnchor.target = null;
         Widget.rightAnchor.target = null;
         Widget.bottomAnchor.target = null;
         SendButton.GetComponent<UIWidget>().SetAnchor(SendTitleLabel.transform);
         SendButton.gameObject.SetActive(false);
      }

      public override string Key() {
         return "r";
      }
   }
}
