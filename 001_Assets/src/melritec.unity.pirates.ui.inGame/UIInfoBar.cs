/*
 * Builds and drives the in-battle top bar: player and enemy hero panels, trophy and crystal
 * counts, the return-to-island button and one mission info panel chosen by game type. Start
 * creates the player panel, fills the enemy panel, instantiates the info prefab for
 * Mission.GameType and keeps its BaseUIInfo, which the mission-info members then act on. The
 * return button opens a confirmation whose OK handler either ends the mission or closes the info
 * panel and records an escape. ShowUI, EnableButtonToIsland and ShowButtonToIsland share state,
 * and the enable flag decides whether the button may change.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.inGame.uiInfo;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.island;
using melritec.unity.analytics;


namespace melritec.unity.pirates.ui.inGame
{
    public class UIInfoBar : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake so other screens can reach the bar.
        /// </summary>
        public static UIInfoBar Instance = null;
        public Camera GUICamera;
		public GameObject MainUIRoot;
		
		public UIButtonClick ButtonToIsland;
        public UIButtonClick ButtonNextEnemy;
        public UIButtonClick DisableUIButton;

        public IslandUICharacterManager EnemyHeroManager;
        
        //Info prefabs
        public GameObject ConfirmScreenPrefab;
        public GameObject MultiplayerInfoPrefab;
        public GameObject BossInfoPrefab;
        public GameObject SingleplayerInfoPrefab;
        public GameObject BonusInfoPrefab;
        public GameObject TutorialInfoPrefab;
        public GameObject CharacherInfoPrefab;
        public GameObject CharacterInfoRoot;
        public GameObject RightTopAnchor;


        public GameObject CloseTitleParent;

        //title labels
        public UILabel TrophyCount;
        public UILabel CrystalsCount;
        public UILabel ButtonNextEnemyLabelTitle;
        public UILabel ButtonNextEnemyLabelCost;
        public UILabel CloseButtonTitle;

        private IslandUICharacterManager m_PlayerHeroManager;
        
		/// <summary>
		/// Remembers the value last given to ShowUI. It starts true.
		/// </summary>
		private bool m_ShowUI = true;

		/// <summary>
		/// While false, ShowButtonToIsland's setter ignores every change.
		/// </summary>
		private bool m_EnableButtonToIsland = true;

        private BaseUIInfo m_InfoInstance;
        [HideInInspector]
        public GameObject AttackUnitSelection; 

#region public properties
        
        public bool ShowUI
        {
            get
            {
                return m_ShowUI;
            }
            set
            {               
                m_ShowUI = value;
                MainUIRoot.SetActive(value);
                // This only takes effect when the button is enabled, so hiding the UI can leave a
                // disabled button showing.
                ShowButtonToIsland = value;
            }
        }
		
		public bool EnableButtonToIsland
		{
			get
			{
				return m_EnableButtonToIsland;
			}
			set
			{
				// The button is hidden before the flag is cleared, because ShowButtonToIsland does
				// nothing once the flag is false.
				if(!value)
				{
					ShowButtonToIsland = false;
				}
				m_EnableButtonToIsland = value;
			}
		}

        public bool ShowMissionInfo
        {
            get
            {
				// Reports false when no info panel was created.
				return (m_InfoInstance != null) && m_InfoInstance.gameObject.activeSelf;
            }
            set
            {
                // Setting this without an info panel does nothing.
                if (m_InfoInstance != null)
                {
                    m_InfoInstance.gameObject.SetActive(value);
                }
            }
        }

        public bool ShowButtonToIsland
        {
            get
            {
                // Reads the button's actual active state, not the enable flag.
                return ButtonToIsland.gameObject.activeSelf;
            }

            set
            {
				// When disabled, the button and its title keep whatever state they already have.
				if(m_EnableButtonToIsland)
				{
                	ButtonToIsland.gameObject.SetActive(value);
                	CloseTitleParent.gameObject.SetActive(value);
				}
            }
        }

        public bool EnableButtonNextEnemy
        {
            get
            {
                return ButtonNextEnemy.gameObject.activeSelf;
            }
            set
            {
                ButtonNextEnemy.gameObject.SetActive(value);
            }
        }

        public IslandUICharacterManager PlayerHeroManager
        {
            get
            {
                return m_PlayerHeroManager;
            }
        }
#endregion

#region Mono
        void Awake()
        {
            Instance = this;            
        }

        void Start()
        {
            // The unit selection is switched on for every mode except single player; in single
            // player it is left as it is.
            if (Mission.GameType != GameTypes.SinglePlayer)
            {
                AttackUnitSelection.SetActive(true);
            }
              
            // The player panel is created at runtime under CharacterInfoRoot, while the enemy
            // panel is assigned in the inspector.
            GameObject loPlayerInfo = NGUITools.AddChild(CharacterInfoRoot, CharacherInfoPrefab);
            m_PlayerHeroManager = loPlayerInfo.GetComponent<IslandUICharacterManager>();
            m_PlayerHeroManager.SetCharacterData(GameSettings.Instance.Player);
            m_PlayerHeroManager.UpdateHeroInfo();
            m_PlayerHeroManager.SetHeroIcon();
            // The Facebook icon is loaded only for logged-in users; otherwise the icon from
            // SetHeroIcon stays.
            if (FacebookUtils.IsLoggedIn())
            {
                m_PlayerHeroManager.LoadFacebookIcon();
            }

            CloseButtonTitle.text = LocalizationManager.GetText("GoHomeBattleButtonTitle");
            EnemyHeroManager.SetEnemyHeroIcon(Mission.EnemyPlayer.PlayerCharacter.avatarID);
            EnemyHeroManager.SetCharacterData(Mission.EnemyPlayer);
            EnemyHeroManager.UpdateHeroInfo();

            GameObject loMissionInfo = null;

            switch (Mission.GameType)
            {
                case GameTypes.MultiPlayer:
                    {
                        ButtonNextEnemy.OnMouseUpClick += EnemyIslandManager.Instance.GetNextEnemy;
                        ButtonNextEnemyLabelTitle.text = LocalizationManager.GetText("NextEnemy");
                        ButtonNextEnemyLabelCost.text = Mission.RumRequiredForSearch.ToString();
                        loMissionInfo = NGUITools.AddChild(gameObject, MultiplayerInfoPrefab);
                        // The next-enemy button is hidden in revenge battles.
                        EnableButtonNextEnemy = !Mission.IsRevange;
                        break;
                    }
                case GameTypes.BossMission:
                    {
                        loMissionInfo = NGUITools.AddChild(gameObject, BossInfoPrefab);
                        break;
                    }
                case GameTypes.SinglePlayer:
                    {
                        loMissionInfo = NGUITools.AddChild(gameObject, SingleplayerInfoPrefab);                       
                        break;
                    }
                case GameTypes.BonusMission:
                    {
                        loMissionInfo = NGUITools.AddChild(gameObject, BonusInfoPrefab);
                        break;
                    }
                case GameTypes.Tutorial:
                    {
                        // Level displays on both hero panels are hidden during the tutorial.
                        m_PlayerHeroManager.SetLevelEnableState(false);
                        EnemyHeroManager.SetLevelEnableState(false);
                        loMissionInfo = NGUITools.AddChild(gameObject, TutorialInfoPrefab);
                        break;
                    }
                default:
                    break;
            }

            // The panel stored here is the target of ShowMissionInfo, HideMissionInfo and
            // CloseMissionInfo.
            m_InfoInstance = loMissionInfo.GetComponent<BaseUIInfo>();           
            ButtonToIsland.OnMouseUpClick += ButtonToIsland_OnMouseUpClick;
            UpdateResources();
            DisableUIButton.gameObject.SetActive(false);
        }

        private void ButtonCloseConfirm_OnMouseUpClick(object sender)
        {
            // Cancel only closes the topmost window.
            InGameWindowsManager.Instance.HideWindowOnTop();
        }

        private void ButtonOkConfirm_OnMouseUpClick(object sender)
        {            
            // All windows close before the branch, so neither path leaves the confirmation open.
            InGameWindowsManager.Instance.DisableAllWindows();
		
			// Once the battle has been entered, leaving ends the mission. Otherwise the info panel
			// is closed and an escape event is tracked.
			if(Mission.EnterToBattle)
			{
               Mission.Instance.MissionEnd();				
			}
			else
			{
                CloseMissionInfo();
				Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleEscaped));
			}
        }

        void CancelBattleHandler(SFSObject data)
        {
			// Only the presence of the "success" key is checked, not its value.
			if (data.ContainsKey("success"))
			{
				Application.LoadLevel("Player_island");
			}
        }
#endregion

        private void ButtonToIsland_OnMouseUpClick(object aoSender)
        {
            ShowToIslandScreen();
        }

        public void ShowToIslandScreen()
        {
            // The arguments are the title, the text, the OK button text, the OK handler and the
            // close handler.
            InGameWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("ToIslandConfirmTitle"), LocalizationManager.GetText("ToIslandConfirmText"), LocalizationManager.GetText("ConfirmButtonText"), ButtonOkConfirm_OnMouseUpClick, ButtonCloseConfirm_OnMouseUpClick);
        }

        public void HideMissionInfo()
        {
            // Hiding uses the panel's own HideUIInfo, which for the tutorial panel is a slide-out,
            // whereas CloseMissionInfo calls Close.
            m_InfoInstance.HideUIInfo();
        }

        public void CloseMissionInfo()
        {
            m_InfoInstance.Close();
        }

        /// <summary>
        /// Copies the current player totals into the labels; it must be called again after they
        /// change.
        /// </summary>
        public void UpdateResources()
        {
            TrophyCount.text = GameSettings.Instance.Player.PlayerResources.Trophy.ToString();
            CrystalsCount.text = GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString();
        }

        void DisableUIButtonHandler(object sender)
        {
            // Turns off the whole GUI camera, not just this bar.
            GUICamera.gameObject.SetActive(false);
        }
        
    }
}
