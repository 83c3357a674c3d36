/*
 * HUD variant that adds a return-to-island button whose visibility follows ShowUI. Clicking the
 * button opens the island window, and subclasses can replace that handler.
 */
using UnityEngine;

using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.UI;

namespace melritec.unity.pirates.Battle.UI
{
	public class MainUIToIsland : MainUI
	{
        public UIButtonClick ButtonToIsland;

        public GameObject ButtonToIslandParent;
        public UILabel ButtonToIslandTitle;

		public MainUIToIsland()
		{
		}

		public override bool ShowUI
		{
			get
			{
				return base.ShowUI;
			}

			set
			{
				base.ShowUI = value;
				// Since base Awake sets ShowUI to false through this override, the button starts
				// hidden.
				ShowButtonToIsland = value;
			}
		}

		public bool ShowButtonToIsland
		{
			get
			{
				// Reflects only the button's own active flag, not its parent's.
				return ButtonToIsland.gameObject.activeSelf;
			}
			set
			{
				ButtonToIsland.gameObject.SetActive(value);
                ButtonToIslandParent.gameObject.SetActive(value);
			}
		}

		protected override void Awake()
		{
			base.Awake();

            ButtonToIslandTitle.text = LocalizationManager.GetText("GoHomeBattleButtonTitle");

			ButtonToIsland.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(ButtonToIsland_OnMouseUpClick);
		}

		protected virtual void ButtonToIsland_OnMouseUpClick(object sender)
		{
			windows.BattleWindowsManager.Instance.ShowToIslandWindow();
		}
	}
}
