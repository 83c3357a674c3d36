/*
 * Runs the shipyard upgrade screen: it shows a 3D model of the selected player ship and lets the
 * player preview upgrade levels, start upgrades and repairs for gold or crystals, speed them up,
 * sell ships and switch to a sail customisation view. SelectUnit builds the model and decides
 * which buttons are visible. The button handlers compute prices locally for display and send
 * requests through the player object, and the matching Recived callbacks apply the server reply to
 * resources, unit data and the view. Selection state lives in m_SelectedUnitData, m_SelectedUnit,
 * m_SelectedUpgrade and m_SelectedLvlUpgrade. Progress labels follow the timer owned by
 * ShipUpgrater through one stored step handler. Start hides the island scene and main camera, and
 * OnDestroy restores them.
 */
namespace melritec.unity.pirates.ui.island.shipUpgrade
{
    using playerData;
	using Battle.BattleObjects.Ships;
	using Sfs2X.Entities.Data;
	using System;
	using System.Collections;
	using iTweens;
	using pirates.island;
	using pirates.ui.island.infoParams;
	using pirates.ui.island.playerInventory;
	using pirates.ui.shipManager;
	using pirates.windows;
	using UnityEngine;

	public class UIShipUpgrade : BaseWindow
	{
        /// <summary>
        /// Set in Awake. UpgradeComplete, RepairComplete and the firework coroutine check it before
        /// touching the view.
        /// </summary>
        public static UIShipUpgrade Instance;


        /// <summary>
        /// Invoked at the very end of SelectUnit, after the model, texts and buttons for the new
        /// ship are in place.
        /// </summary>
        public Action OnShipSelect;

		public UIButtonClick WindowCloseButton;

		public GameObject CloseButtonRoot;
		public UILabel CloseTitle;
		
		/// <summary>
		/// Awake points every anchor at the island UI camera and zeroes its local position before
		/// the first layout pass.
		/// </summary>
		public UIAnchor[] Anchors;


		public GameObject ConfirmScreenPrefab;
		/// <summary>
		/// Used when the crystal offer has to list required items. The created component is then
		/// cast to ConfirmScreenWithItems to fill the item slots.
		/// </summary>
		public GameObject ConfirmScreenItemsPrefab;

		public UpgradeShipSelection ShipSelection;

		public GameObject InventoryItemPrefab;
		

		/// <summary>
		/// Scaffolding and ConstructionAnim form the construction effect. They play "ship
		/// scaffolding up/down" and the "heal_pickup", "heal_idle" and "heal_fade" clips while an
		/// upgrade or repair runs.
		/// </summary>
		public GameObject ScaffoldingObj;
		public GameObject ConstructionAnim;

		public GameObject RootUI;

		/// <summary>
		/// Turned on when an upgrade or repair finishes or after repair-all, and turned off again
		/// after the longest particle lifetime under it.
		/// </summary>
		public GameObject Firework;

		public UIButtonClick ButtonShipInfo;

        public GameObject AllUnitsPanel;
        public GameObject AllUnitsBG;

        public GameObject ShipUpgradeParticles;

        #region ModelInfo

        [Header("Model Info")]
        public GameObject WaterObj;
		/// <summary>
		/// Update moves this camera toward the chosen view transform. Start also hands it to the
		/// ship ocean.
		/// </summary>
		public Camera ModelCamera;

		#endregion

		#region Unit Info

		[Header("Unit Info")]
		public GameObject UnitInfoRoot;

		public UILabel ShipLevelText;

		/// <summary>
		/// Localize indexes the first five entries by ParamTypes, so their order must follow that
		/// enum. Their starting local positions are captured into m_ParamPositions in Start.
		/// </summary>
		public InfoParam[] UnitParams;

		public UILabel UnitType;
		public TMPro.TextMeshPro UnitName;
		public UILabel UnitLevel;

		public TimerInfo TimerInfoObj;

		#endregion

		#region Upgrade Info

		[Header("Upgrade Panel")]
		public GameObject UpgradeButtonsRoot;

		/// <summary>
		/// Indexed by (int)UpgradeTypes everywhere, so the array order must follow the enum. On
		/// click, each button's TypeOfUpgrade tells the shared handler which part was chosen.
		/// </summary>
		public UIUpgradeButton[] UpgradeButtons;

		#endregion

		#region UpgradeSection
		[Header("Upgrade Section")]
		public GameObject UpgradeLevelSectionObj;

		public UIButtonClick NextUpgradeLvlBtn;
		public UIButtonClick PrewUpgradeLvlBtn;

		public UILabel LabelOfLvlUpgrade;
		public UILabel UpgradeName;

		#endregion

		#region UpgradeButton

		[Header("Upgrade Button")]
		public UIButtonClick UpgradeButtonMoney;

		public UILabel UpgradeMoneyCost;
		public UILabel UpgradeTimeCost;

		public GameObject RequiredItemsRoot;

		/// <summary>
		/// Filled from index 0 by SetRequieredItems, so it needs at least as many slots as the
		/// longest ItemsRequired list.
		/// </summary>
		public UIInventoryItem[] UIRequiredItems;

		public UILabel UpgradeTitle;

		#endregion

		#region ModelPositions
		[Header("Ship Model Positions")]
		public Transform DefaulthPosition;
		
		/// <summary>
		/// Camera targets for each upgradeable part of one ship type.
		/// </summary>
		[Serializable]
		public class UpgradeViewPositions
		{
			public Transform BodyUpgradePosition;
			public Transform CannonsUpgradePosition;
			public Transform SailUpgradePosition;
			public Transform PowderUpgradePosition;
		}

		/// <summary>
		/// Indexed by (int)ShipType of the selected model, so it needs one entry per ship type in
		/// enum order.
		/// </summary>
		public UpgradeViewPositions[] UpgradePositions;
		
		#endregion
		#region Repair Info

		[Header("Repair Section")]
		public UIButtonClick RepairButton;

		public UILabel RepairButtonText;
		public UILabel RepairTime;

		#endregion

		#region Sell Info

		[Header("Sell Selection")]
        public UIButtonClick SellButton;

		public UILabel SellButtonText;

		#endregion

		#region Repair All

		[Header("Repair Selection")]
		public UIButtonClick RepairAllButton;

		public UILabel RepairAllButtonText;


		#endregion
		#region Passive

		[Header("Passive skils")]
		public UISprite PassiveSkillIcon;

		public UILabel PassiveSkillName;

		#endregion
		#region Crystal Buy Button

		[Header("Finish Button")]
		public UIButtonClick FinishButtonCrystal;
		public UILabel FinistButtonText;

		#endregion

		#region CostumizeButton

		[Header("Costumize")]

		public UIButtonClick CustumizeButton;
        public UIButtonClick CloseCustomizeButton;
        public GameObject CloseCustomizeButtonRoot;
        public UILabel CloseCustomizeTitle;
        public UILabel CostumizeTitle;

		public GameObject DecalsPanel;
		
		public GameObject CustomizeColorsRoot;

		/// <summary>
		/// These controllers are added with AddComponent on the first transition to the customise
		/// view and reused on later ones.
		/// </summary>
		private UIWindowController m_AllUnitsWndCntr;
		private UIWindowController m_AllUnitsBGWndCntr;
		private UIWindowController m_InfoWndCntr;
		private UIWindowController m_UpgradeButtonsWndCntr;
		
		private UIWindowController m_DecalsWndCntr;
		private UIWindowController m_CollorsWndCtrl;
        /// <summary>
        /// True while a slide between the upgrade view and the customise view is running. It blocks
        /// a second transition from starting. The OnScreenAppeared handlers set it back to false
        /// when the incoming panels arrive.
        /// </summary>
        private bool m_IsShowHideInfo;

        public UIShipCustomize ShipCustomizerManager;
        #endregion

        #region UpgradingInfo

		/// <summary>
		/// Max means no upgrade part is selected. ClearUpgradeSelection restores it, and several
		/// methods skip work when it holds.
		/// </summary>
		Battle.BattleObjects.Ships.UpgradeTypes m_SelectedUpgrade = Battle.BattleObjects.Ships.UpgradeTypes.Max;
		/// <summary>
		/// Zero-based level currently previewed for m_SelectedUpgrade, shown to the player as level
		/// + 1. When it differs from the owned level from GetUpgradeLvl, the model and the
		/// parameter deltas show the preview.
		/// </summary>
		int m_SelectedLvlUpgrade;

		/// <summary>
		/// Table entry for the previewed level, set by SetUpgradeButtonAvailable. The gold click
		/// reads its GoldCost for the hero discount.
		/// </summary>
		Upgrade m_SelectedUpgradeInfo;

		UnitData m_SelectedUnitData;

		Ship m_SelectedUnit;

		/// <summary>
		/// One handler subscribed to ShipUpgrater.CurrentTimer.OnStep for either upgrade or repair
		/// labels. It is kept so it can be removed when another ship is selected or the window is
		/// destroyed.
		/// </summary>
		timer.Timer.TimeElapsedHandler m_UsedTimeStepHandler;

		
		#endregion


		#region MoveCamera

		/// <summary>
		/// While true, Update keeps easing ModelCamera toward m_DestPos and m_DestRotation.
		/// </summary>
		bool m_isMoveCamToDestPos = false;
		Vector3 m_DestPos = Vector3.zero;
		Quaternion m_DestRotation = Quaternion.identity;

		/// <summary>
		/// Each frame closes deltaTime * 3 of the remaining gap. At 60 fps that is about 5% per
		/// frame, so the motion slows as it nears the target.
		/// </summary>
		float m_CameraMoveSpeed = 3.0f;

		#endregion

		/// <summary>
		/// Created anew in every SelectUnit: UpgradeRepairShipParamInfo for heal ships,
		/// UpgradeShipParamInfo for all others.
		/// </summary>
		BaseParamInfo m_UnitInfo;

        #region Confirm

        public ConfirmScreen ConfirmFinishScreen
        {
            get{return m_ConfirmWnd; }
        }

        /// <summary>
        /// Last confirm screen made by CreateConfirmScreen. The upgrade, repair, repair-all and
        /// finish handlers return early while it is set, so no second confirmation or request
        /// starts on top of it.
        /// </summary>
        private ConfirmScreen m_ConfirmWnd;

        /// <summary>
        /// Sell window returned by IslandWindowsManager. HideConfirmScreen hides it together with
        /// the confirm screen.
        /// </summary>
        BaseWindow m_SellmWnd;

        #endregion

        #region Sell

        /// <summary>
        /// Sell price = BuildGoldCost * (0.2 + 0.032 * level). For example, cost 1000 at level 5
        /// gives 1000 * 0.36 = 360 gold.
        /// </summary>
        static float m_PercentSell = 0.2f;
        static float m_LevelPercentSell = 0.032f;

        #endregion

        public UnitData SelectedUnit { get { return m_SelectedUnitData; } }

		/// <summary>
		/// Original local positions of UnitParams, captured once in Start and passed to every
		/// SetUnitInfo call.
		/// </summary>
		Vector3[] m_ParamPositions;
		protected void Awake()
		{
			// Anchors are re-targeted here in Awake, before any Start runs, so they lay out
			// against the island UI camera.
			foreach (var anchor in Anchors)
			{
				anchor.uiCamera = IslandUIManager.Instance.cam;
				anchor.transform.localPosition = Vector3.zero;
			}
            Instance = this;
        }

		protected void Start()
		{
			// The main camera is kept so OnDestroy can turn it back on. While this window lives,
			// ModelCamera renders the ship.
			m_MainCamera = Camera.main;
			m_MainCamera.enabled = false;

			// Hides the island and blocks building buttons. OnDestroy reverses both.
			IslandManager.Instance.PlayerIsland.gameObject.SetActive(false);
			IslandUIManager.Instance.DisableInputForButtons = true;

			Localize();
			ShowUnitUpgradeInfo(false);

			UpgradeTitle.gameObject.SetActive(true);
			CostumizeTitle.gameObject.SetActive(false);

			FinishButtonCrystal.gameObject.SetActive(false);
			UpgradeButtonMoney.gameObject.SetActive(false);

			SetRepairButtonState(false);
			SetRepairAllButtonState(false);

			TimerInfoObj.gameObject.SetActive(false);

			// Handlers must be wired before any ship is selected, because SelectUnit can be called
			// as soon as the selection list is ready.
			SetupButtonHandlers();
			ClearUpgradeInfo();

			// Captured after Localize and ClearUpgradeInfo, while UnitParams are still at their
			// authored positions.
			m_ParamPositions = GetInitialParamsPos();

			// Case by case: if the player has ships and upgrades are hidden, the buttons are
			// hidden but unit info stays; if the player has no ships, both upgrade buttons and
			// unit info are hidden.
			if (GameSettings.Instance.Player.PlayerUnits.Count > 0)
			{
				if (Shipyard.Instance.HideUpgrades)
				{
					SetUpgradeButtonsState(false);
					foreach (var button in UpgradeButtons)
					{
						button.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				SetUpgradeButtonsState(false);
				UnitInfoRoot.SetActive(false);
			}
				
			// Switches the island ocean off and the ship ocean on, rendered by ModelCamera.
			// OnDestroy switches them back.
			IslandManager.Instance.IslandOcean.gameObject.SetActive(false);
            IslandManager.Instance.ShipOcean.cam = ModelCamera;
			
			IslandManager.Instance.ShipOcean.gameObject.SetActive(true);

			// The tooltip check is deferred to when this window is disabled, so the tip appears on
			// the island after the shipyard closes.
			if(TipManager.ShowPlaceShipToDefenceAfterShipRepair)
			{
				OnWindowDisabled += ShowPlaceShipToDefenceAfterShipRepair_OnWindowDisabled;
			}
		}

        private void InterstitialCachedHandler()
        {
        }

        /// <summary>
        /// Clears the external-display flag and records a successful ad show.
        /// </summary>
        private void InterstitialClosedHandler()
        {
            InformationWindowsManager.IsShowingExternal = false;
            analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.AdShowSuccess));
        }

        private void InterstitialClickedHandler()
        {
        }

        /// <summary>
        /// Flags that an external overlay is showing, so information windows know about it.
        /// </summary>
        private void InterstitialDisplayedHandler()
        {
            InformationWindowsManager.IsShowingExternal = true;
        }

        private void InterstitialFailedHandler()
        {
            if (InformationWindowsManager.IsShowingExternal)
            {
                InformationWindowsManager.IsShowingExternal = false;
            }
        }

        private void InterstitialDismissHandler()
        {
        }

        /// <summary>
        /// Allows display only while this window instance exists.
        /// </summary>
        private bool InterstitiaCanDisplayandler(object sender)
        {
            return Instance != null;
        }

        void ShowPlaceShipToDefenceAfterShipRepair_OnWindowDisabled(BaseWindow sender)
		{
            // Shows the tooltip only if TipManager still allows it at the moment this window is
            // disabled.
            if (TipManager.Instance.CanShowPlaceShipToDefenceToolTip())
			{
				TipManager.Instance.ShowPlaceShipToDefenceToolTip();
			}
		}

		// Update is called once per frame
		protected void Update()
		{
			if (m_isMoveCamToDestPos)
			{
				ModelCamera.transform.position = Vector3.Lerp(ModelCamera.transform.position, m_DestPos, Time.deltaTime*m_CameraMoveSpeed);
				ModelCamera.transform.rotation = Quaternion.Slerp(ModelCamera.transform.rotation, m_DestRotation, Time.deltaTime*m_CameraMoveSpeed);
				// Snaps the move off once within 0.01 units. Rotation stops updating at the same
				// moment.
				if (Vector3.Distance(ModelCamera.transform.position, m_DestPos) < 0.01f)
				{
					m_isMoveCamToDestPos = false;
				}
			}
		}

		void Localize()
		{
			ShipLevelText.text = LocalizationManager.GetText("ShipInfoLevelText");

			FinistButtonText.text = LocalizationManager.GetText("FinishButtonText");
			SellButtonText.text = LocalizationManager.GetText("SellShipButton");
			RepairAllButtonText.text = LocalizationManager.GetText("ButtonRepairAllText");

			CloseTitle.text = LocalizationManager.GetText("GoHomeSelectMissionButtonTitle");
            CloseCustomizeTitle.text = LocalizationManager.GetText("CustomizeShipsBack");

			UpgradeTitle.text = LocalizationManager.GetText("ShipUpgradeInfoTitle");
			CostumizeTitle.text = LocalizationManager.GetText("ShipCostumizeInfoTitle");

			// The key is built from the enum name, e.g. ParamTypes value 0 gives its name followed
			// by "ParamText".
			for(int i = 0; i < 5; i++)
			{
				UnitParams[i].Name.text = LocalizationManager.GetText(((ParamTypes)i).ToString() + "ParamText");
			}
		}

		/// <summary>
		/// Showing the level section also hides both panel titles. Hiding it leaves the titles as
		/// they are, so callers set them themselves.
		/// </summary>
		void ShowUnitUpgradeInfo(bool state)
		{
			UpgradeName.gameObject.SetActive(state);
			LabelOfLvlUpgrade.gameObject.SetActive(state);

			PrewUpgradeLvlBtn.gameObject.SetActive(state);
			NextUpgradeLvlBtn.gameObject.SetActive(state);

			if (state)
			{
				UpgradeTitle.gameObject.SetActive(false);
				CostumizeTitle.gameObject.SetActive(false);
			}
		}


		Vector3[] GetInitialParamsPos()
		{
			// One entry per UnitParams element, in the same order.
			Vector3[] returnPos = new Vector3[UnitParams.Length];
			for (int i = 0; i < returnPos.Length; i++)
			{
				returnPos[i] = UnitParams[i].transform.localPosition;
			}

			return returnPos;
		}
        
		
		void SetupButtonHandlers()
		{
			// All upgrade buttons share one handler. selectUpgradeButton_OnMouseUpClick tells them
			// apart by the sender's UIUpgradeButton.
			foreach (UIUpgradeButton button in UpgradeButtons)
			{
				button.ClickHandler.OnMouseUpClick += selectUpgradeButton_OnMouseUpClick;
			}

			NextUpgradeLvlBtn.OnMouseUpClick += NextUpgradeLvlBtn_OnMouseUpClick;
			PrewUpgradeLvlBtn.OnMouseUpClick += PrewUpgradeLvlBtn_OnMouseUpClick;

			UpgradeButtonMoney.OnMouseUpClick += UpgradeButtonGold_OnMouseUpClick;

			RepairButton.OnMouseUpClick += RepairButton_OnMouseUpClick;
			
			RepairAllButton.OnMouseUpClick += RepairAllButton_OnMouseUpClick;


			SellButton.OnMouseUpClick += SellButton_OnMouseUpClick;
			FinishButtonCrystal.OnMouseUpClick += FinishCrystalButton_OnMouseUpClick;

			WindowCloseButton.OnMouseUpClick += CloseWindowHandler;

			CloseCustomizeButton.OnMouseUpClick += CloseCustomizeButton_OnMouseUpClick;

			ButtonShipInfo.OnMouseUpClick += ButtonShipInfo_OnMouseUpClick;

			CustumizeButton.OnMouseUpClick += CustumizeButton_OnMouseUpClick;
		}

        private void CloseCustomizeButton_OnMouseUpClick(object sender)
        {
			ShowUpgradeInfo();
		}

		private void CustumizeButton_OnMouseUpClick(object sender)
		{
			ShowCustomizeInfo();
		}

		/// <summary>
		/// The description text key is the ship type name followed by "Shipyard". The close
		/// callback removes the top window.
		/// </summary>
		private void ButtonShipInfo_OnMouseUpClick(object sender)
		{
			IslandWindowsManager.Instance.ShowInfoWindowWithClose( 
				LocalizationManager.GetText("UnitDescriptionTitle"), 
				LocalizationManager.GetText( m_SelectedUnit.ShipType.ToString() + "Shipyard"),
				(val) =>
				{
					IslandWindowsManager.Instance.HideWindowOnTop();
				});
		}

        void UpgradeButtonGold_OnMouseUpClick(object sender)
        {
            // Blocks the request while a confirm screen is held, and also while the shipyard
            // reports it is occupied.
            if (m_ConfirmWnd != null)
                return;

            if (Shipyard.Instance.DisableActionWhenOcupied())
            {
                return;
            }

			// Same discount rule as the displayed price: table GoldCost minus the rounded hero
			// Economy share. For example, 500 gold with 0.1 economy gives 500 - 50 = 450.
			int cost = ShipUpgrater.GetUpgrade(m_SelectedUnit.ShipType, 
				m_SelectedUpgrade, m_SelectedLvlUpgrade).GoldCost -
				Mathf.RoundToInt(m_SelectedUpgradeInfo.GoldCost * 
				CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy));


			// The request is sent only when the warehouse check for that gold passes. If the
			// server still replies NoResources, OnUpgradeUnitRecived offers a crystal purchase.
			if (IslandManager.Instance.CheckWarehouseStateGold(cost, ResourceTypes.Gold))
			{
                GameSettings.Instance.Player.RequestUpgradeShip(OnUpgradeUnitRecived, m_SelectedUnitData.id, m_SelectedUpgrade.ToString(), ResourceTypes.Gold);
			}
        }

        void RepairButton_OnMouseUpClick(object sender)
        {
            if (m_ConfirmWnd != null)
                return;

            if (Shipyard.Instance.DisableActionWhenOcupied())
            {
                return;
            }

            // Gold repair of the selected ship. The server decides the outcome and
            // OnRepairUnitRecived handles it.
            GameSettings.Instance.Player.RequestRepairShip(OnRepairUnitRecived, m_SelectedUnitData.id, ResourceTypes.Gold);
        }

        private void RepairAllButton_OnMouseUpClick(object sender)
        {
            if (m_ConfirmWnd != null)
                return;

            if (Shipyard.Instance.DisableActionWhenOcupied())
            {
                return;
            }

            int goldPrice = 0;
            int repairingTime = 0;

            // Sums cost and time over every damaged ship that is not already repairing or queued
            // for repair.
            foreach (UnitData item in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                int delta = item.health - item.currentHealth;

                if (delta > 0 && item.status != UnitStatus.Repair && item.status != UnitStatus.OrderRepair)
                {
                    ShipBuilder.ShipParams param = ShipBuilder.GetShipParam(item.shipType);
                    // Repair time for one ship is its missing health divided by its
                    // RepairHealthPerSecond. For example, 100 missing at 2 per second adds 50
                    // seconds.
                    repairingTime += Mathf.RoundToInt(delta / param.RepairHealthPerSecond);

                    float percent = (float)(param.repairGoldPercentStep / 100.0f);

                    // Gold = base * (1 + step% * level) * missing fraction. For example, base 100,
                    // step 10 and level 3 give 130, and half health missing gives 65.
                    goldPrice += Mathf.RoundToInt((percent * item.level * param.RepairGoldBase + param.RepairGoldBase) * (1.0f - (float)item.currentHealth / (float)item.health));
                }
            }

            // Applies the hero Economy discount, then subtracts the gold the player already has,
            // clamped at 0. Only the shortfall is paid in crystals. For example, 300 total with
            // 0.1 economy is 270, and with 200 gold owned the shortfall is 70.
            goldPrice = Mathf.Max(goldPrice - Mathf.RoundToInt(goldPrice * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy))- GameSettings.Instance.Player.PlayerResources.Gold, 0);

            
            // Crystals cover the gold shortfall plus the whole repair time, and the price is never
            // below 1 crystal.
            int crystals = Mathf.Max(
				(goldPrice > 0 ? CurrencyConverter.ConvertGoldToCrystals(goldPrice):0) 
				+ CurrencyConverter.ConvertTimeToCrystals(repairingTime),1);

            // The label turns red when the player has fewer crystals than the price. The confirm
            // screen is shown in either case.
            if (crystals > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                RepairAllButtonText.color = Color.red;
            }
            else
            {
                RepairAllButtonText.color = Color.white;
            }

            ShowCrystalRepairAllShips(crystals);
        }

        void SellButton_OnMouseUpClick(object sender)
        {
            // Selling is refused when the ship count would not stay above the number of attack
            // units the Port upgrade allows, or when the selection list holds only one ship.
            if (GameSettings.Instance.Player.PlayerUnits.Count <= Port.Instance.CurrentUpgrade.AttackUnitsCount)
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.MinShipRequired);
                return;
            }

            if(UIShipManager.Instance.CellsList.Count == 1)
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.MinShipRequired);
                return;
            }

            // The price uses the static sell percentages. See m_PercentSell for a worked value.
            int goldAmount = Mathf.RoundToInt(ShipBuilder.GetShipParam(m_SelectedUnit.ShipType).BuildGoldCost * 
				(m_PercentSell + m_LevelPercentSell * m_SelectedUnit.Level));

			ShowSellScreen(goldAmount);
        }

        void FinishCrystalButton_OnMouseUpClick(object sender)
        {
            if (m_ConfirmWnd != null)
                return;

            // An upgrade is checked before a repair. The server converts the remaining seconds to
            // a crystal price, and OnConvertResToCrystalRecived shows it for confirmation.
            if (ShipUpgrater.Instance.isAnyShipUpgrading)
            {
                GameSettings.Instance.Player.RequestConvertResToCrystal(OnConvertResToCrystalRecived, ResourceTypes.Time, (int)ShipUpgrater.Instance.UpgradeTimeLeft.TotalSeconds);
            }
            else if (ShipUpgrater.Instance.isAnyShipRepairing)
            {
                GameSettings.Instance.Player.RequestConvertResToCrystal(OnConvertResToCrystalRecived, ResourceTypes.Time, (int)ShipUpgrater.Instance.RepairTimeLeft.TotalSeconds);
            }
        }

        void ButtonOkConfirmFinish_OnMouseUpClick(object sender)
        {
            // Finishes whichever timer is running, with the unit id ShipUpgrater holds, not the
            // ship currently on screen.
            if (ShipUpgrater.Instance.isAnyShipUpgrading)
            {
                GameSettings.Instance.Player.RequestFinishUpgradingShip(OnFinishUpgradingUnitRecived, ShipUpgrater.Instance.UpgradingUnitId);
            }
            else if (ShipUpgrater.Instance.isAnyShipRepairing)
            {
                GameSettings.Instance.Player.RequestFinishRepairingShip(OnFinishRepairingUnitRecived, ShipUpgrater.Instance.RepairingUnitId);
            }
        }

        void ButtonCloseConfirmFinish_OnMouseUpClick(object sender)
        {
            HideConfirmScreen();
        }

        void ConfirmBuyCrystalUpgrade_OnOkButtonPress(object sender)
        {
			// Repeats the upgrade request for the same ship and part, paying with crystals instead
			// of gold.
			GameSettings.Instance.Player.RequestUpgradeShip(OnUpgradeUnitRecived, m_SelectedUnitData.id, m_SelectedUpgrade.ToString(), ResourceTypes.Crystals);

            HideConfirmScreen();
        }
        
        protected void ConfirmBuyCrystalUpgrade_OnCancelPress(object sender)
        {
            HideConfirmScreen();
        }
        
        void ConfirmBuyCrystalRepair_OnOkButtonPress(object sender)
        {
            // Repeats the repair request for the selected ship, paying with crystals.
            GameSettings.Instance.Player.RequestRepairShip(OnRepairUnitRecived, m_SelectedUnitData.id, ResourceTypes.Crystals);

            HideConfirmScreen();
        }
        protected void ConfirmBuyCrystalRepair_OnCancelPress(object sender)
        {
            HideConfirmScreen();
        }
        
        void ConfirmRepairAllShips_OnOkButtonPress(object sender)
        {
            // Sends repair-all with false as its second argument. The reply goes to
            // OnRepairAllShipsRecived.
            GameSettings.Instance.Player.RequestRepairAllShips(OnRepairAllShipsRecived, false);

            HideConfirmScreen();
        }

        void ConfirmSell_OnOkButtonPress(object sender)
        {
            // Uses the model's ID, which SelectUnit initialised from the unit data id.
            GameSettings.Instance.Player.RequestSellShip(OnSellShipRecived, m_SelectedUnit.ID);

            HideConfirmScreen();
        }
        
        protected void ConfirmSell_OnCancelPress(object sender)
        {
            HideConfirmScreen();
        }
        protected void ConfirmRepairAllShips_OnCancelPress(object sender)
        {
            HideConfirmScreen();
        }

        void HideConfirmScreen()
        {
            if (m_ConfirmWnd != null)
            {
                // The buttons are disabled before Hide, so the closing screen cannot fire its
                // handlers again during its hide.
                m_ConfirmWnd.ButtonOk.enabled = false;
                m_ConfirmWnd.ButtonClose.enabled = false;
                m_ConfirmWnd.Hide();
            }
            if (m_SellmWnd != null)
            {
                m_SellmWnd.Hide();
            }

            // Every confirm path turned ship selection off when it opened, so it is turned back on
            // here.
            ShipSelection.EnableInput = true;
        }

        void m_ConfirmWnd_OnWindowDisabled(BaseWindow sender)
        {
            // Restores the resources bar only when the window being disabled is the current
            // confirm screen.
            if (sender == m_ConfirmWnd)
                IslandUIManager.Instance.EnableResourcesUI = true;
        }

		public void CloseWindowHandler(object sender)
		{
            // Refreshes every building's UI before hiding, so the island shows this session's
            // changes. OnDestroy repeats the same refresh.
            foreach (var item in IslandManager.Instance.BuildingsInScene.Values)
            {
                item.UpdateUI();
            }

            Hide();
		}

		#region Network recieVE

		void OnConvertResToCrystalRecived(SFSObject data)
		{
			// Selection input comes back on here. When the reply carries convertResult, the finish
			// confirmation then turns it off again.
			ShipSelection.EnableInput = true;
			if(data.ContainsKey("convertResult"))
			{
				ShowConfirmFinishScreen(data.GetInt("convertResult"));
			}
		}

		void OnUpgradeUnitRecived(SFSObject data)
		{
            // currency tells which purchase this reply answers. On failure, it chooses between
            // offering crystals (gold attempt) and the shop (crystal attempt).
            ResourceTypes currency = (ResourceTypes)data.GetInt("currency");

			if (!data.ContainsKey("NoResources"))
			{
                int shipId = data.GetInt("shipId");

				Battle.BattleObjects.Ships.UpgradeTypes upgradeType = (Battle.BattleObjects.Ships.UpgradeTypes)Enum.Parse(typeof(Battle.BattleObjects.Ships.UpgradeTypes), data.GetUtfString("upgradeType"));
				int upgradeLevel = data.GetInt("upgradeLevel");
				int leftSeconds = data.GetInt("leftSeconds");


				// Items spent on the upgrade are subtracted from the local inventory, with each
				// count clamped at 0 if the server spent more than is known locally.
				if (data.ContainsKey("items"))
				{
					InventoryItem[] items = InventoryItem.Parse(data.GetUtfString("items"));

					for (int i = 0; i < items.Length; i++)
					{
						InventoryItem item = GameSettings.Instance.Player.PlayerInventory.GetInventoryItem(items[i].ItemType);
						item.Count = Mathf.Max(item.Count - items[i].Count, 0);
					}
				}

                // Starts the timer and visuals before resources are updated, so the view switches
                // to progress mode straight away.
                GetUpgrade(leftSeconds, shipId, upgradeType, upgradeLevel);

                // Gold owned before the server value replaces it, used below to work out how much
                // gold the crystals bought.
                int goldCount = GameSettings.Instance.Player.PlayerResources.Gold;
                
                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");


                if (currency == ResourceTypes.Crystals)
                {
                    int oldCount =  GameSettings.Instance.Player.PlayerResources.CrystalMoney;

                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                    var unit = GameSettings.Instance.Player.PlayerUnits[shipId];

                    if (data.ContainsKey("items"))
                        analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                            AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipConstructionBuyGoldAndItem),
                            (oldCount - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(), unit.shipType.ToString());
                    else
                        analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), 
                            AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipConstructionBuyGold),
                            (oldCount - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(), unit.shipType.ToString());

					// Purchased gold is tracked as the discounted upgrade cost minus the gold the
					// player had. For example, a 450 cost with 300 owned records 150.
					int cost = ShipUpgrater.GetUpgrade(m_SelectedUnit.ShipType,
                        m_SelectedUpgrade, m_SelectedLvlUpgrade).GoldCost -
                        Mathf.RoundToInt(m_SelectedUpgradeInfo.GoldCost *
                        CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy));

					analytics.Analytics.TrackCurrencyAccrualAnalytics(cost - goldCount, "gold", analytics.Analytics.AccuralTypes.Purchased);
				}

                IslandUIManager.Instance.UpdateUIResources();

				// Schedules a local notification for the end of the upgrade, leftSeconds from now,
				// keyed by ship id.
				localnotifications.LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.EndShipUpgrading, string.Empty, m_SelectedUnit.ShipType.ToString(), leftSeconds, shipId);
			}
			else if (currency == ResourceTypes.Gold)
			{
                // A failed gold upgrade lists the items still to buy, if the server sent any, and
                // whether gold is short. ShowCrystalBuyScreenUpgrade chooses its layout from
                // these.
                InventoryItem[] items = null;

                if(data.ContainsKey("itemsNeedBuy"))
                {
                    string itemsRequired = data.GetUtfString("itemsNeedBuy");
                    items = InventoryItem.Parse(itemsRequired);
                }
                ShowCrystalBuyScreenUpgrade(data.GetInt("crystalsCost"),
                    data.GetBool("goldRequired"), items);
			}
			else if (currency == ResourceTypes.Crystals)
			{
                // A failed crystal upgrade opens the treasure window, with no further data passed.
                IslandUIManager.Instance.ShowTreasure(null, null);
			}
		}

		void OnFinishUpgradingUnitRecived(SFSObject data)
		{
			if (!data.ContainsKey("NoResources"))
			{
                int prevCount = GameSettings.Instance.Player.PlayerResources.CrystalMoney;

                // The crystal count from the server replaces the local one. The difference to
                // prevCount is reported as crystals spent on the speed-up.
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
				
                int shipId = data.GetInt("shipId");

				var unit = GameSettings.Instance.Player.GetUnit(shipId);

                analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                    AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipConstructionSpeedUp),
                    (prevCount - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(), 
                    unit.shipType.ToString());

                IslandUIManager.Instance.UpdateUIResources();

				// ShipUpgrater receives the whole reply to finish the upgrade. Through
				// UpgradeComplete, this window then tears down its own progress view.
				ShipUpgrater.Instance.UpgradeComplete(data);
			}
			else
			{
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
			}
		}

		void OnRepairUnitRecived(SFSObject data)
		{
            ResourceTypes currency = (ResourceTypes)data.GetInt("currency");

            if (!data.ContainsKey("NoResources"))
			{
                int shipId = data.GetInt("shipId");
				int leftSeconds = data.GetInt("leftSeconds");

				// Starts the repair timer and visuals first. The resources from the reply are
				// applied after that.
				GetRepair(leftSeconds, shipId);
                
				GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");


                if (currency == ResourceTypes.Crystals)
                {
                    int oldCount = GameSettings.Instance.Player.PlayerResources.CrystalMoney;

                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                    analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                        AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipRepairBuyGold),
                        GameSettings.Instance.Player.PlayerUnits[shipId].shipType.ToString(),
                        (oldCount - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(), 
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());

                    // Recomputes this ship's gold repair price the same way SelectUnit does. The
                    // part above the gold the player had is reported as gold bought with crystals.
                    var unit = GameSettings.Instance.Player.GetUnit(shipId);
                    var param = ShipBuilder.GetShipParam(unit.shipType);

                    int delta = unit.health - unit.currentHealth;
                    int repairTime = Mathf.RoundToInt(delta / param.RepairHealthPerSecond);

                    float percent = (float)(param.repairGoldPercentStep / 100.0f);

                    int gold = Mathf.RoundToInt((percent * unit.level *
                            param.RepairGoldBase + param.RepairGoldBase) *
                            (1.0f - (float)unit.currentHealth / (float)unit.health));
                    
                    gold -= Mathf.RoundToInt(gold * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy));

                    analytics.Analytics.TrackCurrencyAccrualAnalytics(gold - GameSettings.Instance.Player.PlayerResources.Gold, "gold", analytics.Analytics.AccuralTypes.Purchased);
				}

                IslandUIManager.Instance.UpdateUIResources();

				// Schedules a local notification for the end of the repair, keyed by ship id.
				localnotifications.LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.EndShipReparing, string.Empty, string.Empty, leftSeconds, shipId);
			}
			else if (currency == ResourceTypes.Gold)
			{
                
                // A failed gold repair offers the crystal price from the server. A failed crystal
                // repair opens the no-resources window instead.
                ShowCrystalBuyScreenRepair(data.GetInt("crystalsCost"));
			}
			else if (currency == ResourceTypes.Crystals)
			{
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
			}
		}

		void OnRepairAllShipsRecived(SFSObject data)
		{
            // The confirm screen is closed before the result is read, whether the repair-all
            // succeeded or not.
            HideConfirmScreen();

            if (!data.ContainsKey("NoResources"))
            {
                DefenceUnitPlacer.Instance.RepairAllShipsPlayAnimation();

                foreach (var unitData in GameSettings.Instance.Player.PlayerUnits.Values)
                {
                    // Every ship except those with OrderRepair status is set to full health
                    // locally, matching what the server applied.
                    if (unitData.status != UnitStatus.OrderRepair)
                    {
                        unitData.currentHealth = unitData.health;
                    }
                }

                int oldCount = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");

                IslandUIManager.Instance.UpdateUIResources();
				
				analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), 
                    AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipRepairAll),
                    (oldCount - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());

                // Reloads defence placement and unit params so the new health values show, then
                // refreshes the selection list views.
                DefenceUnitPlacer.Instance.LoadUnits();
				m_UnitInfo.SetUnitInfo(UnitParams, m_ParamPositions, m_SelectedUnitData);

				ShipSelection.UpdateViewDatas();

                if (!UpgradeButtonsRoot.activeSelf)
                {
                    SetUpgradeButtonsState(true);
                }

                SetRepairButtonState(false);
                SetRepairAllButtonState(false);

                SetUpgradeButtonsState(true);

				// The firework turns itself off after the longest particle lifetime found under
				// it.
				Firework.SetActive(true);
				StartCoroutine(DisableFireworkEffect(Utils.GetMaxParticleLifeTime(Firework.transform)));
            }
            else
            {
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
		}

        void OnSellShipRecived(SFSObject data)
        {
            // An Error reply is only logged. Nothing local changes.
            if (data.ContainsKey("Error"))
            {
                Debug.Log(data.GetDump());
            }
            else
            {
                int id = data.GetInt("shipId");

                var unitData = GameSettings.Instance.Player.GetUnit(id);
                // The defence flag is read before RemoveUnit, because the unit entry is gone after
                // that call.
                bool isDefence = unitData.isDefence;

                // Frees the ship's name in ShipNames.BusyNames so it can be given to another ship.
                ShipNames.BusyNames.Remove(unitData.unitName);

                GameSettings.Instance.Player.RemoveUnit(id);
                
                if (isDefence)
                {
                    DefenceUnitPlacer.Instance.LoadUnits();
                }

                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");

                IslandUIManager.Instance.UpdateUIResources();

                // The selection list rebuilds from the units that remain.
                ShipSelection.UpdateUnits();
            }
        }

        void OnFinishRepairingUnitRecived(SFSObject data)
        {
            if (!data.ContainsKey("NoResources"))
            {
                int prevCount = GameSettings.Instance.Player.PlayerResources.CrystalMoney;

                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                int shipId = data.GetInt("shipId");

                // Used only to label the analytics event with the ship type.
                var unit = GameSettings.Instance.Player.GetUnit(shipId);

                analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                    AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipRepairSpeedUp),
                    (prevCount - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(), 
                    unit.shipType.ToString());

                IslandUIManager.Instance.UpdateUIResources();

                // ShipUpgrater completes the repair, which calls back into RepairComplete for the
                // on-screen state.
                ShipUpgrater.Instance.RepairComplete(data);
            }
            else
            {
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
        }

		#endregion

		void GetUpgrade(int leftSeconds, int shipId, Battle.BattleObjects.Ships.UpgradeTypes upgradeType, int upgradeLevel)
		{
			// The upgrade is registered with ShipUpgrater even if no model is loaded. The view is
			// then updated only when a ship is on screen.
			ShipUpgrater.Instance.Upgrade(leftSeconds, shipId, upgradeType, upgradeLevel);

			if (m_SelectedUnit == null)
				return;

			// Sets the part to the owned level first. ShowUpgradeProgress below then switches it
			// to the level being built.
			SetModelUpgrade(upgradeType, GetUpgradeLvl(upgradeType));

			ShowUpgradeProgress(upgradeType, upgradeLevel);

			ClearUpgradeButtonSelection();
			ClearUpgradeInfo();
			SetRepairButtonState(false);
			SetRepairAllButtonState(false);

			UpgradeTitle.gameObject.SetActive(true);
			CostumizeTitle.gameObject.SetActive(false);


			ShowStartConstructionEffect();
			AudioManager.Instance.Play(AudioManager.Instance.ShipConstructionStart);
		}

		void GetRepair(int leftSeconds, int shipId)
		{
			// Like GetUpgrade, the repair timer starts regardless of whether a model is on screen.
			ShipUpgrater.Instance.Repair(leftSeconds, shipId);

			if (m_SelectedUnit == null)
				return;

			ShowRepairProgress(m_SelectedUnitData);
			SetRepairButtonState(false);
			SetRepairAllButtonState(false);

			ShowStartConstructionEffect();
			AudioManager.Instance.Play(AudioManager.Instance.ShipConstructionStart);

			// If an upgrade preview was open, the model goes back to the owned level and the
			// preview UI is cleared, because upgrading is locked during repair.
			if (m_SelectedUpgrade != Battle.BattleObjects.Ships.UpgradeTypes.Max)
			{
				SetModelUpgrade(m_SelectedUpgrade, GetUpgradeLvl(m_SelectedUpgrade));
				ClearUpgradeSelection();
				ClearUpgradeButtonSelection();
				ClearUpgradeInfo();
			}
		}

		#region ButtonHandlers

		void NextUpgradeLvlBtn_OnMouseUpClick(object sender)
		{
			// The next and previous buttons are shown only when that move is allowed, so
			// SelectUpgrade gets a valid level.
			SelectUpgrade(m_SelectedLvlUpgrade + 1);
		}

		void PrewUpgradeLvlBtn_OnMouseUpClick(object sender)
		{
			SelectUpgrade(m_SelectedLvlUpgrade - 1);
		}
		
		void selectUpgradeButton_OnMouseUpClick(object sender)
		{
			// Sell is hidden while an upgrade part is selected.
			SetSellButtonState(false);

			UIButtonClick button = (UIButtonClick)sender;
			
			Battle.BattleObjects.Ships.UpgradeTypes type = button.GetComponent<UIUpgradeButton>().TypeOfUpgrade;

			// Clicking the part that is already selected does nothing.
			if (type != m_SelectedUpgrade)
			{
				// Switching parts resets the previous part's model to its owned level if a preview
				// was shown, and restores its button colour.
				if (m_SelectedUpgrade != Battle.BattleObjects.Ships.UpgradeTypes.Max)
				{
					int lvl = GetUpgradeLvl(m_SelectedUpgrade);
					if (m_SelectedLvlUpgrade != lvl)
					{
						SetModelUpgrade(m_SelectedUpgrade, lvl);
					}

					ClearUpgradeSelection();
				}

				// Highlights the clicked button, found by its upgrade type used as an index.
				UpgradeButtons[(int)type].BGIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.ShipUpgradeSelected);

				int selectLvl = 0;

				switch (type)
				{
					case Battle.BattleObjects.Ships.UpgradeTypes.Body:
						selectLvl = m_SelectedUnitData.bodyUpgradeLvl;
						MoveCameraToPosition(UpgradePositions[(int)m_SelectedUnit.ShipType].
							BodyUpgradePosition);
						break;
					case Battle.BattleObjects.Ships.UpgradeTypes.Cannons:
						selectLvl = m_SelectedUnitData.cannonsUpgradeLvl;
						MoveCameraToPosition(UpgradePositions[(int)m_SelectedUnit.ShipType].
							CannonsUpgradePosition);
						break;
					case Battle.BattleObjects.Ships.UpgradeTypes.Sail:
						selectLvl = m_SelectedUnitData.sailUpgradeLvl;
						MoveCameraToPosition(UpgradePositions[(int)m_SelectedUnit.ShipType].
							SailUpgradePosition);
						break;
					case Battle.BattleObjects.Ships.UpgradeTypes.GunPowder:
						selectLvl = m_SelectedUnitData.powderUpgradeLvl;
						MoveCameraToPosition(UpgradePositions[(int)m_SelectedUnit.ShipType].
							PowderUpgradePosition);
						break;
					case Battle.BattleObjects.Ships.UpgradeTypes.HealPower:
						selectLvl = m_SelectedUnitData.healPowerUpgradeLvl;
						MoveCameraToPosition(UpgradePositions[(int)m_SelectedUnit.ShipType].PowderUpgradePosition);
						break;
				}

				// m_SelectedLvlUpgrade starts at the owned level, so the SelectUpgrade call below
				// sees a difference only when a higher level was chosen.
				m_SelectedLvlUpgrade = selectLvl;

				m_SelectedUpgrade = type;

				// Moves to the next level when that level exists. For example, owned level 2 with
				// a maximum of 5 previews 3, while owned level 4 stays at 4 because level 5 is out
				// of range.
				while (NextUpgradeAvailable(selectLvl, type))
				{
					selectLvl++;
				}

				SelectUpgrade(selectLvl);
			}
		}

		#endregion

		#region ModelView

		void ClearSelectedUnit(UnitData newSelectedUnit)
		{
			// Nothing to tear down when no model exists yet, as on the first selection.
			if (m_SelectedUnit != null)
			{
				ClearUpgradeSelection();
				ClearUpgradeButtonSelection();
				ClearUpgradeInfo();

				UpgradeTitle.gameObject.SetActive(true);
				CostumizeTitle.gameObject.SetActive(false);

				// Removes the step handler from the shared timer. The construction effect is torn
				// down only if the newly selected ship is not also upgrading, so the effect keeps
				// running between two such ships.
				if (m_SelectedUnitData.status == UnitStatus.Upgrade)
				{
					timer.Timer t = ShipUpgrater.Instance.CurrentTimer;
					t.OnStep -= m_UsedTimeStepHandler;

					if (newSelectedUnit.status != UnitStatus.Upgrade)
					{
						ClearUpgradeProgress();
						DisableConstructionEffect();
					}
				}

				// Same handling for a damaged ship under repair.
				if (NeedRepair(m_SelectedUnitData) && m_SelectedUnitData.status == UnitStatus.Repair)
				{
					timer.Timer t = ShipUpgrater.Instance.CurrentTimer;
					t.OnStep -= m_UsedTimeStepHandler;

					if (newSelectedUnit.status != UnitStatus.Repair)
					{
						ClearRepairProgress();
						DisableConstructionEffect();
					}
				}
				

				// Destroys the old model. SelectUnit instantiates a new one right after.
				Destroy(m_SelectedUnit.gameObject);
			}
		}
		
		bool NeedRepair(UnitData unitData)
		{
			// A ship needs repair when its current health is below its maximum health, and only
			// then.
			if (unitData.currentHealth < unitData.health)
			{
				return true;
			}

			return false;
		}

		void SetModelUpgrade(Battle.BattleObjects.Ships.UpgradeTypes upgradeType, int lvl)
		{
			// The returned object is the part attached for that level. For sails, its renderer
			// material becomes the ship's sail material.
			GameObject upgradeObj = m_SelectedUnit.SetUpgrade(upgradeType, lvl);
			// Re-applies layer 13 to the whole model so newly attached parts match the rest of it.
			Utils.SetLayerRecursively(m_SelectedUnit.gameObject, 13);

			if (upgradeType == Battle.BattleObjects.Ships.UpgradeTypes.Sail)
			{
                ShipSailsPlacement sailPlacement = upgradeObj.GetComponent<ShipSailsPlacement>();
				m_SelectedUnit.SetSailMaterial(sailPlacement.SailsRenderer.material);
				// A new sail object would lose the decal and colours, so the saved customisation
				// is reapplied.
				SetCustomizeParams(m_SelectedUnit);
			}
		}

		void ShowUpgradeProgress(Battle.BattleObjects.Ships.UpgradeTypes upgradedType, int upgradeLevel)
		{
			timer.Timer t = ShipUpgrater.Instance.CurrentTimer;
			// Replaces the stored handler. Callers must have unsubscribed any earlier one, as
			// ClearSelectedUnit does.
			m_UsedTimeStepHandler = new timer.Timer.TimeElapsedHandler(timer_OnUpdateUpgradeInfoStep);
			t.OnStep += m_UsedTimeStepHandler;
			SetModelUpgrade(upgradedType, upgradeLevel);
			UpgradeButtons[(int)upgradedType].BGIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.ShipUpgradeSelected);
			m_SelectedUpgrade = upgradedType;

			// During an upgrade, the part buttons stay visible but their colliders ignore clicks,
			// and customise and sell are hidden.
			SetUpgradeButtonEnabledState(false);
			SetCustomizeButtonState(false);
			SetSellButtonState(false);

			TimerInfoObj.gameObject.SetActive(true);
			TimerInfoObj.Text.text = LocalizationManager.GetText("UpgradingInfo");

			UpdateUpgradeProgressInfo();

			FinishButtonCrystal.gameObject.SetActive(true);
		}

		void ClearUpgradeProgress()
		{
			// Unlocks the part buttons and hides the timer and finish button. Repair uses the same
			// teardown.
			SetUpgradeButtonEnabledState(true);

			TimerInfoObj.gameObject.SetActive(false);

			FinishButtonCrystal.gameObject.SetActive(false);
		}

		void ShowRepairProgress(UnitData unitData)
		{
			timer.Timer t = ShipUpgrater.Instance.CurrentTimer;
			// Same timer subscription as for upgrades, but the label shows repair time.
			m_UsedTimeStepHandler = new timer.Timer.TimeElapsedHandler(timer_OnUpdateRepairInfoStep);
			t.OnStep += m_UsedTimeStepHandler;

			SetUpgradeButtonEnabledState(false);
			SetCustomizeButtonState(false);
			
			TimerInfoObj.gameObject.SetActive(true);
			TimerInfoObj.Text.text = LocalizationManager.GetText("RepairingInfo");

			UpdateRepairProgressInfo();

			FinishButtonCrystal.gameObject.SetActive(true);
		}
		void ClearRepairProgress()
		{
			ClearUpgradeProgress();
		}

		void timer_OnUpdateUpgradeInfoStep(timer.Timer sender)
		{
			UpdateUpgradeProgressInfo();
		}
		void timer_OnUpdateRepairInfoStep(timer.Timer sender)
		{
			UpdateRepairProgressInfo();
		}

		void UpdateUpgradeProgressInfo()
		{
			// Shows ShipUpgrater's remaining upgrade time as TimeSpan text, updated on each timer
			// step.
			TimerInfoObj.TimerText.text = ShipUpgrater.Instance.UpgradeTimeLeft.ToString();
		}

		void UpdateRepairProgressInfo()
		{
			TimerInfoObj.TimerText.text = ShipUpgrater.Instance.RepairTimeLeft.ToString();
		}

		void SetUpgradeInfo(Battle.BattleObjects.Ships.UpgradeTypes upgradeType)
		{
			int lvl = GetUpgradeLvl(upgradeType);

			// Parameter deltas are shown only when the previewed level differs from the owned one.
			if (lvl != m_SelectedLvlUpgrade)
			{
				m_UnitInfo.SetUpgradeUnitInfo(UnitParams, upgradeType, m_SelectedUnitData, lvl, m_SelectedLvlUpgrade);
			}
		}

		void ClearUpgradeInfo()
		{
			foreach (var item in UnitParams)
			{
				// Entries without an UpgradeValue label are skipped.
				if (item.UpgradeValue != null)
				{
					item.UpgradeValue.text = string.Empty;
				}
			}
		}

		void SelectUpgrade(int lvl)
		{
			// Displays the zero-based level plus one. For example, level 0 shows as 1.
			LabelOfLvlUpgrade.text = string.Format("{0} {1}", LocalizationManager.GetText("ShipLevelText"), (lvl + 1));
			UpgradeName.text = LocalizationManager.GetText(m_SelectedUpgrade.ToString());

			ShowUnitUpgradeInfo(true);
			SetNextLvlButtonAvailable(lvl);
			SetPrewLvlButtonAvailable(lvl);

			SetUpgradeButtonAvailable(lvl);
			// Old deltas are cleared first. SetUpgradeInfo fills new ones only when the level
			// actually changes.
			ClearUpgradeInfo();

			if (m_SelectedLvlUpgrade != lvl)
			{
				SetModelUpgrade(m_SelectedUpgrade, lvl);
				m_SelectedLvlUpgrade = lvl;
				SetUpgradeInfo(m_SelectedUpgrade);
			}
		}

		bool NextUpgradeAvailable(int lvl, Battle.BattleObjects.Ships.UpgradeTypes upgradeType)
		{
			int nextLvl = lvl + 1;

			// The next level must be below the table maximum and at most one above the owned
			// level. For example, with owned 2 and maximum 5, next 3 is allowed but next 4 is not.
			if (nextLvl >= ShipUpgrater.GetMaxUpgradeLvl(m_SelectedUnit.ShipType, upgradeType))
				return false;

			if (nextLvl > GetUpgradeLvl(upgradeType) + 1)
				return false;

			return true;
		}

		bool PrewUpgradeAvailable(int lvl)
		{
			// The previous button is hidden at level 0 and only then.
			if (lvl == 0)
				return false;

			return true;
		}

		int GetUpgradeLvl(Battle.BattleObjects.Ships.UpgradeTypes unpgradeType)
		{
			// Any type not listed, including the Max sentinel, reads as level 0.
			int selectLvl = 0;

			switch (unpgradeType)
			{
				case Battle.BattleObjects.Ships.UpgradeTypes.Body:
					selectLvl = m_SelectedUnitData.bodyUpgradeLvl;
					break;
				case Battle.BattleObjects.Ships.UpgradeTypes.Cannons:
					selectLvl = m_SelectedUnitData.cannonsUpgradeLvl;
					break;
				case Battle.BattleObjects.Ships.UpgradeTypes.Sail:
					selectLvl = m_SelectedUnitData.sailUpgradeLvl;
					break;
				case Battle.BattleObjects.Ships.UpgradeTypes.GunPowder:
					selectLvl = m_SelectedUnitData.powderUpgradeLvl;
					break;
				case Battle.BattleObjects.Ships.UpgradeTypes.HealPower:
					selectLvl = m_SelectedUnitData.healPowerUpgradeLvl;
					break;
			}

			return selectLvl;
		}

		void SetNextLvlButtonAvailable(int selectedLvl)
		{
			if (NextUpgradeAvailable(selectedLvl, m_SelectedUpgrade))
			{
				NextUpgradeLvlBtn.gameObject.SetActive(true);
			}
			else if (NextUpgradeLvlBtn.gameObject.activeSelf)
			{
				NextUpgradeLvlBtn.gameObject.SetActive(false);
			}
		}

		void SetPrewLvlButtonAvailable(int selectedLvl)
		{
			if (PrewUpgradeAvailable(selectedLvl))
			{
				PrewUpgradeLvlBtn.gameObject.SetActive(true);
			}
			else if (PrewUpgradeLvlBtn.gameObject.activeSelf)
			{
				PrewUpgradeLvlBtn.gameObject.SetActive(false);
			}
		}

		void SetUpgradeButtonAvailable(int selectedLvl)
		{
			// The price and buy button show only for a level above the one owned. Otherwise the
			// button and item row are hidden, if shown.
			if (GetUpgradeLvl(m_SelectedUpgrade) < selectedLvl)
			{
				UpgradeButtonMoney.gameObject.SetActive(true);

				m_SelectedUpgradeInfo = ShipUpgrater.GetUpgrade(m_SelectedUnit.ShipType, m_SelectedUpgrade, selectedLvl);
				
				// UpgradeSeconds becomes a TimeSpan for display. For example, 3661 seconds shows
				// as 01:01:01.
				var timeSpan = new TimeSpan(0, 0, m_SelectedUpgradeInfo.UpgradeSeconds);

				// Cost after the hero Economy discount. It turns red below when the player's gold
				// is less than that.
				int cost = m_SelectedUpgradeInfo.GoldCost -
					Mathf.RoundToInt(m_SelectedUpgradeInfo.GoldCost *
					CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy));

				UpgradeMoneyCost.text = cost.ToString();
				UpgradeTimeCost.text = timeSpan.ToString();
                
                PlayerData player = GameSettings.Instance.Player;

                if ((player.PlayerResources.Gold >= cost))
				{
					UpgradeMoneyCost.color = Color.white;
				}
				else
				{
					UpgradeMoneyCost.color = Color.red;

				}

				SetRequieredItems(m_SelectedUpgradeInfo.ItemsRequired);
			}
			else if (UpgradeButtonMoney.gameObject.activeSelf)
			{
				UpgradeButtonMoney.gameObject.SetActive(false);

                RequiredItemsRoot.SetActive(false);
            }
		}

        private void SetRequieredItems(BaseInventoryItem[] items)
        {
            // A null or empty list hides the whole row.
            if(items == null || items.Length == 0)
            {
                RequiredItemsRoot.SetActive(false);
                return;
            }

            PlayerData player = GameSettings.Instance.Player;

            int i;

            for (i = 0; i < items.Length; i++)
            {
                var inventoryItem = player.PlayerInventory.GetInventoryItem(items[i].ItemType);

                UIInventoryItem item = UIRequiredItems[i];

                item.ItemIcon.spriteName = items[i].ItemType.ToString();
                item.ItemIcon.SetDimensions(120, 120);
                // Shows owned count over required count, for example "3/5". RequireItem is set
                // when owned is less than required.
                item.ItemCount.text = string.Format("{0}/{1}", inventoryItem.Count, items[i].Count);
                item.ItemRef = inventoryItem;
                item.RequireItem = inventoryItem.Count < items[i].Count;
                item.ShowCollection = true;

                item.gameObject.SetActive(true);
            }

            // Slots past the required list are hidden, so leftovers from an earlier level do not
            // stay visible.
            for (; i < UIRequiredItems.Length; i++)
            {
                UIRequiredItems[i].gameObject.SetActive(false);
            }

            RequiredItemsRoot.SetActive(true);
        }

		void ClearUpgradeSelection()
		{
			if (m_SelectedUpgrade != Battle.BattleObjects.Ships.UpgradeTypes.Max)
			{
				// Restores the unselected colour on the previous part's button, when one was
				// selected.
				UpgradeButtons[(int)m_SelectedUpgrade].BGIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.ShipUpgradeUnselected);
			}

			m_SelectedUpgrade = Battle.BattleObjects.Ships.UpgradeTypes.Max;
		}
		void ClearUpgradeButtonSelection()
		{
			// Sends the camera back to its default view and hides the level section, buy button
			// and item row. The selected type itself is left to ClearUpgradeSelection.
			MoveCameraToPosition(DefaulthPosition);
			ShowUnitUpgradeInfo(false);
			UpgradeButtonMoney.gameObject.SetActive(false);

			RequiredItemsRoot.gameObject.SetActive(false);
		}


		void SetUpgradeButtonEnabledState(bool state)
		{
			foreach (var item in UpgradeButtons)
			{
				// Toggles only colliders, so the buttons stay visible but ignore clicks.
				// SetUpgradeButtonsState shows or hides the whole row instead.
				item.GetComponent<Collider>().enabled = state;
			}
		}
		void SetUpgradeButtonsState(bool state)
		{
			UpgradeButtonsRoot.SetActive(state);
		}
		void SetRepairButtonState(bool state)
		{
			RepairButton.gameObject.SetActive(state);
		}

		void SetSellButtonState(bool state)
		{
			SellButton.gameObject.SetActive(state);
		}
		
		void SetRepairAllButtonState(bool state)
		{
			RepairAllButton.gameObject.SetActive(state);
		}
		
		void SetCustomizeButtonState(bool state)
		{
			CustumizeButton.gameObject.SetActive(state);
		}
		
		void MoveCameraToPosition(Transform destPos)
		{
			// Only stores the target. Update performs the eased move on later frames.
			m_DestPos = destPos.transform.position;
			m_DestRotation = destPos.transform.rotation;
			m_isMoveCamToDestPos = true;
		}

        #endregion

        #region ConfirmWindow

        void ShowConfirmFinishScreen(int crystal)
		{
			// Ship selection is blocked while the confirm screen is open. HideConfirmScreen turns
			// it back on.
			ShipSelection.EnableInput = false;

			// A zero price shows the localised "FreeTitle" text instead of a number.
			m_ConfirmWnd  = CreateConfirmScreen(ConfirmScreenPrefab, ResourceTypes.Crystals,
				LocalizationManager.GetText("FinishConfirmTitle"),
				LocalizationManager.GetText("FinishConfirmText"),
				crystal > 0 ? crystal.ToString() : LocalizationManager.GetText("FreeTitle"),
				ButtonOkConfirmFinish_OnMouseUpClick,
				ButtonCloseConfirmFinish_OnMouseUpClick);
			m_ConfirmWnd.Show();
		}

        private void ShowCrystalBuyScreenUpgrade(int crystals, bool goldReq, BaseInventoryItem[] reqItems)
        {
            ShipSelection.EnableInput = false;

            string description = string.Empty;

            // With gold and items missing, or items only, the item layout is used. With gold only,
            // the plain layout is used.
            bool hasRequiredItems = reqItems != null && reqItems.Length > 0;

            if (goldReq && hasRequiredItems)
            {
                description = LocalizationManager.GetText("CrystalDescritionGoldItems") +
                     LocalizationManager.GetText("CrystalDescritionMoneyItemsEnd");
                
                m_ConfirmWnd = CreateConfirmScreen(ConfirmScreenItemsPrefab, ResourceTypes.Crystals,
                LocalizationManager.GetText("CrystalTitle"),
                description,
                crystals.ToString(),
                ConfirmBuyCrystalUpgrade_OnOkButtonPress,
                ConfirmBuyCrystalUpgrade_OnCancelPress);

                var confirmWnd = m_ConfirmWnd as ConfirmScreenWithItems;

                confirmWnd.Description.text = LocalizationManager.GetText("WantToBuy");

                
                int i = 0;
                float itemPosition = 0;
                if (reqItems != null)
                {
                    // Centres the item row. For example, with 120-wide icons and 3 items, x starts
                    // at 120 * -0.55 * 2 = -132 and steps by 130, giving -132, -2 and 128.
                    itemPosition = confirmWnd.ItemsObjs[0].ItemIcon.localSize.x * -0.55f * (reqItems.Length - 1);

                }

                if (reqItems != null && reqItems.Length > 0)
                {
                    for (; i < reqItems.Length; i++)
                    {
                        UIInventoryItem itemObj = confirmWnd.ItemsObjs[i];

                        itemObj.transform.localPosition = new Vector3(itemPosition, itemObj.transform.localPosition.y, itemObj.transform.localPosition.z);
                        itemObj.gameObject.SetActive(true);

                        itemObj.ItemIcon.spriteName = reqItems[i].ItemType.ToString();
                        itemObj.ItemIcon.SetDimensions(120, 120);
                        itemObj.ItemCount.text = reqItems[i].Count.ToString();

                        itemPosition += itemObj.ItemIcon.localSize.x + 10;
                    }
                }

                // Unused item slots on the prefab are hidden.
                for (; i < confirmWnd.ItemsObjs.Length; i++)
                {
                    confirmWnd.ItemsObjs[i].gameObject.SetActive(false);
                }
            }
            else if (goldReq)
            {
                // The gold-only offer puts the question in the description text after two line
                // breaks.
                description = LocalizationManager.GetText("CrystalDescritionGold") + "\n\n" + LocalizationManager.GetText("WantToBuy");

                m_ConfirmWnd = CreateConfirmScreen(ConfirmScreenPrefab, ResourceTypes.Crystals,
                LocalizationManager.GetText("CrystalTitle"),
                description,
                crystals.ToString(),
                ConfirmBuyCrystalUpgrade_OnOkButtonPress,
                ConfirmBuyCrystalUpgrade_OnCancelPress);
            }
            else if (hasRequiredItems)
            {
                description = LocalizationManager.GetText("CrystalDescritionItems");

                m_ConfirmWnd = CreateConfirmScreen(ConfirmScreenItemsPrefab, ResourceTypes.Crystals,
                LocalizationManager.GetText("CrystalTitle"),
                description,
                crystals.ToString(),
                ConfirmBuyCrystalUpgrade_OnOkButtonPress,
                ConfirmBuyCrystalUpgrade_OnCancelPress);

                var confirmWnd = m_ConfirmWnd as ConfirmScreenWithItems;

                confirmWnd.Description.text = LocalizationManager.GetText("WantToBuy");

                
                int i = 0;
                float itemPosition = 0;
                if (reqItems != null)
                {
                    itemPosition = confirmWnd.ItemsObjs[0].ItemIcon.localSize.x * -0.55f * (reqItems.Length - 1);

                }

                if (reqItems != null && reqItems.Length > 0)
                {
                    for (; i < reqItems.Length; i++)
                    {
                        UIInventoryItem itemObj = confirmWnd.ItemsObjs[i];

                        itemObj.transform.localPosition = new Vector3(itemPosition, itemObj.transform.localPosition.y, itemObj.transform.localPosition.z);
                        itemObj.gameObject.SetActive(true);

                        itemObj.ItemIcon.spriteName = reqItems[i].ItemType.ToString();
                        itemObj.ItemIcon.SetDimensions(120, 120);
                        itemObj.ItemCount.text = reqItems[i].Count.ToString();

                        itemPosition += itemObj.ItemIcon.localSize.x + 10;
                    }
                }

                for (; i < confirmWnd.ItemsObjs.Length; i++)
                {
                    confirmWnd.ItemsObjs[i].gameObject.SetActive(false);
                }
            }
            
            // Shows whichever screen the branches above assigned to m_ConfirmWnd.
            m_ConfirmWnd.Show();
		}

		void ShowCrystalBuyScreenRepair(int crystals)
		{
			ShipSelection.EnableInput = false;
			// Crystal repair offer with the server's price, or "FreeTitle" for zero.
			m_ConfirmWnd = CreateConfirmScreen(ConfirmScreenPrefab, ResourceTypes.Crystals,
				LocalizationManager.GetText("CrystalTitle"),
				LocalizationManager.GetText("CrystalDescritionGold"),
				crystals > 0 ? crystals.ToString() : LocalizationManager.GetText("FreeTitle"),
				ConfirmBuyCrystalRepair_OnOkButtonPress,
				ConfirmBuyCrystalRepair_OnCancelPress);
			m_ConfirmWnd.Show();
		}

        void ShowCrystalRepairAllShips(int crystals)
        {
            ShipSelection.EnableInput = false;
            var window = CreateConfirmScreen(ConfirmScreenPrefab, ResourceTypes.Crystals,
                LocalizationManager.GetText("ConfirmRepairAllTitle"),
                string.Format(LocalizationManager.GetText("ConfirmRepairAllText"), crystals),
                crystals > 0 ? crystals.ToString() : LocalizationManager.GetText("FreeTitle"),
                ConfirmRepairAllShips_OnOkButtonPress,
                ConfirmRepairAllShips_OnCancelPress);
            window.Show();

            // Stored after Show, so the repair-all guard sees it from then on.
            m_ConfirmWnd = window;
        }

        void ShowSellScreen(int gold)
        {
            ShipSelection.EnableInput = false;

            // The gold amount is formatted into the sell description. Hiding goes through
            // HideConfirmScreen.
            m_SellmWnd = IslandWindowsManager.Instance.ShowSellWindow(LocalizationManager.GetText("SellShipTitle"),
                string.Format(LocalizationManager.GetText("SellShipDescription"), gold),
                LocalizationManager.GetText("SellShipButton"), 
                ConfirmSell_OnOkButtonPress,
                ConfirmSell_OnCancelPress);
        }

        /// <summary>
        /// Create Confirm Prefab, add to IslandUiManager Cam, set Localized Text
        /// </summary>
        /// <returns>ConfirmScreen component</returns>
        ConfirmScreen CreateConfirmScreen(GameObject prefab, ResourceTypes iconType, string title, string text, string buttonOkText, UIButtonClick.MouseUpClickHeadler okHandler, UIButtonClick.MouseUpClickHeadler closeHandler)
		{
			// The prefab becomes a child of the island UI camera and is moved 200 units along
			// local forward.
			GameObject screen = NGUITools.AddChild(IslandUIManager.Instance.cam.gameObject, prefab);

			screen.transform.localPosition += Vector3.forward * 200;
            ConfirmScreen component = screen.GetComponent<ConfirmScreen>();
            // Subscribes so the resources bar is restored when this screen is disabled, and
            // registers the screen with the windows manager.
            component.OnWindowDisabled += m_ConfirmWnd_OnWindowDisabled;
            IslandWindowsManager.Instance.AddWindowToControl(component);

            // Init runs before Set, so the texts and handlers go onto an initialised screen.
            component.Init();

			component.Set(title, text, buttonOkText,
				iconType, okHandler, closeHandler);

			return component;
		}

        #endregion

        #region Construction Effect

        void ShowStartConstructionEffect()
		{
			// Activates the objects and loops "heal_idle", then plays the raise animation and
			// queues the idle loop after the pickup clip.
			ShowIdleConstructionEffect();
			ScaffoldingObj.GetComponent<Animation>().Play("ship scaffolding up");
			
			ConstructionAnim.GetComponent<Animation>().Play("heal_pickup");
            ConstructionAnim.GetComponent<Animation>().CrossFadeQueued("heal_idle");
		}

		void ShowIdleConstructionEffect()
		{
			ScaffoldingObj.SetActive(true);

            // Sets Loop every time, so the idle clip keeps playing until the fade.
            ConstructionAnim.GetComponent<Animation>()["heal_idle"].wrapMode = WrapMode.Loop;
            ConstructionAnim.SetActive(true);
		}

		void ShowEndConstructionEffect()
		{
			ScaffoldingObj.GetComponent<Animation>().Play("ship scaffolding down");

			ConstructionAnim.GetComponent<Animation>().Play("heal_fade");
			// Deactivates the effect after the length of the scaffolding-down clip, so the
			// lowering animation finishes first.
			StartCoroutine(DisableConstructionEffect(ScaffoldingObj.GetComponent<Animation>()["ship scaffolding down"].length));
		}

		void DisableConstructionEffect()
		{
			// Stops every animation state before deactivating the objects.
			foreach (AnimationState item in ConstructionAnim.GetComponent<Animation>())
			{
				item.enabled = false;
			}

			ScaffoldingObj.SetActive(false);
			ConstructionAnim.SetActive(false);
		}

		IEnumerator DisableConstructionEffect(float delay)
		{
			yield return new WaitForSeconds(delay);
			DisableConstructionEffect();
		}

		IEnumerator DisableFireworkEffect(float delay)
		{
			yield return new WaitForSeconds(delay);
			// Checks Instance before touching the firework after the wait.
			if (Instance != null)
			{
				Firework.SetActive(false);
			}
		}

		#endregion
		#region PublicMethods

		public void SelectUnit(UnitData unitData)
		{
			// Tears down the previous model, timer handler and effects first. The new unit is
			// passed so a shared effect can stay.
			ClearSelectedUnit(unitData);

            // Places the prefab at WaterObj, parents it there and resets its scale to one.
            GameObject newSelectedShip = Instantiate(PrefabsLibrary.Instance.GetShipPrefab(unitData.shipType), WaterObj.transform.position, Quaternion.identity) as GameObject;
			newSelectedShip.transform.parent = WaterObj.transform;

			newSelectedShip.transform.localScale = Vector3.one;

			// The Value of the sail upgrade entry for the owned level is passed to Init as the
			// sail skin.
			int sailsSkin = ShipUpgrater.GetUpgrade(unitData.shipType, Battle.BattleObjects.Ships.UpgradeTypes.Sail, unitData.sailUpgradeLvl).Value;

			// Heal ships use the Support component with the heal-power level. All other ships use
			// ShootShip with the gunpowder and cannon values.
			if (!Shipyard.IsHealShip(unitData.shipType))
			{
				int healthLvl = ShipUpgrater.GetUpgrade(unitData.shipType, Battle.BattleObjects.Ships.UpgradeTypes.GunPowder, unitData.powderUpgradeLvl).Value;
				int damageLvl = ShipUpgrater.GetUpgrade(unitData.shipType, Battle.BattleObjects.Ships.UpgradeTypes.Cannons, unitData.cannonsUpgradeLvl).Value;
                ShootShip unitComponent = newSelectedShip.GetComponent<ShootShip>();
                unitComponent.Init(unitData.id, Battle.BattleObjects.ObjectTypes.Ship, Point.Unspecified,
					unitData.level,
					unitData.health,
					unitData.currentHealth,
					0,
					true,
					unitData.unitName,
					unitData.shipType,
					unitData.experience,
					unitData.bodyUpgradeLvl,
					unitData.sailUpgradeLvl,
					sailsSkin,
					unitData.cannonsUpgradeLvl,
					unitData.powderUpgradeLvl,
					healthLvl,
					damageLvl,
					unitData.sailColor,
					unitData.sailDecal,
					unitData.sailDecalColor);

				m_SelectedUnit = unitComponent;
			}
			else 
			{ 

				int healPowerLvl = ShipUpgrater.GetUpgrade(unitData.shipType, Battle.BattleObjects.Ships.UpgradeTypes.HealPower, unitData.healPowerUpgradeLvl).Value;
                Support support = newSelectedShip.GetComponent<Support>();
                support.Init(unitData.id,
					Point.Unspecified,
					unitData.level,
					unitData.health,
					unitData.currentHealth,
					0,
					true,
					unitData.unitName,
					unitData.shipType,
					unitData.experience,
					unitData.bodyUpgradeLvl,
					unitData.sailUpgradeLvl,
					sailsSkin,
					unitData.healPowerUpgradeLvl,
					healPowerLvl,
					unitData.sailColor,
					unitData.sailDecal,
					unitData.sailDecalColor);

				m_SelectedUnit = support;
			}
			
			Utils.SetLayerRecursively(newSelectedShip, 13);
			// The ship component is disabled because the model is only displayed here.
			m_SelectedUnit.enabled = false;
			m_SelectedUnitData = unitData;

			m_SelectedUnit.GetAnimationManager().Idle();

			if (!Shipyard.IsHealShip(m_SelectedUnit.ShipType))
			{
				m_UnitInfo = new UpgradeShipParamInfo();
			}
			else
			{
				m_UnitInfo = new UpgradeRepairShipParamInfo();
			}

			// Upgrade buttons are configured only when upgrades are not hidden for this visit.
			if (!Shipyard.Instance.HideUpgrades)
			{
				m_UnitInfo.SetUpgradeButtons(UpgradeButtons);
			}

		


			m_UnitInfo.SetUnitInfo(UnitParams, m_ParamPositions, unitData);

			UnitType.text = LocalizationManager.GetText(unitData.shipType.ToString());
			UnitName.text = LocalizationManager.GetText(unitData.unitName);
			UnitLevel.text = LocalizationManager.GetText("Level") + " " + unitData.level.ToString();

			// An upgrade in progress resumes the idle construction effect and progress view, using
			// ShipUpgrater's type and level.
			if (unitData.status == UnitStatus.Upgrade)
			{
				//Start effect if construction goes
				ShowIdleConstructionEffect();
				ShowUpgradeProgress(ShipUpgrater.Instance.UpgradingType, ShipUpgrater.Instance.UpgradingLevel);
			}

			// Damaged ships can only be repaired, so the upgrade, sell and customise buttons are
			// hidden.
			if (NeedRepair(unitData))
			{
                SetUpgradeButtonsState(false);

                SetSellButtonState(false);
				SetCustomizeButtonState(false);

				if (unitData.status == UnitStatus.Repair)
				{
					//Start effect if construction goes
					ShowIdleConstructionEffect();


					ShowRepairProgress(unitData);

					SetRepairButtonState(false);

					SetRepairAllButtonState(false);
				}
				else if (unitData.status != UnitStatus.Upgrade)
				{
					SetRepairButtonState(true);

					SetRepairAllButtonState(true);

					ShipBuilder.ShipParams param = ShipBuilder.GetShipParam(unitData.shipType);

					int delta = unitData.health - unitData.currentHealth;
					int repairTime = Mathf.RoundToInt(delta / param.RepairHealthPerSecond);

					float percent = (float)(param.repairGoldPercentStep / 100.0f);

					// Same gold formula as repair-all, then the hero discount. For example, base
					// 100, step 10, level 3 and half health give 65 before the discount.
					int gold = Mathf.RoundToInt((percent * unitData.level *
											param.RepairGoldBase + param.RepairGoldBase) *
											(1.0f - (float)unitData.currentHealth / (float)unitData.health));

					gold -= Mathf.RoundToInt(gold * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player,
						CharacterData.HeroParams.Economy));

					// A TimeSpan tick is 100 ns, so seconds * 10,000,000 gives the duration. For
					// example, 90 seconds shows as 00:01:30.
					RepairTime.text = new TimeSpan(repairTime * 10000000L).ToString();
					RepairButtonText.text = gold.ToString();

					if (gold > GameSettings.Instance.Player.PlayerResources.Gold)
					{
						RepairButtonText.color = Color.red;
					}
					else
					{
						RepairButtonText.color = Color.white;
					}
				}
			}
			else if (unitData.status != UnitStatus.Repair)
			{
				SetRepairButtonState(false);

				SetRepairAllButtonState(false);

				if (unitData.status != UnitStatus.Upgrade)
				{
                    if (!UpgradeButtonsRoot.activeSelf)
                    {
                        SetUpgradeButtonsState(true);
                    }
                
					if (!SellButton.gameObject.activeSelf)
					{
						SetSellButtonState(true);
					}
					if (!CustumizeButton.gameObject.activeSelf)
					{
						SetCustomizeButtonState(true);
					}
				}
			}

			if(OnShipSelect != null)
			{
				OnShipSelect();
			}
		}

		public void UpgradeComplete(UnitData unitData, Battle.BattleObjects.Ships.UpgradeTypes upgradeType, int lvl)
		{
			HideConfirmScreen();

			// Reacts only if the window exists and the finished unit is the one on screen,
			// compared by reference.
			if (Instance != null && m_SelectedUnitData == unitData)
			{
				ShowEndConstructionEffect();
				

				FinishButtonCrystal.gameObject.SetActive(false);

				ClearUpgradeProgress();

				ClearUpgradeSelection();

				ClearUpgradeInfo();

				m_UnitInfo.SetUnitInfo(UnitParams, m_ParamPositions, unitData);

				// A damaged ship gets the repair buttons instead of the upgrade row. A healthy one
				// gets customise and sell back.
				if (NeedRepair(unitData))
				{
					SetRepairButtonState(true);
					SetRepairAllButtonState(true);

					SetUpgradeButtonsState(false);
				}
				else
				{
					SetCustomizeButtonState(true);
					SetSellButtonState(true);
				}

				// Turned off and on again, so the effect restarts even if it is still active from
				// an earlier completion.
				Firework.SetActive(false);
				Firework.SetActive(true);
				StartCoroutine(DisableFireworkEffect(Utils.GetMaxParticleLifeTime(Firework.transform)));
			}
		}

		public void RepairComplete(UnitData unitData)
		{
			HideConfirmScreen();

			// Same guard as UpgradeComplete. It then restores the upgrade, sell and customise
			// buttons that were hidden while the ship was damaged.
			if (Instance != null && m_SelectedUnitData == unitData)
			{
				ShowEndConstructionEffect();

				ClearRepairProgress();

				m_UnitInfo.SetUnitInfo(UnitParams, m_ParamPositions, unitData);

				ShipSelection.UpdateViewDatas();

				if (!UpgradeButtonsRoot.activeSelf)
				{
					SetUpgradeButtonsState(true);
				}
				if (!SellButton.gameObject.activeSelf)
				{
					SetSellButtonState(true);
				}
				if (!CustumizeButton.gameObject.activeSelf)
				{
					SetCustomizeButtonState(true);
				}

				Firework.SetActive(true);
				StartCoroutine(DisableFireworkEffect(Utils.GetMaxParticleLifeTime(Firework.transform)));
			}
		}

		public void DisableInput(bool state)
		{
			// true disables input on these buttons, the ship list, the upgrade buttons and
			// repair-all. false enables it again.
			CustumizeButton.GetComponent<Collider>().enabled = !state;
			SellButton.GetComponent<Collider>().enabled= !state;
			WindowCloseButton.GetComponent<Collider>().enabled = !state;
			ButtonShipInfo.GetComponent<Collider>().enabled = !state;

			ShipSelection.EnableInput = !state;

			foreach (var item in UpgradeButtons)
			{
				item.gameObject.GetComponent<Collider>().enabled = !state;
			}

            RepairAllButton.GetComponent<Collider>().enabled = !state;
		}

		void SetAnchorsEnable(Transform trans, bool state)
		{
            // Walks the whole hierarchy recursively and toggles every UIAnchor found.
            UIAnchor anchor = trans.GetComponent<UIAnchor>();
			if (anchor != null)
			{
				anchor.enabled = state;
			}

			foreach (Transform item in trans)
			{
				SetAnchorsEnable(item,state);
			}
		}
        #region Customize Info

        void ShowUpgradeInfo()
		{
			
            // Going back from customisation only starts the reverse slide. The upgrade view
            // returns in DecalsWndCntr_OnScreenDisappeared.
            HideCustomizeInfo();
		}

		public void HideUpgradeInfo()
		{
			// Ignored while a transition is still running.
			if (!m_IsShowHideInfo)
			{
				m_IsShowHideInfo = true;
				// Resets any previewed part to the owned level before leaving the upgrade view.
				if (m_SelectedUpgrade != Battle.BattleObjects.Ships.UpgradeTypes.Max)
				{
                    SetModelUpgrade(m_SelectedUpgrade, GetUpgradeLvl(m_SelectedUpgrade));
                }
            
                ClearUpgradeButtonSelection();
				ClearUpgradeSelection();
				ClearUpgradeInfo();
				SetSellButtonState(false);
				SetRepairButtonState(false);
				SetRepairAllButtonState(false);

				UpgradeTitle.gameObject.SetActive(false);
                CostumizeTitle.gameObject.SetActive(true);

                // Swaps the close button for the customise-back button.
                CloseButtonRoot.SetActive( false);
                CloseCustomizeButtonRoot.SetActive(true);

                // The appear and disappear handlers are subscribed only once, when the controller
                // is first created.
                if (m_AllUnitsWndCntr == null)
				{
					m_AllUnitsWndCntr = AllUnitsPanel.AddComponent<UIWindowController>();
					m_AllUnitsWndCntr.OnScreenAppeared += UpgradeInfo_OnScreenAppeared;
					m_AllUnitsWndCntr.OnScreenDisappeared += UpgradeInfo_OnScreenDisappeared;
				}
            
				if (m_AllUnitsBGWndCntr == null)
				{
					m_AllUnitsBGWndCntr = AllUnitsBG.AddComponent<UIWindowController>();
				}
            
				if (m_InfoWndCntr == null)
				{
					m_InfoWndCntr = UnitInfoRoot.AddComponent<UIWindowController>();
				}

				if (m_UpgradeButtonsWndCntr == null)
				{
					m_UpgradeButtonsWndCntr = UpgradeButtonsRoot.AddComponent<UIWindowController>();
				}
				// Anchors are turned off so they do not reposition the panel while it is tweened.
				SetAnchorsEnable(AllUnitsPanel.transform, false);

				// Slides the unit list and background down 300 units and the info panel left 800
				// units. The list's disappear event then opens the customise panels.
				m_AllUnitsWndCntr.HideWindow(m_AllUnitsWndCntr.transform.localPosition + Vector3.down * 300, iTween.EaseType.easeInBack);
				m_AllUnitsBGWndCntr.HideWindow(m_AllUnitsBGWndCntr.transform.localPosition + Vector3.down * 300, iTween.EaseType.easeInBack);
				m_InfoWndCntr.HideWindow(m_InfoWndCntr.transform.localPosition + Vector3.left * 800, iTween.EaseType.easeInBack);

				// The upgrade row slides only if it is showing. The same check decides whether it
				// slides back in later.
				if (UpgradeButtonsRoot.activeSelf)
				{
					m_UpgradeButtonsWndCntr.HideWindow(m_UpgradeButtonsWndCntr.transform.localPosition + Vector3.left * 800, iTween.EaseType.easeInBack);
				}
			}
		}


		public void DisableUpgradeInfo()
		{
			// Hides the upgrade view's sections directly, with no tween and no flag.
			SetSellButtonState(false);
			SetRepairButtonState(false);
			SetRepairAllButtonState(false);

			UpgradeTitle.transform.parent.gameObject.SetActive(false);
			UnitInfoRoot.gameObject.SetActive(false);
			AllUnitsPanel.gameObject.SetActive(false);
			UpgradeButtonsRoot.gameObject.SetActive(false);

			ShipUpgradeParticles.gameObject.SetActive(false);
		}

		void UpgradeInfo_OnScreenAppeared(object sender)
		{
            CloseCustomizeButtonRoot.SetActive(false);
            // Runs when the unit list has slid back in. It restores the normal close button and
            // sell button, re-enables the anchors and ends the transition.
            CloseButtonRoot.SetActive(true);

			SetSellButtonState(true);
			SetAnchorsEnable(m_AllUnitsWndCntr.transform, true);
			m_IsShowHideInfo = false;
		}
        void UpgradeInfo_OnScreenDisappeared(object sender)
        {
            // On the first visit, this activates the decals panel, adds its controller and
            // subscribes the customiser events once.
            if (m_DecalsWndCntr == null)
            {
                DecalsPanel.SetActive(true);
                SetAnchorsEnable(DecalsPanel.transform, false);

                m_DecalsWndCntr = DecalsPanel.AddComponent<UIWindowController>();
                m_DecalsWndCntr.OnScreenDisappeared += DecalsWndCntr_OnScreenDisappeared;

                ShipCustomizerManager.OnDecalSelect += OnSelectDecal;
                ShipCustomizerManager.OnSailColorSelect += OnSelectSailColor;
                ShipCustomizerManager.OnDecalColorSelect += OnSelectDecalColor;
            }

			// Loads the selected ship's saved customisation into the customiser on every visit.
			ShipCustomizerManager.Init(m_SelectedUnitData);

            if (m_CollorsWndCtrl == null)
            {
                CustomizeColorsRoot.SetActive(true);

                m_CollorsWndCtrl = CustomizeColorsRoot.AddComponent<UIWindowController>();
                m_CollorsWndCtrl.OnScreenAppeared += ColorsWndCtrl_OnScreenAppeared;
            }

            // Slides the decals panel and background up and the colours panel right. The colours
            // panel's appear event ends the transition.
            m_DecalsWndCntr.ShowWindow(DecalsPanel.transform.localPosition + Vector3.up * 300, iTween.EaseType.spring);
            m_AllUnitsBGWndCntr.ShowWindow(AllUnitsBG.transform.localPosition + Vector3.up * 300, iTween.EaseType.spring);
            m_CollorsWndCtrl.ShowWindow(CustomizeColorsRoot.transform.localPosition + Vector3.right * 800, iTween.EaseType.spring);
        }
        void ShowCustomizeInfo()
		{
			HideUpgradeInfo();
        }
        void HideCustomizeInfo()
		{
			// Relies on the controllers created on the first visit to the customise view.
			if (!m_IsShowHideInfo)
			{
				m_IsShowHideInfo = true;

				SetAnchorsEnable(DecalsPanel.transform, false);
                
                // Reapplies the saved decal and colours, so unconfirmed picks from the customiser
                // do not stay on the model.
                SetCustomizeParams(m_SelectedUnit);

                m_DecalsWndCntr.HideWindow(DecalsPanel.transform.localPosition + Vector3.down * 300, iTween.EaseType.easeInBack);
				m_AllUnitsBGWndCntr.HideWindow(AllUnitsBG.transform.localPosition + Vector3.down * 300, iTween.EaseType.easeInBack);
				m_CollorsWndCtrl.HideWindow(CustomizeColorsRoot.transform.localPosition + Vector3.left * 800, iTween.EaseType.easeInBack);
            }
        }

        void SetCustomizeParams(Ship ship)
        {
			// Reads the saved decal, decal colour and sail colour ids for this ship and applies
			// them to the model.
			var unit = GameSettings.Instance.Player.GetUnit(ship.ID);
			ship.SetDecal(ShipCustomizer.GetDecalByID(unit.sailDecal, unit.shipType));
			ship.SetDecalColor(ShipCustomizer.GetDecalColorByID(unit.sailDecalColor, unit.shipType));
			ship.SetSailColor(ShipCustomizer.GetSailColorByID(unit.sailColor, unit.shipType));
        }

        void OnSelectDecal(Texture decalTexture)
        {
            // Preview only: the chosen decal goes on the model, and nothing is saved here.
            m_SelectedUnit.SetDecal(decalTexture);
        }

        void OnSelectSailColor(Color color)
        {
            m_SelectedUnit.SetSailColor(color);
        }

        void OnSelectDecalColor(Color color)
        {
            m_SelectedUnit.SetDecalColor(color);
        }

        void ColorsWndCtrl_OnScreenAppeared(object sender)
        {
            // Re-enables the anchors once the colours panel has arrived, and ends the transition.
            SetAnchorsEnable(DecalsPanel.transform, true);
            m_IsShowHideInfo = false;
        }

        void DecalsWndCntr_OnScreenDisappeared(object sender)
        {
            ShipCustomizerManager.ClearSelection();
            // Reselecting rebuilds the model and buttons from the unit data before the upgrade
            // panels slide back in.
            SelectUnit(m_SelectedUnitData);
            m_AllUnitsWndCntr.ShowWindow(m_AllUnitsWndCntr.transform.localPosition + Vector3.up * 300, iTween.EaseType.spring);
            m_AllUnitsBGWndCntr.ShowWindow(m_AllUnitsBGWndCntr.transform.localPosition + Vector3.up * 300, iTween.EaseType.spring);
            m_InfoWndCntr.ShowWindow(m_InfoWndCntr.transform.localPosition + Vector3.right * 800, iTween.EaseType.spring);
            if (UpgradeButtonsRoot.activeSelf)
            {
                m_UpgradeButtonsWndCntr.ShowWindow(m_UpgradeButtonsWndCntr.transform.localPosition + Vector3.right * 800, iTween.EaseType.spring);
            }
        }
        #endregion

        #endregion

        Camera m_MainCamera;

		void OnDestroy()
		{
			// Reverses Start: the main camera, island and building input come back.
			m_MainCamera.enabled = true;

			IslandManager.Instance.PlayerIsland.gameObject.SetActive(true);
			IslandUIManager.Instance.DisableInputForButtons = false;

			Shipyard.Instance.UpdateUI();
            IslandManager.Instance.ShipOcean.gameObject.SetActive(false);
            IslandManager.Instance.IslandOcean.gameObject.SetActive(true);

			// HideUpgrades is reset so the next visit shows upgrades unless it is set again.
			if (Shipyard.Instance.HideUpgrades)
			{
				Shipyard.Instance.HideUpgrades = false;
			}

			// Unsubscribes only when a handler was stored and the upgrader and its timer still
			// exist.
			if (m_UsedTimeStepHandler != null && ShipUpgrater.Instance != null && ShipUpgrater.Instance.CurrentTimer != null)
			{
				ShipUpgrater.Instance.CurrentTimer.OnStep -= m_UsedTimeStepHandler;
			}

            // Refreshes every building's UI so the island reflects changes made in this window.
            foreach (var item in IslandManager.Instance.BuildingsInScene.Values)
            {
                item.UpdateUI();
            }
        }

        public override void Hide()
        {
            base.Hide();

        }
    }
}
