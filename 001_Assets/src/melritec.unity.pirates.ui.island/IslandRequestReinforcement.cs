/*
 * Drop-down window where the player writes a reinforcement request and posts it to chat. Awake
 * publishes the component as the static Instance. Start fills in the localized texts and hooks up
 * the send and close buttons. Sending stores the current local time in PlayerPrefs, passes the
 * label's text to ChatManager, hides the window and tracks an analytics event.
 */
using UnityEngine;
using melritec.unity.analytics;

namespace melritec.unity.pirates.ui.island
{
    public class IslandRequestReinforcement : melritec.unity.pirates.windows.DropDownWindow
    {
        /// <summary>
        /// Holds the most recently awoken window; each Awake overwrites it.
        /// </summary>
        public static IslandRequestReinforcement Instance;

        public UIButtonClick SendButton;
        public UIButtonClick CloseButton;
        
        public UIInput Input;
        
        public TMPro.TextMeshPro
        TitleLabel;
        public UILabel        DescriptionLabel;
        public UILabel        InputLabel;
        public UILabel        SendLabel;

        /// <summary>
        /// PlayerPrefs key under which the last send time is kept as a string.
        /// </summary>
        public const string LAST_REQUEST_TIME = "guild_request_time";

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            TitleLabel.text = LocalizationManager.GetText("DonateRequestTitle");
            DescriptionLabel.text = LocalizationManager.GetText("GuildDonateUnitPlayerTitle");
            SendLabel.text = LocalizationManager.GetText("DonateUnitSendButton");

            SendButton.AddCallback(SendButtonHandler);
            CloseButton.AddCallback(CloseButtonHandler);

            InputLabel.text = LocalizationManager.GetText("DonateRequestDefaultText");
        }

        public void SelectFindGuildInputHandler()
        {
            // Keeps the label's RGB and makes it fully opaque when the field is selected.
            InputLabel.color = new Color(InputLabel.color.r, InputLabel.color.g, InputLabel.color.b, 1.0f);
        }

        public void UnselectFindGuildInputHandler()
        {
            // Only an empty label is reset: it becomes half transparent and shows the default
            // prompt again. Typed text is left as entered.
            if (InputLabel.text.Equals(string.Empty))
            {
                InputLabel.color = new Color(InputLabel.color.r, InputLabel.color.g, InputLabel.color.b, 0.5f);
                InputLabel.text = LocalizationManager.GetText("DonateRequestDefaultText");
            }
        }

        private void SendButtonHandler(object sender)
        {
            var time = System.DateTime.Now;
            // Stored with DateTime.ToString, so the format follows the current culture.
            PlayerPrefs.SetString(LAST_REQUEST_TIME, time.ToString());
            // Sends whatever the label shows, which is the localized default prompt if nothing was
            // typed.
            ChatManager.Instance.SendReinforcementMessage(InputLabel.text);
            Hide();
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.GuildRequestShip));
        }

        private void CloseButtonHandler(object sender)
        {
            Hide();
        }
    }
}
