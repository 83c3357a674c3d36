/*
 * Adds an auto-control toggle button to the battle interface it inherits. Awake wires the button's
 * click to a handler. StartBattle hides the button and BeginBattle shows it, so it appears only
 * once the battle begins. Each click switches a private flag through EnableAutoControl or
 * DisableAutoControl, which also set the particle effect, the background colour and an on-screen
 * state message. PlayerAutoControl exposes that flag.
 */
using UnityEngine;


using melritec.unity.analytics;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.windows;
using static melritec.unity.pirates.windows.StringShow;

namespace melritec.unity.pirates.Battle.UI
{
	public class MainUIAutocontrol : MainUIToIsland
	{
		public UIButtonClick	ButtonAutoControl;
		public UISprite			ButtonAutoControlIcon;
		public UISprite			ButtonAutoControlBGIcon;

		public GameObject ButtonAutoControlParticle;

		/// <summary>
		/// Changed only by EnableAutoControl and DisableAutoControl.
		/// </summary>
		private bool			m_AutoControlState = false;

		public MainUIAutocontrol()
		{
		}

		public bool ShowAutoControlButton
		{
			get
			{
				return ButtonAutoControl.gameObject.activeSelf;
			}
			set
			{
				ButtonAutoControl.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// Switches the button's Collider rather than its GameObject, so a disabled button stays
		/// visible but takes no clicks.
		/// </summary>
		public bool EnableAutoControlButton
		{
			get
			{
				return ButtonAutoControl.GetComponent<Collider>().enabled;
			}
			set
			{
				ButtonAutoControl.GetComponent<Collider>().enabled = value;
			}
		}

		public bool PlayerAutoControl
		{
			get
			{
				return m_AutoControlState;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			ButtonAutoControl.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(ButtonAutoBattle_OnMouseUpClick);
		}

		public override void StartBattle(BattlePlayer player)
		{
			base.StartBattle(player);

			// Runs after the base setup, so the button stays hidden until BeginBattle.
			ShowAutoControlButton = false;
		}

        public override void BeginBattle()
        {
            ShowAutoControlButton = true;
        }

		public void EnableAutoControl()
		{
			m_AutoControlState = true;
			ButtonAutoControlParticle.gameObject.SetActive(true);
			ButtonAutoControlBGIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.AutoBattleEnabled);

			BattleWindowsManager.Instance.ShowMessageString(StringsType.AutoBattleState, LocalizationManager.GetText("StateEnable"));

            // EventCalled and OneTimeEventCall together keep AutoBattleOn tracked as a one-time
            // event, not on every enable.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.AutoBattleOn))
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.AutoBattleOn));
                AnalyticsEvents.OneTimeEventCall(AnalyticsEvents.AnalyticsEventTypes.AutoBattleOn);
            }
		}

		public void DisableAutoControl()
		{
			m_AutoControlState = false;
			ButtonAutoControlParticle.gameObject.SetActive(false);
			ButtonAutoControlBGIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);

			BattleWindowsManager.Instance.ShowMessageString(StringsType.AutoBattleState, LocalizationManager.GetText("StateDisable"));
		}

		private void ButtonAutoBattle_OnMouseUpClick(object sender)
		{
			// Turning on needs moving input to be enabled, while turning off is always allowed. If
			// input is disabled, a click while off does nothing.
			if (!m_AutoControlState)
			{
				if (InputManager.Instance.EnableMovingInput)
				{
					EnableAutoControl();
				}
			}
			else
			{
				DisableAutoControl();
			}
		}
	}
}
