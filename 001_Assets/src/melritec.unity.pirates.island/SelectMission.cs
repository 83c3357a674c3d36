/*
 * Runs the mission selection window on the island: it shows one region's scrolling mission map at
 * a time, fills the info panel for the mission the player picks, and asks the server to start a
 * single, bonus or boss battle. Start measures the first region's map to get scroll limits and a
 * slide step, then Init wires the buttons and opens the last played or the current region through
 * SelectRegion. Region changes either slide two maps over half a second in Update (ChangeRegion)
 * or go through the scroll map's slide calls from the arrow buttons, and both paths end in
 * RegionMoveComplete. A battle response either stores enemy or battle data and loads a battle
 * scene, or opens a window offering to buy the missing rum with crystals. The scene load waits in
 * Update until the asynchronous unloading of unused assets reports done.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.analytics;
using Analytics = melritec.unity.analytics.Analytics;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.map;
using melritec.unity.pirates.playerData;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.island
{
    public class SelectMission : BaseWindow
    {
		/// <summary>
		/// Set in Awake to the last instance awakened; other code reaches the window through it,
		/// and DisableInputForTutorial uses it to re-enable Play.
		/// </summary>
		public static SelectMission Instance;

        #region Editor
        public GameObject Parent;
        public UIButtonClick Play;
        public UIButtonClick Close;
        public UIButtonClick SelectBonusMissionButton;
        public UIButtonClick SelectSingleMissionButton;
        public UIButtonClick NextRegionButton; // HOTFIX FOR GLACIER REGION
        public UIButtonClick PrevRegionButton; // HOTFIX FOR GLACIER REGION
        /// <summary>
        /// Anchors re-pointed to the island UI camera in Awake; SetSingleMissionPosition and
        /// SetBonusMissionPosition reparent buttons under entries 6 and 7, so the list needs at
        /// least eight anchors.
        /// </summary>
        public List<UIAnchor> BorderList = new List<UIAnchor>();
        public GameObject PlayTitleParent;
        public GameObject ItemsParent;
        public UISprite TutorialObj;
        public UISprite ItemPrefab;
        public SelectMissionInfo MissionInfo;
        public UILabel TitleLabel;
        public UILabel ProgressLabel;
        public UILabel CloseLabelTitle;
        public UILabel NextLabelTitle;
        public GameObject Selection;
        public GameObject RumRequestPrefab;
        public GameObject BackgroundObject;

        /// <summary>
        /// Indexed by the integer value of RegionTypes throughout (Regions[(int)m_CurRegion]), so
        /// element i must hold the region whose enum value is i, and the array must cover every
        /// region the player can reach.
        /// </summary>
        public SelectMissionRegion[] Regions;
        #endregion
        #region Private
        /// <summary>
        /// Region currently shown; also used as a multiplier when turning a mission index inside a
        /// region into a global data index.
        /// </summary>
        private RegionTypes m_CurRegion = RegionTypes.Tropics;
        private SelectMissionType m_PrevSelectedMission;
        private SelectedMission m_selectedMission;
        private BaseMissionItem m_SelectedMissionItem;
        private MissionTypes m_selectedMissionType;
        private UIScreenTools m_screenTools;
        /// <summary>
        /// Default scroll limits; Start replaces both with values measured from the first region's
        /// map before Init runs.
        /// </summary>
        private float m_MapStartPosition = 825f;
        private float m_MapEndPosition = -1600;

        /// <summary>
        /// One unit inside the map limits, set in Start as start minus 1 and end plus 1.
        /// </summary>
        private float m_ClampMapStartPosition = 825f;
        private float m_ClampMapEndPosition = -1600f;
        /// <summary>
        /// Crystal price from the last response without enough rum; the buy handlers compare it
        /// with the player's crystal balance.
        /// </summary>
        private int m_CrystallRumCost;
        private bool m_IsInit = false;
        /// <summary>
        /// Rum the selected mission needs, taken from the port upgrade data; the buy window shows
        /// m_rumReq minus current rum as the shortfall.
        /// </summary>
        private int m_rumReq = 0;
        private int m_StepToOpenBossMissions;
        private MissionObjectiveTypes[] m_objectiveSingleMission;
        private MissionObjectiveTypes[] m_objectiveBonusMission;
        private bool m_Click = false;
        /// <summary>
        /// True only while NextRegionButtonHandler is inside the forward slide call;
        /// SelectBossMission then reads boss data from the next region.
        /// </summary>
        private bool isMoving = false;
		/// <summary>
		/// Set by ChangeRegion and cleared by Update once the slide time has run out.
		/// </summary>
		private bool m_IsChangingRegion = false;
		/// <summary>
		/// Length of the two-map slide in seconds.
		/// </summary>
		private float m_ChangingRegionTotalime = 0.5f;
		private Vector3 m_CurRegionStartPosition = Vector3.zero;
		private Vector3 m_CurRegionDestPosition = Vector3.zero;
		private Vector3 m_NextRegionStartPosition = Vector3.zero;
		private Vector3 m_NextRegionDestPosition = Vector3.zero;
		/// <summary>
		/// Distance one arrow press slides a map; computed in Start from the measured map limits.
		/// </summary>
		private float m_RegionStep;
		private float m_ChangingRegionCurTime;
		/// <summary>
		/// The map sliding out and the map sliding in while m_IsChangingRegion is true.
		/// </summary>
		private ScrollMap m_RegionToHide;
		private ScrollMap m_RegionToShow;
		/// <summary>
		/// Operation started by LoadScene; Update polls it and loads m_SceneName when it is done.
		/// </summary>
		private AsyncOperation m_UnloadAssetsAsyncOperation;
		private bool m_UnloadingAssets = false;
		private Camera m_MainCamera;
		/// <summary>
		/// Glow switcher on the Selection object; the Select*Mission methods switch it to 0 for
		/// single, 1 for boss and 2 for bonus.
		/// </summary>
		private SwitchGameObject MissionGlow;
        private string m_SceneName = String.Empty;
        /// <summary>
        /// PlayerPrefs key holding the region of the last bonus battle started; Init reads it, the
        /// single and boss responses delete it.
        /// </summary>
        private const string m_LAST_PLAYED_REGION = "last_played_region";
        #endregion
        #region Properties
        /// <summary>
        /// Mission item currently chosen; PlayHandler and the battle responses read its
        /// MissionIndex, so it must be set before Play is pressed.
        /// </summary>
        public BaseMissionItem SelectedMissionItem
        {
            get
            {
                return m_SelectedMissionItem;
            }
            set
            {
                m_SelectedMissionItem = value;
            }
        }

        /// <summary>
        /// Holds the measured left scroll position of a region map after Start; until then it
        /// returns the field default.
        /// </summary>
        public float MapStartPosition 
        {
            get
            {
                return m_MapStartPosition;
            }
        }

        public float MapEndPosition 
        {
            get
            {
                return m_MapEndPosition;
            }
        }

        /// <summary>
        /// Limits just inside the map bounds; they hold the field defaults until Start runs.
        /// </summary>
        public float ClampMapStartPosition
        {
            get
            {
                return m_ClampMapStartPosition;
            }
        }

        public float ClampMapEndPosition
        {
            get
            {
                return m_ClampMapEndPosition;
            }
        }

        /// <summary>
        /// Becomes true at the end of Init, after buttons are wired and a region is selected.
        /// </summary>
        public bool IsInit
        {
            get
            {
                return m_IsInit;
            }
        }
        #endregion
        #region Public


		/// <summary>
		/// Publishes the singleton and moves each border anchor to the island UI camera with z
		/// flattened to 0; IslandUIManager.Instance must already exist here or this throws.
		/// </summary>
		private void Awake()
		{
			Instance = this;
            #region Borders fix
            foreach (var border in BorderList)
            {
                border.uiCamera = IslandUIManager.Instance.cam;
                border.transform.localPosition = new Vector3(border.transform.localPosition.x, border.transform.localPosition.y, 0);
            }
            #endregion
			// The Selection object must carry a SwitchGameObject, or MissionGlow stays null and
			// every Select*Mission call fails at the glow switch.
			MissionGlow = Selection.GetComponent<SwitchGameObject>();
		}

		/// <summary>
		/// Hides the island view behind the window, measures the map and then runs Init, so Init
		/// sees the real scroll limits.
		/// </summary>
		private void Start()
		{
			// The main camera and the island ocean are turned off while the window is open; Hide
			// turns both back on.
			m_MainCamera = Camera.main;
			m_MainCamera.enabled = false;
			BackgroundObject.SetActive(false);
			IslandUIManager.Instance.EnableResourcesUI = true;
			IslandManager.Instance.IslandOcean.gameObject.SetActive(false);

			// Pushes the crystal panel to z -3300 so it draws over the window; CloseWindowHandler
			// puts it back at z 0.
			IslandUIManager.Instance.Crystal.transform.parent.transform.localPosition = 
				new Vector3(IslandUIManager.Instance.Crystal.transform.parent.transform.localPosition.x, 
				            IslandUIManager.Instance.Crystal.transform.parent.transform.localPosition.y, -3300);
			// The map width is measured on Regions[0] only, so every region map is taken to have
			// the same size and scale.
			m_MapStartPosition = Regions [0].ScrollMapManager.transform.localPosition.x;
			// End equals start minus the scaled map width minus twice the start. Example: start
			// 825, width 2000, scale 1 gives 825 - 2000 - 1650 = -2825.
			m_MapEndPosition = m_MapStartPosition - Regions [0].ScrollMapManager.MapWidget.localSize.x * Regions [0].ScrollMapManager.MapWidget.transform.localScale.x - 2 * m_MapStartPosition;

			// With the example above the clamp limits become 824 and -2824.
			m_ClampMapStartPosition = m_MapStartPosition - 1;
			m_ClampMapEndPosition = m_MapEndPosition + 1;
			// With the example limits, |-2825 + 825 + 15| = 1985 units per arrow press.
			m_RegionStep = Mathf.Abs(MapEndPosition + MapStartPosition + 15);

            // Init runs after the limits above because SelectRegion places the shown map at
            // MapStartPosition.
            Init();
        }


		/// <summary>
		/// Drives the two-map slide set up by ChangeRegion, and starts the pending scene load once
		/// asset unloading finishes.
		/// </summary>
		private void Update()
		{
			if (m_IsChangingRegion)
			{
				// Progress is elapsed over total time; Vector3.Lerp clamps it at 1, so the last
				// frame, which overshoots 0.5 s, still lands exactly on the destinations.
				m_ChangingRegionCurTime += Time.deltaTime;

				m_RegionToHide.transform.localPosition = Vector3.Lerp (m_CurRegionStartPosition, m_CurRegionDestPosition, m_ChangingRegionCurTime / m_ChangingRegionTotalime);
				m_RegionToShow.transform.localPosition = Vector3.Lerp (m_NextRegionStartPosition, m_NextRegionDestPosition, m_ChangingRegionCurTime / m_ChangingRegionTotalime);

				// The strict comparison means the frame that first crosses the total time finishes
				// the slide, restoring both backgrounds and re-enabling the maps' event handling
				// before the labels and arrows refresh.
				if (m_ChangingRegionCurTime > m_ChangingRegionTotalime)
				{
					m_IsChangingRegion = false;
					BackgroundObject.SetActive (false);
					m_RegionToHide.BG.gameObject.SetActive (true);
					m_RegionToShow.BG.gameObject.SetActive (true);
					m_RegionToHide.HandleEvents ();
					m_RegionToShow.HandleEvents ();	
					RegionMoveComplete ();
				}
			}

            #region Hotfix for region unloading
            // The scene loads only after UnloadUnusedAssets reports done; because this check lives
            // in Update, the component must stay active until then.
            if (m_UnloadingAssets && m_UnloadAssetsAsyncOperation.isDone)
            {
                m_UnloadingAssets = false;
                Application.LoadLevel(m_SceneName);
            }
            #endregion
		}

        /// <summary>
        /// Sets the static titles, registers every button callback and opens a region; called once
        /// from Start, since a second call would add the callbacks again.
        /// </summary>
        public void Init()
        {
            MissionInfo.Title.text = LocalizationManager.GetText("MissionDescriptionTitle");

            MissionInfo.ObjectivesTitle.text = LocalizationManager.GetText("ObjectivesTitle");
            MissionInfo.DataTitle.text = LocalizationManager.GetText("DataTitle");
            MissionInfo.RewardTitle.text = LocalizationManager.GetText("RewardTitle");
            MissionInfo.RewardItemsTitle.text = LocalizationManager.GetText("RewardBonusItemsTitle");
            NextLabelTitle.text = LocalizationManager.GetText("AttackSelectMissionButtonTitle");
            CloseLabelTitle.text = LocalizationManager.GetText("GoHomeSelectMissionButtonTitle");

            // Each callback receives the clicking sender, which the handlers here ignore.
            Play.AddCallback(PlayHandler);
            Close.AddCallback(CloseWindowHandler);
            SelectBonusMissionButton.AddCallback(SelectBonusMissionHandler);
            SelectSingleMissionButton.AddCallback(SelectSingleMissionHandler);
            NextRegionButton.AddCallback(NextRegionButtonHandler);
            PrevRegionButton.AddCallback(PrevRegionButtonHandler);

            // Both focus buttons start hidden, and the region arrows hide them again.
            SelectBonusMissionButton.gameObject.SetActive(false);
            SelectSingleMissionButton.gameObject.SetActive(false);

            // Deselects any building picked on the island so it does not stay highlighted under
            // the window.
            if (IslandManager.Instance.SelectedBuilding != null)
            {
                IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            }

            #region Last played region
            // Restores the last region with a started bonus battle, but only when it is valid and
            // below the player's progress region; otherwise the progress region opens. Example:
            // stored 0 with progress region 2 opens region 0; stored 2 or 5 opens region 2; no key
            // (-1) opens region 2.
            int regionIndex = PlayerPrefs.GetInt(m_LAST_PLAYED_REGION, -1);
            if (regionIndex >= 0 && regionIndex <= (int)RegionData.LAST_POSSIBLE_REGION)
            {
                RegionTypes region = (RegionTypes)regionIndex;
                if (region < GameSettings.Instance.Player.PlayerMissionsData.RegionType)
                {
                    SelectRegion(region);
                }
                else
                {
                    SelectRegion(GameSettings.Instance.Player.PlayerMissionsData.RegionType);
                }
            }
            else
            {
            SelectRegion(GameSettings.Instance.Player.PlayerMissionsData.RegionType);
            }
            #endregion

            // Marks setup complete for code that checks IsInit.
            m_IsInit = true;
        }

        /// <summary>
        /// Метод, который активирует выбранный регион и деактивирует остальные
        /// </summary>
        /// <param name="type">Regoin type</param>
        public void SelectRegion(RegionTypes type)
        {
            // The enum value doubles as the Regions index, so the chosen region must have a
            // matching element.
            m_CurRegion = type;
			int index = (int)m_CurRegion;
			// For any region past the first, its map is enabled and put at the left scroll limit,
			// and every earlier region gets its bonus missions opened; region 0 keeps its existing
			// position.
			if (m_CurRegion > 0)
			{
				Regions [index].ScrollMapManager.gameObject.SetActive (true);
				Regions [index].ScrollMapManager.enabled = true;
				Vector3 sms_transform = Regions [index].ScrollMapManager.transform.localPosition;
				sms_transform.x = MapStartPosition;
				Regions [index].ScrollMapManager.transform.localPosition = sms_transform;

				for (int i = 0; i < index; i++)
				{
					Regions [i].SetBonusMissionsOpened ();
				}
			}
	
			// Hides every other region's map so only the selected one stays on screen.
			for (int i = 0; i < Regions.Length; i++)
			{
				if (Regions [i].RegionType != m_CurRegion)
				{
					Regions[i].ScrollMapManager.gameObject.SetActive (false);
				}
			}
				
			// Loads the region's data, activates it and initializes its map in that order, then
			// refreshes the title, progress and arrows.
			Regions [index].LoadData();
			Regions [index].SetActive();
			Regions [index].ScrollMapManager.Init ();

			RegionMoveComplete ();
        }

		/// <summary>
		/// Starts the timed slide from currentRegion to its NextRegion, moving each map only along
		/// x to the given end positions; Update moves them and finishes the change after
		/// m_ChangingRegionTotalime. currentRegion.NextRegion must be set.
		/// </summary>
		public void ChangeRegion(ScrollMap currentRegion, float curRegionEndPosition, float nextRegionEndPosition)
		{
			m_RegionToHide = currentRegion;
			m_RegionToShow = currentRegion.NextRegion.ScrollMapManager;

			m_CurRegionStartPosition = currentRegion.transform.localPosition;
			m_CurRegionDestPosition = m_CurRegionStartPosition;
			m_CurRegionDestPosition.x = curRegionEndPosition;

			m_NextRegionStartPosition = currentRegion.NextRegion.ScrollMapManager.transform.localPosition;
			m_NextRegionDestPosition = m_NextRegionStartPosition;
			m_NextRegionDestPosition.x = nextRegionEndPosition;

			// The shared background covers the gap while both maps' own backgrounds are hidden
			// during the slide.
			BackgroundObject.SetActive (true); 
			m_RegionToHide.BG.gameObject.SetActive (false);
			m_RegionToShow.BG.gameObject.SetActive (false);

			// Resetting the timer before raising the flag starts the first Update frame from the
			// start positions.
			m_ChangingRegionCurTime = 0f;
			m_IsChangingRegion = true;

		}

        #region Hot fix for glacier region
        /// <summary>
        /// Hides the focus and arrow buttons, slides the current map forward by one step and
        /// advances the current region, capped at Glacier.
        /// </summary>
        private void NextRegionButtonHandler(object sender)
        {
            BaseRegionButtonHandler();
            
            // The flag is only true during the synchronous slide call, so any SelectBossMission
            // triggered inside it indexes the next region's boss data.
            isMoving = true;
            Regions[(int)m_CurRegion].ScrollMapManager.SlideRegionForward(m_RegionStep);
            isMoving = false;

            // The region advances after the slide call, so the slide itself runs with the old
            // region still current. Values above 2 are clamped to Glacier.
            m_CurRegion += 1;
            if ((int)m_CurRegion > 2)
            {
                m_CurRegion = RegionTypes.Glacier;
            }
        }

        /// <summary>
        /// Moves the current region back by one, no lower than Tropics, and then slides that
        /// earlier region's map backward by one step.
        /// </summary>
        private void PrevRegionButtonHandler(object sender)
        {
            BaseRegionButtonHandler();

            // Unlike the forward handler, the region is changed before the slide, so the slide
            // targets the region being returned to.
            m_CurRegion -= 1;
            if ((int)m_CurRegion < 0)
            {
                m_CurRegion = RegionTypes.Tropics;
            }

            Regions[(int)m_CurRegion].ScrollMapManager.SlideRegionBackward(m_RegionStep);
        }

        /// <summary>
        /// Hides the focus buttons and both arrows while a slide runs; RegionMoveComplete brings
        /// the arrows back through UpdateRegionButtons.
        /// </summary>
        private void BaseRegionButtonHandler()
        {
            SelectBonusMissionButton.gameObject.SetActive(false);
            SelectSingleMissionButton.gameObject.SetActive(false);

            PrevRegionButton.gameObject.SetActive(false);
            NextRegionButton.gameObject.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Refreshes the title, progress and arrow buttons for m_CurRegion; runs after SelectRegion
        /// and when a timed slide ends.
        /// </summary>
        private void RegionMoveComplete()
        {
            UpdateRegionLocalization();

            #region Buttons Hotfix
            UpdateRegionButtons();
            #endregion
        }

        #region Region Locolization
        /// <summary>
        /// The title key is built from the enum name, for example "Region" + Tropics + "Title"
        /// becomes "RegionTropicsTitle".
        /// </summary>
        private void UpdateRegionLocalization()
        {
            TitleLabel.text = LocalizationManager.GetText("Region" + m_CurRegion + "Title");
            // In the player's progress region the label shows open single plus boss missions over
            // the total; an earlier region shows total over total, and a later one shows 0 over
            // the total.
            if (m_CurRegion == GameSettings.Instance.Player.PlayerMissionsData.RegionType)
            {
                // The total is the single mission count minus Single_Missions_RegionsCount plus
                // the boss mission count minus Boss_Missions_RegionsCount, computed the same way
                // in all three branches.
                ProgressLabel.text = (GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen + GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen).ToString() + "/" + (RegionData.SingleMissionsData.Count - RegionData.Single_Missions_RegionsCount() + RegionData.BossMissionsData.Count - RegionData.Boss_Missions_RegionsCount());
            }
            else
            {
                if (m_CurRegion < GameSettings.Instance.Player.PlayerMissionsData.RegionType)
                {
                    ProgressLabel.text = (RegionData.SingleMissionsData.Count - RegionData.Single_Missions_RegionsCount() + RegionData.BossMissionsData.Count - RegionData.Boss_Missions_RegionsCount()) + "/" + (RegionData.SingleMissionsData.Count - RegionData.Single_Missions_RegionsCount() + RegionData.BossMissionsData.Count - RegionData.Boss_Missions_RegionsCount());
                }
                else
                {
                    ProgressLabel.text = "0 /" + (RegionData.SingleMissionsData.Count - RegionData.Single_Missions_RegionsCount() + RegionData.BossMissionsData.Count - RegionData.Boss_Missions_RegionsCount());
                }
            }
        }
        #endregion

        #region Select Region Buttons Fix
        /// <summary>
        /// Shows the arrows that lead to a neighbouring region: none while progress is still at
        /// region 0, only Next on the first region, only Prev on the last possible region, and both
        /// in between.
        /// </summary>
        private void UpdateRegionButtons()
        {
            // All regions aren`t open
            if ((int)GameSettings.Instance.Player.PlayerMissionsData.RegionType == 0)
            {
                PrevRegionButton.gameObject.SetActive(false);
                NextRegionButton.gameObject.SetActive(false);
            }
                // Any BUT tropics
            else
            {
                // If current is tropics
                if ((int)m_CurRegion <= 0)
                {
                    PrevRegionButton.gameObject.SetActive(false);
                    NextRegionButton.gameObject.SetActive(true);
                }// If current region is LAST_POSSIBLE_REGION
                else if (m_CurRegion >= RegionData.LAST_POSSIBLE_REGION)
                {
                    NextRegionButton.gameObject.SetActive(false);
                    PrevRegionButton.gameObject.SetActive(true);
                }
                else
                {
                    PrevRegionButton.gameObject.SetActive(true);
                    NextRegionButton.gameObject.SetActive(true);
                }
            } 
        }
        #endregion

        /// <summary>
        /// Runs from the buy window after a single battle was refused for rum: with enough crystals
        /// the start is requested again paying in crystals; otherwise input returns, all windows
        /// and this window close and the treasure view opens.
        /// </summary>
        private void BuyRumForCrystallsSingleMissionHandler(object sender)
        {
            // m_CrystallRumCost comes from the refused response's crystalsCost, so this compares
            // the quoted price against the current balance.
            if (m_CrystallRumCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                GameSettings.Instance.Player.RequestStartSingleBattle(StartSingleBattle, ResourceTypes.Crystals);
            }else {
                DisableInput(false);
                IslandWindowsManager.Instance.DisableAllWindows();
                CloseWindowHandler(null);
                IslandUIManager.Instance.ShowTreasure();
            }
        }

        /// <summary>
        /// Same choice as the single mission handler, but repeats the bonus start with the region
        /// name and the global bonus index.
        /// </summary>
        private void BuyRumForCrystallsBonusMissionHandler(object sender)
        {
            if (m_CrystallRumCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                // The bonus index adds ten per region: mission 3 in region 1 is sent as 3 + 1 * 10
                // = 13.
                GameSettings.Instance.Player.RequestStartBonusBattle(StartBonusBattle, ResourceTypes.Crystals, m_CurRegion.ToString(), m_SelectedMissionItem.MissionIndex + ((int)m_CurRegion * 10));
            }else {
                DisableInput(false);
                IslandWindowsManager.Instance.DisableAllWindows();
                CloseWindowHandler(null);
                IslandUIManager.Instance.ShowTreasure();
            }
        }

        /// <summary>
        /// Same choice as the single mission handler, repeating the boss start paid in crystals.
        /// </summary>
        private void BuyRumForCrystallsBossMissionHandler(object sender)
        {
            if (m_CrystallRumCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                GameSettings.Instance.Player.RequestStartBossBattle(StartBossBattle, ResourceTypes.Crystals);
            }else {
                DisableInput(false);
                IslandWindowsManager.Instance.DisableAllWindows();
                CloseWindowHandler(null);
                IslandUIManager.Instance.ShowTreasure();
            }
        }

        /// <summary>
        /// Opens the ask-friends window for rum, logging in to Facebook first when needed.
        /// </summary>
        private void AskRumHandler(object sender)
        {

            // When logged in, the buy window on top is disabled before the ask window opens;
            // otherwise input and the escape button are blocked until the login callback fires.
            if (FacebookUtils.IsLoggedIn())
            {
                IslandWindowsManager.Instance.GetWindowOnTop().DisableWindow();
                ShowAskRum();
            }
            else
            {
                DisableInput(true);
                IslandWindowsManager.Instance.HideWindowOnTop();
                IslandWindowsManager.Instance.EnableEscButton = false;
                FacebookUtils.Login(SocialLoginReceivedHandler, SocialLoginCancellHandler);
                
            }
        }

        /// <summary>
        /// The ask window re-enables this window's input when it is disabled.
        /// </summary>
        private void ShowAskRum()
        {
            IslandAskGiftsManager askGift = IslandWindowsManager.Instance.ShowAskGiftWindow() as IslandAskGiftsManager;
            askGift.OnWindowDisabled += EnableInputHandler;
            askGift.Show();
        }

        /// <summary>
        /// Login succeeded: unblock input and escape, then open the ask window.
        /// </summary>
        void SocialLoginReceivedHandler()
        {
            DisableInput(false);
            IslandWindowsManager.Instance.EnableEscButton = true;
            ShowAskRum();
        }

        /// <summary>
        /// Login cancelled: unblock escape and input and leave the window as it was.
        /// </summary>
        void SocialLoginCancellHandler()
        {
            IslandWindowsManager.Instance.EnableEscButton = true;
            DisableInput(false);
        }

        /// <summary>
        /// Sends the start request for the selected mission type, paying in rum, with input blocked
        /// until a callback releases it.
        /// </summary>
        private void PlayHandler(object sender)
        {
            // Once the region is finished only bonus missions can be started; single and boss
            // presses do nothing.
            if (GameSettings.Instance.Player.PlayerMissionsData.RegionFinished &&
               m_selectedMissionType != MissionTypes.BonusMission)
                return;

            // A negative MissionIndex means no playable mission is selected, so nothing is sent.
            // m_SelectedMissionItem must not be null here.
            if (m_SelectedMissionItem.MissionIndex < 0)
                return;

            // Input is blocked before the request so repeated presses cannot send a second start;
            // the Error branches and buy window handlers unblock it.
            DisableInput(true);
            
            // The type comes from the last Select*Mission call; a type not listed here sends
            // nothing and only clears m_Click, with input left blocked.
            switch (m_selectedMissionType)
            {
                case MissionTypes.SinglePlayer:
                    {
                        GameSettings.Instance.Player.RequestStartSingleBattle(StartSingleBattle, ResourceTypes.Rum);
                        break;
                    }
                case MissionTypes.BonusMission:
                    {
                        GameSettings.Instance.Player.RequestStartBonusBattle(StartBonusBattle,
                                                                             ResourceTypes.Rum,
                                                                             m_CurRegion.ToString(),
                                                                             m_SelectedMissionItem.MissionIndex +
                                                                             ((int)m_CurRegion * 10)); ;
                        break;
                    }
                case MissionTypes.BossMission:
                    {
                        GameSettings.Instance.Player.RequestStartBossBattle(StartBossBattle,
                                                                            ResourceTypes.Rum);
                        break;
                    }
                          
				default:
					m_Click = false;
					break;
            }
        }


        /// <summary>
        /// Response callback passed to RequestStartSingleBattle. An Error key logs the dump and
        /// restores input; NoResources with crystalsCost opens the buy window; any other response
        /// updates resources, records analytics and loads the single mission scene.
        /// </summary>
        private void StartSingleBattle(SFSObject data)
        {
            if (!data.ContainsKey("Error"))
            {
                if (!data.ContainsKey("NoResources"))
                {
                    ISFSObject resources = data.GetSFSObject("resources");
                    // The previous rum is kept so the purchased amount can be reported as m_rumReq
                    // minus it.
                    int oldrum = GameSettings.Instance.Player.PlayerResources.Rum;
                    GameSettings.Instance.Player.PlayerResources.Rum = resources.GetInt("rum");

                    if (resources.ContainsKey("crystals"))
                    {
                        // The crystals value from the response becomes the new balance; the
                        // analytics event reports the local balance minus that value together with
                        // the local balance before the change.
                        int old = resources.GetInt("crystals");
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeSingle),
                                                 (GameSettings.Instance.Player.PlayerResources.CrystalMoney - old).ToString(),
                                                 GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());

                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = old;

                        // Reported only when the response carries crystals, that is when the start
                        // was paid in crystals.
                        Analytics.TrackCurrencyAccrualAnalytics(m_rumReq - oldrum, "rum", Analytics.AccuralTypes.Purchased);
                    }

                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart),
                                             AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE),
                                             AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeSingle));


                    // The raw response is handed to the battle scene through
                    // MissionCreateObjects.BattleData, and WasInBattle is raised for the island's
                    // return.
                    IslandManager.WasInBattle = true;
                    MissionCreateObjects.BattleData = data;

                    // This path loads the scene directly, without the asset unloading done by
                    // LoadScene.
                    Application.LoadLevel("SingleMission_map");
                }
                else
                {
                    // Without crystalsCost this branch shows nothing and does not restore input.
                    if (data.ContainsKey("crystalsCost"))
                    {
                        // The stored price is what BuyRumForCrystallsSingleMissionHandler checks
                        // against the balance; the description shows the rum shortfall.
                        m_CrystallRumCost = data.GetInt("crystalsCost");
                        IslandWindowsManager.Instance.ShowBuyRumForCrystalsWindow(LocalizationManager.GetText("BuyForCrystallsTitle"),
                            string.Format(LocalizationManager.GetText("BuyForCrystallsDescription"), (m_rumReq - GameSettings.Instance.Player.PlayerResources.Rum)),
                            LocalizationManager.GetText("BuyForCrystallsFriends"),
                            m_CrystallRumCost.ToString(),
                            AskRumHandler,
                            BuyRumForCrystallsSingleMissionHandler,
                            ShowBuyRumForCrystalsCloseHandler);
                    }
                }
            }
            else
            {
                Debug.Log(data.GetDump());
                DisableInput(false);
            }          
        }

        /// <summary>
        /// Same flow as StartSingleBattle for bonus missions: the resources, analytics and buy
        /// window follow the same rules, and success loads "Random_map".
        /// </summary>
        private void StartBonusBattle(SFSObject data)
        {
            if (!data.ContainsKey("Error"))
            {
                if (!data.ContainsKey("NoResources"))
                {
                    ISFSObject resources = data.GetSFSObject("resources");
                    int oldrum = GameSettings.Instance.Player.PlayerResources.Rum;
                    GameSettings.Instance.Player.PlayerResources.Rum = resources.GetInt("rum");

                    if (resources.ContainsKey("crystals"))
                    {
                        int old = resources.GetInt("crystals");
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeBonus),
                                                 (GameSettings.Instance.Player.PlayerResources.CrystalMoney - old).ToString(),
                                                 GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());

                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = old;

                        Analytics.TrackCurrencyAccrualAnalytics(m_rumReq - oldrum, "rum", Analytics.AccuralTypes.Purchased);
                    }

                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart),
                                             AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE),
                                             AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeBonus));


                    IslandManager.WasInBattle = true;
                    MissionCreateObjects.BattleData = data;

                    Application.LoadLevel("Random_map");
                }
                else
                {
                    if (data.ContainsKey("crystalsCost"))
                    {
                        m_CrystallRumCost = data.GetInt("crystalsCost");
                        IslandWindowsManager.Instance.ShowBuyRumForCrystalsWindow(LocalizationManager.GetText("BuyForCrystallsTitle"),
                                                                                  string.Format(LocalizationManager.GetText("BuyForCrystallsDescription"), (m_rumReq - GameSettings.Instance.Player.PlayerResources.Rum)),
                                                                                  LocalizationManager.GetText("BuyForCrystallsFriends"),
                                                                                  m_CrystallRumCost.ToString(),
                                                                                  AskRumHandler,
                                                                                  BuyRumForCrystallsBonusMissionHandler,
                                                                                  ShowBuyRumForCrystalsCloseHandler);
                    }
                }
            }
            else
            {
                Debug.Log(data.GetDump());
                DisableInput(false);
            }   
        }

        /// <summary>
        /// Same flow as StartSingleBattle for boss missions; success loads "Boss_map" and the buy
        /// window retries through the boss handler.
        /// </summary>
        private void StartBossBattle(SFSObject data)
        {
            if (!data.ContainsKey("Error"))
            {
                if (!data.ContainsKey("NoResources"))
                {
                    ISFSObject resources = data.GetSFSObject("resources");
                    int oldrum = GameSettings.Instance.Player.PlayerResources.Rum;
                    GameSettings.Instance.Player.PlayerResources.Rum = resources.GetInt("rum");

                    if (resources.ContainsKey("crystals"))
                    {
                        int old = resources.GetInt("crystals");
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                 AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeBoss),
                                                 (GameSettings.Instance.Player.PlayerResources.CrystalMoney - old).ToString(),
                                                 GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());

                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = old;

                        Analytics.TrackCurrencyAccrualAnalytics(m_rumReq - oldrum, "rum", Analytics.AccuralTypes.Purchased);
                    }

                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart),
                                             AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE),
                                             AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeBoss));

                    IslandManager.WasInBattle = true;
                    MissionCreateObjects.BattleData = data;

                    Application.LoadLevel("Boss_map");
                }
                else
                {
                    if (data.ContainsKey("crystalsCost"))
                    {
                        m_CrystallRumCost = data.GetInt("crystalsCost");
                        IslandWindowsManager.Instance.ShowBuyRumForCrystalsWindow(LocalizationManager.GetText("BuyForCrystallsTitle"),
                                                                                  string.Format(LocalizationManager.GetText("BuyForCrystallsDescription"), (m_rumReq - GameSettings.Instance.Player.PlayerResources.Rum)),
                                                                                  LocalizationManager.GetText("BuyForCrystallsFriends"),
                                                                                  m_CrystallRumCost.ToString(),
                                                                                  AskRumHandler,
                                                                                  BuyRumForCrystallsBossMissionHandler,
                                                                                  ShowBuyRumForCrystalsCloseHandler);
                    }
                }
            }
            else
            {
                Debug.Log(data.GetDump());
                DisableInput(false);
            }   
        }

        /// <summary>
        /// Window event handler that unblocks this window's buttons.
        /// </summary>
        private void EnableInputHandler(object sender)
        {
            DisableInput(false);
        }

        /// <summary>
        /// Closes the buy window on top and unblocks input, leaving the mission selection open.
        /// </summary>
        private void ShowBuyRumForCrystalsCloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
            DisableInput(false);
        }

        /// <summary>
        /// Puts the crystal panel back to z 0, undoing Start, and hides the window.
        /// </summary>
        public void CloseWindowHandler(object sender)
        {
            IslandUIManager.Instance.Crystal.transform.parent.transform.localPosition = 
                new Vector3(IslandUIManager.Instance.Crystal.transform.parent.transform.localPosition.x, 
                            IslandUIManager.Instance.Crystal.transform.parent.transform.localPosition.y, 0);

            Hide();
        }

        /// <summary>
        /// true disables the colliders of Play, Close and both arrows so clicks are ignored; false
        /// enables them again.
        /// </summary>
        public void DisableInput(bool state)
        {
            Play.GetComponent<Collider>().enabled = !state;
            Close.GetComponent<Collider>().enabled = !state;
            PrevRegionButton.GetComponent<Collider>().enabled = !state;
            NextRegionButton.GetComponent<Collider>().enabled = !state;
        }

        /// <summary>
        /// Blocks or unblocks the same buttons, but always leaves Play clickable so a tutorial can
        /// drive it.
        /// </summary>
        public void DisableInputForTutorial(bool state)
        {
            DisableInput(state);
            // Goes through the static Instance, so it touches the registered window rather than
            // necessarily this one.
            Instance.Play.GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Задать данные что регион пройден
        /// </summary>
        private void RegionIsDone()
        {
            // Replaces the objectives with a localized finished text and hides every reward and
            // data element; the Select*Mission methods show them again as needed.
            MissionInfo.Objectives.text = LocalizationManager.GetText("RegionIsDone");
            MissionInfo.ObjectivesTitle.gameObject.SetActive(false);
            MissionInfo.DataTitle.gameObject.SetActive(false);
            MissionInfo.RewardTitle.gameObject.SetActive(false);
            MissionInfo.RewardTrophy.gameObject.SetActive(false);
            MissionInfo.DataRum.gameObject.SetActive(false);
            MissionInfo.RumIcon.gameObject.SetActive(false);
            MissionInfo.Reward0.gameObject.SetActive(false);
            MissionInfo.Reward1.gameObject.SetActive(false);
            MissionInfo.RewardItemsTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Задать данные что регион закрыт
        /// </summary>
        private void RegionIsClose()
        {
            // Same layout as RegionIsDone, but with a fixed literal text instead of a localized
            // key.
            MissionInfo.Objectives.text = "Регион недоступен";
            MissionInfo.ObjectivesTitle.gameObject.SetActive(false);
            MissionInfo.DataTitle.gameObject.SetActive(false);
            MissionInfo.RewardTitle.gameObject.SetActive(false);
            MissionInfo.RewardTrophy.gameObject.SetActive(false);
            MissionInfo.DataRum.gameObject.SetActive(false);
            MissionInfo.RumIcon.gameObject.SetActive(false);
            MissionInfo.Reward0.gameObject.SetActive(false);
            MissionInfo.Reward1.gameObject.SetActive(false);
            MissionInfo.RewardItemsTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Restores the main camera and the island ocean that Start turned off, then hides the
        /// window.
        /// </summary>
        public override void Hide()
        {
            m_MainCamera.enabled = true;
            IslandManager.Instance.IslandOcean.gameObject.SetActive(true);
			base.Hide();
        }
        #endregion
        #region Private

        /// <summary>
        /// Handles a single battle start response by building the enemy player in Mission from the
        /// server data; an Error is only logged, and NoResources opens the buy window instead.
        /// </summary>
        private void BeginSingleBattleResponce(SFSObject data)
        {
            // On Error input is not restored here.
            if (data.ContainsKey("Error"))
            {
                Debug.LogWarning(data.GetUtfString("Error"));
            }
            else
            {
                // Rum and crystals are only written when present; the crystals event reports the
                // old balance minus the new, that is the amount spent.
                if (!data.ContainsKey("NoResources"))
                {
                    if (data.ContainsKey("rum"))
                    {
                        GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("rum");
                    }

                    if (data.ContainsKey("crystals"))
                    {
                        int old = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.RumBuyToBattle),
                                                 (old - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                                                 GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                    }

                    
                    // A fresh enemy replaces any previous one, so no data from an earlier battle
                    // is kept.
                    Mission.EnemyPlayer = new PlayerData();
                    Mission.EnemyPlayer.PlayerResources = new Resources();

                    ISFSObject heroData = data.GetSFSObject("enemy_hero");
                    Mission.EnemyPlayer.PlayerCharacter = new CharacterData(heroData, true);
                    // Random.Range with ints excludes the upper bound, so the trophy count is 0 to
                    // 999.
                    Mission.EnemyPlayer.PlayerResources.Trophy = UnityEngine.Random.Range(0, 1000);

                    // Below max level, experience is drawn between the thresholds of the current
                    // and next level, the next excluded; at max level it is the current level's
                    // threshold exactly.
                    if (Mission.EnemyPlayer.PlayerCharacter.level < PlayerTables.MaxHeroLevel)
                    {
                        Mission.EnemyPlayer.PlayerCharacter.experience = UnityEngine.Random.Range(PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level),
                                                                                                                        PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level + 1));
                    }
                    else
                    {
                        Mission.EnemyPlayer.PlayerCharacter.experience = PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level);
                    }

                    // Each entry must have a shipType naming a ShipTypes member; Enum.Parse throws
                    // on any other name.
                    ISFSArray ships = data.GetSFSArray("enemy_ships");
                    foreach (SFSObject unitObj in ships)
                    {
                        UnitData unit = new UnitData();
                        unit.id = unitObj.GetInt("id");
                        unit.shipType = (ShipTypes)Enum.Parse(typeof(ShipTypes), unitObj.GetUtfString("shipType"));
                        unit.level = unitObj.GetInt("level");
                        unit.healPowerUpgradeLvl = unitObj.GetInt("healPowerLevel");
                        unit.cannonsUpgradeLvl = unitObj.GetInt("cannonsLevel");
                        unit.sailUpgradeLvl = unitObj.GetInt("sailLevel");
                        unit.bodyUpgradeLvl = unitObj.GetInt("bodyLevel");
                        unit.powderUpgradeLvl = unitObj.GetInt("powderLevel");
                        // Health is the body upgrade value at the ship's body level with the
                        // ship-level bonus applied, and each ship starts at full health.
                        unit.health = PlayerTables.GetShipHealthWithLevelBonus(ShipUpgrater.GetUpgrade(unit.shipType, UpgradeTypes.Body, unit.bodyUpgradeLvl).Value, unit.level);
                        unit.currentHealth = unit.health;
                        // Every enemy ship gets the same fixed sail and decal colours.
                        unit.sailColor = 33;
                        unit.sailDecalColor = 28;
                        Mission.EnemyPlayer.AddUnit(unit, false, false);
                    }


                    // Buildings are keyed by their id, so duplicate ids in the response make
                    // Dictionary-style Add throw if PlayerBuildings is a dictionary.
                    ISFSArray buildings = data.GetSFSArray("enemy_structures");
                    foreach (SFSObject buildingObj in buildings)
                    {
                        Mission.EnemyPlayer.PlayerBuildings.Add(buildingObj.GetInt("id"), new BuildingData(buildingObj));
                    }

                    // Single missions store the in-region index here, while the analytics below
                    // send the global index, in-region index plus region times
                    // SINGLE_MISSIONS_IN_REGION_COUNT.
                    Mission.CurMissionIndex = m_SelectedMissionItem.MissionIndex;

                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart),
                                             Mission.GameType.ToString(),
                                             (m_SelectedMissionItem.MissionIndex + ((int)m_CurRegion * RegionData.SINGLE_MISSIONS_IN_REGION_COUNT)).ToString(),
                                             m_rumReq.ToString(),
                                             m_CurRegion.ToString());

                    // Starting a single battle clears the saved bonus result for this region and
                    // the last played region, so Init falls back to the player's progress region.
                    PlayerPrefs.DeleteKey(SelectMissionPath.BONUS_MISSION_WIN_KEY + m_CurRegion);
                    PlayerPrefs.DeleteKey(m_LAST_PLAYED_REGION);

                    // LoadScene clears assets and defers the actual load to Update.
                    LoadScene("SingleMission_map");
                }
                else
                {
                    // crystalsCost is read without a key check in this branch; the buy window
                    // retries through the single mission handler.
                    m_CrystallRumCost = data.GetInt("crystalsCost");
                    IslandWindowsManager.Instance.ShowBuyRumForCrystalsWindow(LocalizationManager.GetText("BuyForCrystallsTitle"),
                                                        string.Format(LocalizationManager.GetText("BuyForCrystallsDescription"), (m_rumReq - GameSettings.Instance.Player.PlayerResources.Rum)),
                                                        LocalizationManager.GetText("BuyForCrystallsFriends"),
                                                        m_CrystallRumCost.ToString(),
                                                        AskRumHandler,
                                                        BuyRumForCrystallsSingleMissionHandler,
                                                        ShowBuyRumForCrystalsCloseHandler);
                    // Clears m_Click when the buy window on top is disabled.
                    IslandWindowsManager.Instance.GetWindowOnTop().OnWindowDisabled += SelectMission_OnWindowDisabled;
                }
            }
        }

        /// <summary>
        /// Window callback that clears m_Click.
        /// </summary>
        void SelectMission_OnWindowDisabled(BaseWindow sender)
        {
            m_Click = false;
        }
        

        /// <summary>
        /// Handles a bonus battle start response the same way as the single one, with a
        /// bonus-specific global index and saved region.
        /// </summary>
        private void BeginBonusBattleResponce(SFSObject data)
        {
            if (data.ContainsKey("Error"))
            {
                Debug.LogWarning(data.GetUtfString("Error"));
            }
            else
            {
                if (!data.ContainsKey("NoResources"))
                {
                    // Crystals are optional, but rum is read unconditionally below, so a success
                    // response must include rum.
                    if (data.ContainsKey("crystals"))
                    {
                        int old = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.RumBuyToBattle),
                                                 (old - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                                                 GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                    }

                    // Rum is set after the crystal analytics, unlike the single response where it
                    // comes first.
                    GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("rum");

                    Mission.EnemyPlayer = new PlayerData();
                    Mission.EnemyPlayer.PlayerResources = new Resources();

                    ISFSObject heroData = data.GetSFSObject("enemy_hero");
                    Mission.EnemyPlayer.PlayerCharacter = new CharacterData(heroData, true);
                    Mission.EnemyPlayer.PlayerResources.Trophy = UnityEngine.Random.Range(0, 1000);

                    if (Mission.EnemyPlayer.PlayerCharacter.level < PlayerTables.MaxHeroLevel)
                    {
                        Mission.EnemyPlayer.PlayerCharacter.experience = UnityEngine.Random.Range(PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level),
                                                                                                                        PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level + 1));
                    }
                    else
                    {
                        Mission.EnemyPlayer.PlayerCharacter.experience = PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level);
                    }

                    ISFSArray ships = data.GetSFSArray("enemy_ships");
                    foreach (SFSObject unitObj in ships)
                    {
                        UnitData unit = new UnitData();
                        unit.id = unitObj.GetInt("id");
                        unit.level = unitObj.GetInt("level");
                        unit.shipType = (ShipTypes)Enum.Parse(typeof (ShipTypes), unitObj.GetUtfString("shipType"));
                        unit.healPowerUpgradeLvl = unitObj.GetInt("healPowerLevel");
                        unit.cannonsUpgradeLvl = unitObj.GetInt("cannonsLevel");
                        unit.sailUpgradeLvl = unitObj.GetInt("sailLevel");
                        unit.bodyUpgradeLvl = unitObj.GetInt("bodyLevel");
                        unit.powderUpgradeLvl = unitObj.GetInt("powderLevel");
                        unit.health = PlayerTables.GetShipHealthWithLevelBonus(ShipUpgrater.GetUpgrade(unit.shipType, UpgradeTypes.Body, unit.bodyUpgradeLvl).Value, unit.level);
                        unit.currentHealth = unit.health;
                        unit.sailColor = 33;
                        unit.sailDecalColor = 28;
                        Mission.EnemyPlayer.AddUnit(unit, false, false);
                    }

                    // Global bonus index: with BONUS_MISSIONS_IN_REGION_COUNT of 10, mission 3 in
                    // region 1 gives 13.
                    Mission.CurMissionIndex = m_SelectedMissionItem.MissionIndex + (((int)m_CurRegion) * RegionData.BONUS_MISSIONS_IN_REGION_COUNT);
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart),
                                             Mission.GameType.ToString(),
                                             Mission.CurMissionIndex.ToString(),
                                             m_rumReq.ToString(),
                                             m_CurRegion.ToString());
                    // Saves the global bonus index under the win key for this region, and the
                    // region itself so Init reopens it next time.
                    PlayerPrefs.SetInt(SelectMissionPath.BONUS_MISSION_WIN_KEY + m_CurRegion, Mission.CurMissionIndex);
                    PlayerPrefs.SetInt(m_LAST_PLAYED_REGION, (int) m_CurRegion);
                    LoadScene("Random_map");
                }
                else
                {
                    m_CrystallRumCost = data.GetInt("crystalsCost");
                    IslandWindowsManager.Instance.ShowBuyRumForCrystalsWindow(LocalizationManager.GetText("BuyForCrystallsTitle"),
                                                        string.Format(LocalizationManager.GetText("BuyForCrystallsDescription"), (m_rumReq - GameSettings.Instance.Player.PlayerResources.Rum)),
                                                        LocalizationManager.GetText("BuyForCrystallsFriends"),
                                                        m_CrystallRumCost.ToString(),
                                                        AskRumHandler,
                                                        BuyRumForCrystallsBonusMissionHandler,
                                                        ShowBuyRumForCrystalsCloseHandler);
                    IslandWindowsManager.Instance.GetWindowOnTop().OnWindowDisabled += SelectMission_OnWindowDisabled;
                }
            }
        }

        /// <summary>
        /// Handles a boss battle start response; the enemy hero comes from boss_data and the ships
        /// from minions_data, otherwise following the single mission response.
        /// </summary>
        private void BeginBossBattleResponce(SFSObject data)
        {
            if (data.ContainsKey("Error"))
            {
                Debug.LogWarning(data.GetUtfString("Error"));
            }
            else
            {
                if (!data.ContainsKey("NoResources"))
                {
                    if (data.ContainsKey("crystals"))
                    {
                        int old = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                 AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.RumBuyToBattle),
                                                 (old - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                                                 GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                    }

                    GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("rum");

                    Mission.EnemyPlayer = new PlayerData();
                    Mission.EnemyPlayer.PlayerResources = new Resources();

                    // The boss is built through the same CharacterData path as a regular enemy
                    // hero, so it gets the same random trophy and experience rules.
                    var bossData = data.GetSFSObject("boss_data");
                    Mission.EnemyPlayer.PlayerCharacter = new CharacterData(bossData, true);
                    Mission.EnemyPlayer.PlayerResources.Trophy = UnityEngine.Random.Range(0, 1000);

                    if (Mission.EnemyPlayer.PlayerCharacter.level < PlayerTables.MaxHeroLevel)
                    {
                        Mission.EnemyPlayer.PlayerCharacter.experience = UnityEngine.Random.Range(PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level),
                                                                                                                        PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level + 1));
                    }
                    else
                    {
                        Mission.EnemyPlayer.PlayerCharacter.experience = PlayerTables.GetHeroExpToLevel(Mission.EnemyPlayer.PlayerCharacter.level);
                    }


                    // Minion entries use the same fields as enemy_ships, and an unknown shipType
                    // makes Enum.Parse throw.
                    ISFSArray ships = data.GetSFSArray("minions_data");
                    foreach (SFSObject unitObj in ships)
                    {
                        UnitData unit = new UnitData();
                        unit.id = unitObj.GetInt("id");
                        unit.shipType = (ShipTypes)Enum.Parse(typeof(ShipTypes), unitObj.GetUtfString("shipType"));
                        unit.level = unitObj.GetInt("level");
                        unit.healPowerUpgradeLvl = unitObj.GetInt("healPowerLevel");
                        unit.cannonsUpgradeLvl = unitObj.GetInt("cannonsLevel");
                        unit.sailUpgradeLvl = unitObj.GetInt("sailLevel");
                        unit.bodyUpgradeLvl = unitObj.GetInt("bodyLevel");
                        unit.powderUpgradeLvl = unitObj.GetInt("powderLevel");
                        unit.sailColor = 33;
                        unit.sailDecalColor = 28;
                        unit.health = PlayerTables.GetShipHealthWithLevelBonus(ShipUpgrater.GetUpgrade(unit.shipType, UpgradeTypes.Body, unit.bodyUpgradeLvl).Value, unit.level);
                        unit.currentHealth = unit.health;
                        Mission.EnemyPlayer.AddUnit(unit, false, false);
                    }

                    // The boss analytics send the in-region index without a region offset.
                    Mission.CurMissionIndex = m_SelectedMissionItem.MissionIndex;

                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart),
                                             Mission.GameType.ToString(),
                                             m_SelectedMissionItem.MissionIndex.ToString(),
                                             m_rumReq.ToString(),
                                             m_CurRegion.ToString());

                    // As with single missions, the bonus win key and last played region are
                    // cleared.
                    PlayerPrefs.DeleteKey(SelectMissionPath.BONUS_MISSION_WIN_KEY + m_CurRegion);
                    PlayerPrefs.DeleteKey(m_LAST_PLAYED_REGION);
                    LoadScene("Boss_map");
                }
                else
                {
                    m_CrystallRumCost = data.GetInt("crystalsCost");
                    IslandWindowsManager.Instance.ShowBuyRumForCrystalsWindow(LocalizationManager.GetText("BuyForCrystallsTitle"),
                           string.Format(LocalizationManager.GetText("BuyForCrystallsDescription"), (m_rumReq - GameSettings.Instance.Player.PlayerResources.Rum)),
                           LocalizationManager.GetText("BuyForCrystallsFriends"),
                           m_CrystallRumCost.ToString(),
                           AskRumHandler,
                           BuyRumForCrystallsBossMissionHandler,
                           ShowBuyRumForCrystalsCloseHandler);
                    IslandWindowsManager.Instance.GetWindowOnTop().OnWindowDisabled += SelectMission_OnWindowDisabled;
                }
            }
        }

        /// <summary>
        /// Frees loaded prefabs and audio, stops all sound, and starts the asynchronous unload;
        /// Update calls Application.LoadLevel with the saved name once it is done.
        /// </summary>
        private void LoadScene(string sceneName)
        {
            PrefabsLibrary.Instance.ClearLoadedAssets();
            AudioManager.Instance.StopAll();
            AudioManager.Instance.ClearLoadedAssets();

            #region Hotfix for glacier region
            // Only the latest name is kept, so a second call before the unload finishes replaces
            // the target scene.
            m_SceneName = sceneName;
            m_UnloadAssetsAsyncOperation = UnityEngine.Resources.UnloadUnusedAssets();
            m_UnloadingAssets = true;
            #endregion
        }

        /// <summary>
        /// Fills the info panel for a single mission given by its index within the current region;
        /// -1 shows the region finished state instead.
        /// </summary>
        public void SelectSingleMission(int index)
        {
            // Rum need and labels are cleared first so a finished region or a failed lookup leaves
            // no values from the previous mission.
            m_rumReq = 0;
            
            MissionInfo.ClearLabels();

            m_selectedMissionType = MissionTypes.SinglePlayer;

            // The type is set before this check, so Play after -1 still attempts a single mission
            // unless the selected item's index is negative.
            if (index == -1)
            {
                RegionIsDone();
                return;
            }

            #region Hotfix for region data
            // Turns the in-region index into a global one: index 2 in region 1 with 10 missions
            // per region reads entry 12.
            index += (int)m_CurRegion * RegionData.SINGLE_MISSIONS_IN_REGION_COUNT;
            #endregion
            
            // The rum need depends only on the port level, not on the mission.
            m_rumReq = Port.GetPiratePorthUpgradeData(Port.Instance.CurLevel).RumRequiredSingle;

            Mission.GoldReward = RegionData.SingleMissionsData[index].GoldReward;
               
            m_objectiveSingleMission = RegionData.SingleMissionsData[index].MissionObjectives;

            // The counter keeps the newline off the last objective: objectives A and B give
            // "A\nB".
            int _counter = 0;
            StringBuilder _objectivesLabel = new StringBuilder(100);
            foreach (MissionObjectiveTypes objective in m_objectiveSingleMission)
            {
                _objectivesLabel.Append(LocalizationManager.GetText(objective.ToString() + "Objective"));
                if (_counter < m_objectiveSingleMission.Length - 1)
                    _objectivesLabel.Append('\n');

                _counter++;
            }
            MissionInfo.Objectives.text = _objectivesLabel.ToString();

            MissionInfo.DataRum.text = m_rumReq.ToString();
            MissionInfo.RewardGold.text = Mission.GoldReward.ToString() + "      +/-20%";
            MissionInfo.RewardParent.transform.localPosition = new Vector3(0, -50, 0);
            MissionInfo.RewardTrophy.text = string.Empty;
            MissionInfo.Reward1.gameObject.SetActive(false);
            MissionInfo.RewardItemsTitle.gameObject.SetActive(false);

            // Glow state 0 marks single missions; boss uses 1 and bonus 2.
            MissionGlow.Switch(0);
        }

        /// <summary>
        /// Fills the info panel for a boss mission by its in-region index; -1 shows the finished
        /// state.
        /// </summary>
        public void SelectBossMission(int index)
        {
            m_rumReq = 0;
            
            MissionInfo.ClearLabels();
            
            m_selectedMissionType = MissionTypes.BossMission;

            // As for single missions, the type is set before the -1 check.
            if (index == -1)
            {
                RegionIsDone();
                return;
            }
            
            m_rumReq = Port.GetPiratePorthUpgradeData(Port.Instance.CurLevel).RumRequiredBoss;
            
            // Global boss index is index plus BOSS_MISSIONS_IN_REGION_COUNT times the region;
            // during a forward arrow slide the next region is used.
            int _index = index + RegionData.BOSS_MISSIONS_IN_REGION_COUNT * (int)m_CurRegion;
            // Needed because NextRegionButtonHandler advances m_CurRegion only after the slide
            // call returns.
            if (isMoving)
            {
                _index = index + RegionData.BOSS_MISSIONS_IN_REGION_COUNT * ((int)m_CurRegion + 1);
            }
            Mission.GoldReward = RegionData.BossMissionsData[_index].GoldReward;
            Mission.TrophyReward = RegionData.BossMissionsData[_index].TrophyReward;

            MissionInfo.Objectives.text = LocalizationManager.GetText("BossMissionObjectives");

            MissionInfo.DataRum.text = m_rumReq.ToString();
            MissionInfo.RewardGold.text = Mission.GoldReward.ToString();
            MissionInfo.RewardTrophy.text = Mission.TrophyReward.ToString();
            MissionInfo.RewardParent.transform.localPosition = new Vector3(0, -50, 0);
            MissionInfo.Reward1.spriteName = "troph_";
            MissionInfo.Reward1.MakePixelPerfect();
            MissionInfo.Reward1.gameObject.SetActive(true);
            MissionInfo.RewardItemsTitle.gameObject.SetActive(false);

            MissionGlow.Switch(1);
        }

        /// <summary>
        /// Fills the info panel for a bonus mission; the bonus data is grouped per region, so index
        /// is used within m_CurRegion without an offset and there is no -1 case.
        /// </summary>
        public void SelectBonusMission(int index)
        {
            m_rumReq = 0;
            
            MissionInfo.ClearLabels();
            
            m_selectedMissionType = MissionTypes.BonusMission;

            // Rum for bonus missions also comes only from the port level.
            m_rumReq = Port.GetPiratePorthUpgradeData(Port.Instance.CurLevel).RumRequiredBonus;

            // An index outside the region's list throws here.
            Mission.GoldReward = RegionData.BonusMissionsData[m_CurRegion][index].GoldReward;

            m_objectiveBonusMission = RegionData.BonusMissionsData[m_CurRegion][index].MissionObjectives;

            // Appends each objective with a newline after it, so the text ends with a trailing
            // newline, unlike the single mission label.
            foreach (MissionObjectiveTypes objective in m_objectiveBonusMission)
                MissionInfo.Objectives.text += LocalizationManager.GetText(objective.ToString() + "Objective") + '\n';

            MissionInfo.DataRum.text = m_rumReq.ToString();
            MissionInfo.RewardGold.text = Mission.GoldReward.ToString() + "      +/-20%";
            MissionInfo.RewardItemsTitle.gameObject.SetActive(true);
            // The drop items of the mission are shown, and the items title is turned on for bonus
            // missions only.
            MissionInfo.ShowBonusItems(RegionData.BonusMissionsData[m_CurRegion][index].DropItems);
            MissionInfo.Reward1.gameObject.SetActive(false);

            // The bonus tooltip shows only when TipManager allows it.
            if (TipManager.Instance.CanShowSelectMissionBonusToolTip())
                TipManager.Instance.ShowSelectMissionBonusToolTip();

            MissionGlow.Switch(2);
        }

        /// <summary>
        /// Clears the panel and shows the region unavailable state.
        /// </summary>
        public void ShowInfoRegionIsClosed()
        {
            MissionInfo.ClearLabels();
            RegionIsClose();
        }

        /// <summary>
        /// Clears the panel and shows the region finished state.
        /// </summary>
        public void ShowInfoRegionIsFinished()
        {
            MissionInfo.ClearLabels();
            RegionIsDone();
        }

        /// <summary>
        /// true puts the single mission button under border 7, mirrored by an x scale of -1; false
        /// puts it under border 6 at normal scale.
        /// </summary>
        public void SetSingleMissionPosition(bool rightRide)
        {
            if (rightRide)
            {
                // Reparenting keeps the new local position relative to the chosen border anchor.
                SelectSingleMissionButton.transform.parent = BorderList[7].transform;
                SelectSingleMissionButton.transform.localPosition = new Vector3(-115, 0, -20);
                // The negative x scale mirrors the button graphic so it faces the other side.
                SelectSingleMissionButton.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                SelectSingleMissionButton.transform.parent = BorderList[6].transform;
                SelectSingleMissionButton.transform.localPosition = new Vector3(920, -235, -20);
                SelectSingleMissionButton.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        /// <summary>
        /// Places the bonus button on the opposite border from SetSingleMissionPosition: true uses
        /// border 6 at normal scale, false uses border 7 mirrored.
        /// </summary>
        public void SetBonusMissionPosition(bool leftSide)
        {
            if (leftSide)
            {
                SelectBonusMissionButton.transform.parent = BorderList[6].transform;
                SelectBonusMissionButton.transform.localPosition = new Vector3(920, 0, -20);
                SelectBonusMissionButton.transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                SelectBonusMissionButton.transform.parent = BorderList[7].transform;
                SelectBonusMissionButton.transform.localPosition = new Vector3(-115, -235, -20);
                SelectBonusMissionButton.transform.localScale = new Vector3(-1, 1, 1);
            }
        }

        /// <summary>
        /// Forwards to the current region's map; these helpers always act on m_CurRegion.
        /// </summary>
        public void SmoothFocusOnSingleMission()
        {
            Regions[(int)m_CurRegion].ScrollMapManager.SmoothFocusOnSingleMission();
        }

        public void SmoothFocusOnBonusMission()
        {
            Regions[(int)m_CurRegion].ScrollMapManager.SmoothFocusOnBonusMission();
        }

        /// <summary>
        /// Returns the current region map's target objects for single and bonus missions, which
        /// other code can point at.
        /// </summary>
        public GameObject TargetSingleMission()
        {
            return Regions[(int)m_CurRegion].ScrollMapManager.TargetSingleMission;
        }

        public GameObject TargetBonusMission()
        {
            return Regions[(int)m_CurRegion].ScrollMapManager.TargetBonusMission;
        }

        /// <summary>
        /// The focus buttons ask the current map to scroll to and select its target mission, which
        /// calls back into the Select*Mission methods.
        /// </summary>
        private void SelectSingleMissionHandler(object sender)
        {
            Regions[(int) m_CurRegion].ScrollMapManager.SmoothFocusAndSelectOnSingleMission();
        }

        private void SelectBonusMissionHandler(object sender)
        {
            Regions[(int)m_CurRegion].ScrollMapManager.SmoothFocusAndSelectOnBonusMission();
        }

        #endregion
    }
}
