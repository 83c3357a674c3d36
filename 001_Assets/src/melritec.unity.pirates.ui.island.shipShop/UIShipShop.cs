/*
 * Runs the shipyard window, where the player previews ship types, starts building one and pays
 * crystals to finish it early; a small UIDecalItem component holds the widgets of one decal entry.
 * Start hides the island scene and main camera, counts owned ships per type, and either resumes
 * the in-progress build view or previews the Scout; Hide undoes those changes. Building goes
 * through server requests whose replies update player resources, the per-type counts and
 * ShipBuilder, and open confirm screens for crystal payment. SelectShip rebuilds the preview ship,
 * stat panel, labels and build buttons on every type change, while the build timer's step event
 * refreshes the countdown.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.analytics;
using melritec.unity.localnotifications;
using melritec.unity.pirates.ui.island.infoParams;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.ObjectData;
using melritec.unity.pirates.Battle.BattleObjects;

public class UIDecalItem : MonoBehaviour
{
    public UITexture Icon;
    public UISprite BG;
    public UISprite Currency;
    public UILabel Price;
    public GameObject PriceRoot;
    public UILabel Text;

    /// <summary>
    /// Which decal category this entry shows; the component stores it but never reads it here.
    /// </summary>
    public ShipCustomizer.DecalTypes DecalType { get; set; }
}


namespace melritec.unity.pirates.ui.island.shipShop
{
    public class UIShipShop : BaseWindow
    {
        /// <summary>
        /// Set in Awake; the effect coroutines and the interstitial display check test it for null
        /// before acting.
        /// </summary>
        public static UIShipShop Instance;

        /// <summary>
        /// Raised at the end of every SelectShip call, after the preview, labels and build buttons
        /// are refreshed.
        /// </summary>
        public System.Action OnShipSelect;
        public UIButtonClick WindowCloseButton;
        public UILabel CloseTitle;
        public UILabel InfoLabel;
        public GameObject WaterObj;
        public BuyUnitSelection ShipSelection;
        public UIAnchor[] Anchors;
        public GameObject ConfirmScreenPrefab;
        public Camera cam;
        public GameObject RootUI;
        public GameObject ScaffoldingObj;
        public GameObject BuildingAnim;
        public GameObject Firework;

        //member
        public UIButtonClick ButtonShipInfo;
        /// <summary>
        /// Stat rows for the selected ship; Localize requires at least five entries, one per
        /// ParamTypes value 0 to 4.
        /// </summary>
        public InfoParam[] UnitParams;
        public UILabel ShipType;
        public TMPro.TextMeshPro ShipName;
        public UILabel ShipAvailableCount;

        public TimerInfo TimerInfoObj;
        public UIButtonClick BuildMoneyButton;
        public UILabel BuidMoneyCost;
        public UILabel BuidTimeCost;

        public UIButtonClick FinishCrystalButton; // speedup
        public UILabel FinistCrystalButtonText;

        /// <summary>
        /// Holds the sentinel Max until the first SelectShip call; the build request and
        /// SetBuildButtons both index by it.
        /// </summary>
        private ShipTypes m_SelectedUnitType = ShipTypes.Max;
        /// <summary>
        /// Free name picked by SelectShip when nothing is building; the build request sends it to
        /// the server as the new ship's name.
        /// </summary>
        private string m_SelectedUnitName = string.Empty;

        /// <summary>
        /// Ship component on the current preview instance; SelectShip destroys its GameObject
        /// before creating the next one.
        /// </summary>
        private Ship m_SelectedUnit;
        private BaseParamInfo m_UnitInfo;

        /// <summary>
        /// Kept so that Hide can unsubscribe the same delegate that SetBuildProgress added to the
        /// build timer.
        /// </summary>
        private Timer.TimeElapsedHandler m_SecondElapsedHandler;

        /// <summary>
        /// Last confirm screen created; the build and finish buttons send their requests only while
        /// it is null.
        /// </summary>
        private ConfirmScreen m_ConfirmScreenInst;

        /// <summary>
        /// Owned ship count per ship type, indexed by the enum's int value; filled by
        /// CalculateUnitCount and raised when a build succeeds.
        /// </summary>
        private int[] m_UnitTypeCount;
        /// <summary>
        /// Local positions of the stat rows, captured before any ship is selected and passed to
        /// every SetUnitInfo call.
        /// </summary>
        private Vector3[] m_ParamPositions;

        private Camera m_MainCamera;

        public ConfirmScreen ConfirmWindow
        {
            get { return m_ConfirmScreenInst; }
        }

        #region MonoBehaviour Methods

        private void Awake()
        {
            Instance = this;

            // Each anchor is bound to the island UI camera and reset to its parent's origin before
            // Start lays out the window.
            foreach (UIAnchor anchor in Anchors)
            {
                anchor.uiCamera = IslandUIManager.Instance.cam;
                anchor.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Setup order matters: the per-type counts and the stat row positions must exist before
        /// SelectShip, which reads both.
        /// </summary>
        private void Start()
        {
            m_MainCamera = Camera.main;
            // The main camera and the island are turned off while the window is open; Hide turns
            // them back on.
            m_MainCamera.enabled = false;

            IslandManager.Instance.PlayerIsland.gameObject.SetActive(false);
            IslandUIManager.Instance.DisableInputForButtons = true;

            Localize();

            SetupHandlers();

            CalculateUnitCount();
            m_ParamPositions = GetInitialParamsPos();

            // A build in progress restores the timer view and shows that ship; otherwise the
            // finish button and timer are hidden and the Scout is previewed.
            if (ShipBuilder.Instance.IsAnyShipBuilding)
            {
                SetBuildProgress();
                SelectShip(ShipBuilder.Instance.BuildUnitType);
                ShowIdleBuildingEffect();
            }
            else
            {
                FinishCrystalButton.gameObject.SetActive(false);
                TimerInfoObj.gameObject.SetActive(false);
                SelectShip(ShipTypes.Scout);
            }

            // Swaps the island ocean for the ship ocean, which renders through this window's
            // camera; Hide reverses the swap.
            IslandManager.Instance.IslandOcean.gameObject.SetActive(false);
            IslandManager.Instance.ShipOcean.cam = cam;
            IslandManager.Instance.ShipOcean.gameObject.SetActive(true);

            if (TipManager.Instance.CanShowBuildShipToolTip())
            {
                TipManager.Instance.ShowBuildShipToolTip();
            }
        }

        private void InterstitialCachedHandler()
        {
        }
        /// <summary>
        /// Clears the external-display flag set when the ad appeared and records a successful ad
        /// view.
        /// </summary>
        private void InterstitialClosedHandler()
        {
            InformationWindowsManager.IsShowingExternal = false;
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.AdShowSuccess));
        }
        private void InterstitialClickedHandler()
        {

        }
        private void InterstitialDisplayedHandler()
        {
            InformationWindowsManager.IsShowingExternal = true;
        }

        private void InterstitialFailedHandler()
        {
            // Clears the flag only if it was set, so a failure before display leaves it untouched.
            if (InformationWindowsManager.IsShowingExternal)
            {
                InformationWindowsManager.IsShowingExternal = false;
            }

        }

        private void InterstitialDismissHandler()
        {
            
        }
        /// <summary>
        /// The ad may be displayed only while a window instance is registered.
        /// </summary>
        private bool InterstitiaCanDisplayandler(object sender)
        {
            

            return Instance != null;
        }
        #endregion

        #region Locaization
        private void Localize()
        {
            // Row i gets the text keyed by ParamTypes value i plus "ParamText", so the first five
            // rows match the first five enum values.
            for (int i = 0; i < 5; i++)
            {
                UnitParams[i].Name.text = LocalizationManager.GetText(string.Format("{0}ParamText", (ParamTypes)i));
            }

            FinistCrystalButtonText.text = LocalizationManager.GetText("FinishButtonText");

            CloseTitle.text = LocalizationManager.GetText("GoHomeSelectMissionButtonTitle");
            InfoLabel.text = LocalizationManager.GetText("ShipShopInfoTitle");
        }

        private Vector3[] GetInitialParamsPos()
        {
            // Copies each row's current local position, so later layout changes don't alter the
            // saved starting layout.
            Vector3[] paramsPos = new Vector3[UnitParams.Length];
            for (int i = 0; i < UnitParams.Length; i++)
            {
                paramsPos[i] = UnitParams[i].transform.localPosition;
            }
            return paramsPos;
        }
        #endregion

        #region Implement Functions

        private void SetupHandlers()
        {
            // The money button starts a gold build, the crystal button starts the speed-up flow,
            // and the close button hides the window.
            BuildMoneyButton.OnMouseUpClick += BuildGoldButtonObj_OnMouseUpClick;
            FinishCrystalButton.OnMouseUpClick += FinishCrystalButton_OnMouseUpClick;

            WindowCloseButton.OnMouseUpClick += CloseWindowHandler;
            ButtonShipInfo.OnMouseUpClick += ButtonShipInfo_OnMouseUpClick;
        }

        private void ButtonShipInfo_OnMouseUpClick(object sender)
        {
            // The description key is the selected ship type's name followed by "Shipyard"; the
            // info window's close callback hides the topmost window.
            IslandWindowsManager.Instance.ShowInfoWindowWithClose(LocalizationManager.GetText("UnitDescriptionTitle"), LocalizationManager.GetText(m_SelectedUnit.ShipType.ToString() + "Shipyard"), (obj) =>
            {
                IslandWindowsManager.Instance.HideWindowOnTop();
            });
        }

        private void BuildGoldButtonObj_OnMouseUpClick(object sender)
        {
            TutorialUtils.Instance.HideTutorialMovingObject();

            // When the shipyard reports it is occupied, the click does nothing further.
            if (Shipyard.Instance.DisableActionWhenOcupied())
            {
                return;
            }

            if (ConfirmWindow == null)
            {
                // Asks the server to build the selected type under the chosen name, paid in gold;
                // the reply arrives in OnBuildShipRecive.
                GameSettings.Instance.Player.RequestBuildShip(OnBuildShipRecive, m_SelectedUnitType.ToString(), m_SelectedUnitName, ResourceTypes.Gold);
            }
        }

        private void FinishCrystalButton_OnMouseUpClick(object sender)
        {
            if (ConfirmWindow == null)
            {
                // Asks the server to price the remaining build time in crystals, sending whole
                // seconds; for example, 2 min 30.7 s sends 150.
                GameSettings.Instance.Player.RequestConvertResToCrystal(OnConvertResToCrystalRecived, ResourceTypes.Time, (int)ShipBuilder.Instance.TimeLeft.TotalSeconds);
            }
        }

        /// <summary>
        /// Confirms the speed-up: sends the finish request for the unit being built and re-enables
        /// ship selection, which the confirm screen turned off.
        /// </summary>
        private void ButtonOkConfirmFinish_OnMouseUpClick(object sender)
        {
            GameSettings.Instance.Player.RequestFinishBuildingShip(OnFinishBuildingShipRecived, ShipBuilder.Instance.BuildingUnitId);
            ShipSelection.EnableInput = true;
        }

        private void ButtonCloseConfirmFinish_OnMouseUpClick(object sender)
        {
            HideConfirmScreen();
            ShipSelection.EnableInput = true;
        }

        /// <summary>
        /// Accepts the crystal offer shown after a gold build failed, resending the same build
        /// request with crystals as the currency.
        /// </summary>
        private void ConfirmBuyCrystal_OnOkButtonPress(object sender)
        {
            GameSettings.Instance.Player.RequestBuildShip(OnBuildShipRecive, m_SelectedUnitType.ToString(), m_SelectedUnitName, ResourceTypes.Crystals);
            ShipSelection.EnableInput = true;
        }

        private void ConfirmBuyCrystal_OnCancelPress(object sender)
        {
            HideConfirmScreen();
            ShipSelection.EnableInput = true;
        }

        public void CloseWindowHandler(object sender)
        {
            Hide();
        }

        /// <summary>
        /// Called on each step of the build timer while subscribed; only the countdown text is
        /// refreshed.
        /// </summary>
        private void CurrentTimer_OnSecondElapsed(Timer sender)
        {
            UpdateBuidProgress();
        }
        #endregion

        #region Handlers
        private void OnConvertResToCrystalRecived(Sfs2X.Entities.Data.SFSObject data)
        {
            // Without a "convertResult" key the reply is ignored and no confirm screen opens.
            if (data.ContainsKey("convertResult"))
            {
                ShowConfirmScreen(data.GetInt("convertResult"));
            }
        }

        private void OnBuildShipRecive(Sfs2X.Entities.Data.SFSObject data)
        {
            // Any open crystal confirm screen is hidden first, whether or not the build succeeded.
            HideConfirmScreen();

            ResourceTypes currency = (ResourceTypes)data.GetInt("currency");

            // A reply without "NoResources" means the build started; the "buildedShip" object
            // carries the new unit and its remaining build seconds.
            if (!data.ContainsKey("NoResources"))
            {
                Sfs2X.Entities.Data.ISFSObject buildedShip = data.GetSFSObject("buildedShip");
                UnitData buildUnitData = new UnitData(buildedShip);

                GameSettings.Instance.Player.AddUnit(buildUnitData, false, false);
                int leftSeconds = buildedShip.GetInt("leftSeconds");

                // The count rises before SelectShip so that the available label and build button
                // check already include the new ship.
                m_UnitTypeCount[(int)buildUnitData.shipType]++;
                // ShipBuilder must start the build before SetBuildProgress, which subscribes to
                // its timer and reads its remaining time.
                ShipBuilder.Instance.Build(leftSeconds, buildUnitData.shipType, buildUnitData.unitName, buildUnitData.id);
                SetBuildProgress();
                SelectShip(buildUnitData.shipType);

                // A zero value means that customization was not chosen; each non-zero one is
                // recorded as bought for the new ship.
                if (buildUnitData.sailDecal != 0)
                {
                    ShipCustomizer.AddBoughtItem(buildUnitData.id, buildUnitData.sailDecal);
                }

                if (buildUnitData.sailDecalColor != 0)
                {
                    ShipCustomizer.AddBoughtItem(buildUnitData.id, buildUnitData.sailDecalColor);
                }

                if (buildUnitData.sailColor != 0)
                {
                    ShipCustomizer.AddBoughtItem(buildUnitData.id, buildUnitData.sailColor);
                }


                int oldGold = GameSettings.Instance.Player.PlayerResources.Gold;

                // Gold is always overwritten from the reply; crystals only when crystals paid for
                // the build.
                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");

                if (currency == ResourceTypes.Crystals)
                {
                    int oldcrystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney;

                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                    // Reports crystals spent as the old balance minus the new one, plus the
                    // balance left and the ship type.
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipConstructionBuyGold),
                        (oldcrystals - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(), buildUnitData.shipType.ToString());

                    int BuildCost = ShipBuilder.GetShipParam(m_SelectedUnitType).BuildGoldCost;

                    // Applies the hero economy discount; for example, a cost of 1000 with a 0.1
                    // fraction becomes 1000 - 100 = 900.
                    BuildCost -= Mathf.RoundToInt(BuildCost * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy));

                    // Reports the discounted build cost minus the gold held before this reply as
                    // purchased gold.
                    Analytics.TrackCurrencyAccrualAnalytics(BuildCost - oldGold, "gold", Analytics.AccuralTypes.Purchased);
                }

                IslandUIManager.Instance.UpdateUIResources();

                ShowStartBuildingEffect();

                AudioManager.Instance.Play(AudioManager.Instance.ShipConstructionStart);

                //Notification
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.EndShipConstruction, string.Empty, GameSettings.Instance.Player.PlayerCharacter.characterName, leftSeconds + 10, (int)buildUnitData.shipType);
            }
            else
            {
                // Too little gold opens an offer to pay in crystals at the reply's "crystalsCost";
                // too few crystals opens the no-resources window.
                if (currency == ResourceTypes.Gold)
                {                    
                    ShowBuyCrystalsScreen(data.GetInt("crystalsCost"));
                }
                else if (currency == ResourceTypes.Crystals)
                {
                    IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                }
            }
        }

        /// <summary>
        /// Handles the finish reply: on success updates crystals, reports the spend and hands the
        /// reply to ShipBuilder; the confirm screen is hidden either way.
        /// </summary>
        private void OnFinishBuildingShipRecived(Sfs2X.Entities.Data.SFSObject data)
        {
            if (!data.ContainsKey("NoResources"))
            {
                int oldcrystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney;

                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                int shipID = data.GetInt("id");
                // The finished unit is looked up by the reply's id only to report its ship type to
                // analytics.
                UnitData unitData = GameSettings.Instance.Player.GetUnit(shipID);

                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipConstructionSpeedUp),
                        (oldcrystals - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(), unitData.shipType.ToString());

                IslandUIManager.Instance.UpdateUIResources();
                ShipBuilder.Instance.BuildComplete(data);
            }
            else
            {
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
            HideConfirmScreen();
        }
        #endregion

        #region Control Methods

        /// <summary>
        /// Rebuilds the preview for the given type: a fresh model under the water object, a stat
        /// panel, name and count labels, and the build button state.
        /// </summary>
        public void SelectShip(ShipTypes type)
        {
            if (m_SelectedUnit != null)
            {
                ClearSelectedShip();
            }

            // The preview is spawned at the water object's position, then parented and reset to
            // unit scale so the parent's scale applies.
            GameObject shipInstance = Instantiate(PrefabsLibrary.Instance.GetShipPrefab(type), WaterObj.transform.position, Quaternion.identity) as GameObject;
            shipInstance.transform.parent = WaterObj.transform;
            shipInstance.transform.localScale = Vector3.one;

            // Health for a new ship uses the body upgrade at level 0 with the level-1 bonus; the
            // same value is used as both max and current health.
            int shipHealth = PlayerTables.GetShipHealthWithLevelBonus(ShipUpgrater.GetUpgrade(type, UpgradeTypes.Body, 0).Value, 1);

            UnitData TempUnitData = new UnitData(0,
                                                 "Default",
                                                 type,
                                                 0,
                                                 1,
                                                 shipHealth,
                                                 shipHealth,
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 0);

            TempUnitData.shipType = type;

            m_SelectedUnit = shipInstance.GetComponent<Ship>();
            // The Ship component is disabled so the preview doesn't run its per-frame behaviour;
            // the idle animation still plays.
            m_SelectedUnit.enabled = false;
            m_SelectedUnit.GetShipAnimManager().Idle();

            m_SelectedUnitType = type;

            int sailUpgreadeValue = ShipUpgrater.GetUpgrade(TempUnitData.shipType, UpgradeTypes.Sail, TempUnitData.sailUpgradeLvl).Value;

            // Healing ships are set up through Support with heal power values, all others through
            // ShootShip with gunpowder and cannon values; both then replace m_SelectedUnit.
            if (!Shipyard.IsHealShip(type))
            {
                int powderUpgreadeValue = ShipUpgrater.GetUpgrade(TempUnitData.shipType, UpgradeTypes.GunPowder, TempUnitData.powderUpgradeLvl).Value;
                int cannonUpgreadeValue = ShipUpgrater.GetUpgrade(TempUnitData.shipType, UpgradeTypes.Cannons, TempUnitData.cannonsUpgradeLvl).Value;

                ShootShip shipScript = shipInstance.GetComponent<ShootShip>();

                shipScript.Init(
                  TempUnitData.id, //id
                  ObjectTypes.Ship, // type
                  Point.Unspecified,
                  TempUnitData.level, // level
                  TempUnitData.health, //max health
                  TempUnitData.currentHealth, //current
                  0, //clan number
                   true,
                  TempUnitData.unitName, //name
                  TempUnitData.shipType, //preset
                  TempUnitData.experience, //exp
                  TempUnitData.bodyUpgradeLvl, //body upgrade
                  TempUnitData.sailUpgradeLvl, // sail upgrade
                  sailUpgreadeValue, //sail upgrade value
                  TempUnitData.cannonsUpgradeLvl, // cannonsUpgradeLevel
                  TempUnitData.powderUpgradeLvl, //powderUpgragreLevel
                  powderUpgreadeValue, // powderUpgradeValue
                  cannonUpgreadeValue, // cannon upgrade value
                  TempUnitData.sailColor, // sailcolor
                  TempUnitData.sailDecal, // sailDecal
                  TempUnitData.sailDecalColor); //sailDecalColor

                m_SelectedUnit = shipScript;
            }
            else
            {
                int healUpgreadeValue = ShipUpgrater.GetUpgrade(TempUnitData.shipType, UpgradeTypes.HealPower, TempUnitData.healPowerUpgradeLvl).Value;

                Support shipScript = shipInstance.GetComponent<Support>();

                shipScript.Init(
                    TempUnitData.id, //id
                    Point.Unspecified,
                    TempUnitData.level, // level
                    TempUnitData.health, //max health
                    TempUnitData.currentHealth, //current
                    0, //clan number
                    true,
                    TempUnitData.unitName, //name
                    TempUnitData.shipType, //preset
                    TempUnitData.experience, //exp
                    TempUnitData.bodyUpgradeLvl, //body upgrade
                    TempUnitData.sailUpgradeLvl, // sail upgrade
                    sailUpgreadeValue, //sail upgrade value
                    TempUnitData.healPowerUpgradeLvl, //heal power upgrade
                    healUpgreadeValue, // heal power upgrade value
                    TempUnitData.sailColor, // sailcolor
                    TempUnitData.sailDecal, // sailDecal
                    TempUnitData.sailDecalColor); //sailDecalColor

                m_SelectedUnit = shipScript;
            }

            // Moves the preview and all its children to layer 13.
            Utils.SetLayerRecursively(shipInstance, 13);

            // Healing ships show repair stats and all others show combat stats, in the same rows
            // and starting positions.
            if (!Shipyard.IsHealShip(type))
            {
                m_UnitInfo = new UnitParamInfo();
            }
            else
            {
                m_UnitInfo = new RepairParamInfo();
            }

            m_UnitInfo.SetUnitInfo(UnitParams, m_ParamPositions, TempUnitData);

            // During a build the name of the ship under construction is shown; otherwise a new
            // free name is picked on every selection and kept for the build request.
            if (ShipBuilder.Instance.IsAnyShipBuilding)
            {
                ShipName.text = LocalizationManager.GetText(ShipBuilder.Instance.BuildUnitName);
            }
            else
            {
                m_SelectedUnitName = ShipNames.GetFreeShipName();
                ShipName.text = LocalizationManager.GetText(m_SelectedUnitName);
            }

            int availableCount = Shipyard.GetShipyardShipsAvailableCount(Shipyard.Instance.CurrentUpgrade.Level, type);
            int currentCount = GetUnitTypeCount(type);

            ShipType.text = LocalizationManager.GetText(type.ToString());
            // Shows "owned/allowed" for the shipyard's level, for example 2/3, or the
            // not-available text when the level allows none.
            ShipAvailableCount.text = availableCount > 0 ? string.Format(LocalizationManager.GetText("ShipAvailable") + " {0}/{1}", currentCount, availableCount) : LocalizationManager.GetText("ShipNotAvailable");

            SetBuildButtons();

            if (OnShipSelect != null)
            {
                OnShipSelect();
            }
        }

        /// <summary>
        /// Ends the build view: plays the teardown effect, hides the timer and finish button,
        /// refreshes selection counts, reselects the type and plays the firework.
        /// </summary>
        public void BuidComplete(ShipTypes type)
        {
            ShowEndBuildingEffect();
            FinishCrystalButton.gameObject.SetActive(false);
            ShipSelection.SetUnitsCount();
            TimerInfoObj.gameObject.SetActive(false);
            ShipSelection.CanShipSelect = true;

            SelectShip(type);

            Firework.SetActive(true);

            // The firework is switched off after its longest particle lifetime.
            StartCoroutine(DisableFireworkEffect(Utils.GetMaxParticleLifeTime(Firework.transform)));
        }

        /// <summary>
        /// Fixed size of the per-type count array; every ship type value must be below 12.
        /// </summary>
        public int GetMaxUnitCount()
        {
            return 12;
        }

        public int GetUnitTypeCount(ShipTypes type)
        {
            return m_UnitTypeCount[(int)type];
        }

        #region Effects
        /// <summary>
        /// Shows the scaffolding, raises it, then plays the pickup clip followed by the looping
        /// idle clip.
        /// </summary>
        private void ShowStartBuildingEffect()
        {
            ShowIdleBuildingEffect();

            ScaffoldingObj.GetComponent<Animation>().Play("ship scaffolding up");
            BuildingAnim.GetComponent<Animation>().Play("heal_pickup");
            BuildingAnim.GetComponent<Animation>().CrossFadeQueued("heal_idle");
        }

        private void ShowIdleBuildingEffect()
        {
            ScaffoldingObj.SetActive(true);
            // The idle clip loops so the building effect keeps playing for the whole build.
            BuildingAnim.GetComponent<Animation>()["heal_idle"].wrapMode = WrapMode.Loop;
            BuildingAnim.SetActive(true);
        }

        private void ShowEndBuildingEffect()
        {
            ScaffoldingObj.GetComponent<Animation>().Play("ship scaffolding down");
            BuildingAnim.GetComponent<Animation>().Play("heal_fade");

            // The effect objects are hidden once the scaffolding-down clip has had time to finish.
            StartCoroutine(DisableBuildingEffect(ScaffoldingObj.GetComponent<Animation>()["ship scaffolding down"].length));
        }

        private IEnumerator DisableFireworkEffect(float delay)
        {
            yield return new WaitForSeconds(delay);

            if (Instance != null)
            {
                Firework.SetActive(false);
            }
        }

        private IEnumerator DisableBuildingEffect(float delay)
        {
            yield return new WaitForSeconds(delay);

            // Skips hiding if the window's instance was cleared or a new build has started during
            // the wait.
            if (Instance != null && !ShipBuilder.Instance.IsAnyShipBuilding)
            {
                ScaffoldingObj.SetActive(false);
                BuildingAnim.SetActive(false);
            }
        }
        #endregion
        #endregion

        #region Timer Control
        private void UpdateBuidProgress()
        {
            // Writes the remaining time in TimeSpan form, for example 01:02:05 for 3725 seconds.
            TimerInfoObj.TimerText.text = ShipBuilder.Instance.TimeLeft.ToString();
        }

        /// <summary>
        /// Switches the window into build mode: the finish button replaces the build button, the
        /// timer view is shown and subscribed, and ship selection is locked.
        /// </summary>
        private void SetBuildProgress()
        {
            FinishCrystalButton.gameObject.SetActive(true);

            BuildMoneyButton.gameObject.SetActive(false);

            m_SecondElapsedHandler = CurrentTimer_OnSecondElapsed;
            // Subscribes to the build timer; Hide removes this handler only when a build is still
            // running.
            ShipBuilder.Instance.CurrentTimer.OnStep += m_SecondElapsedHandler;
            TimerInfoObj.gameObject.SetActive(true);
            TimerInfoObj.Text.text = LocalizationManager.GetText("BuildingInfo");
            UpdateBuidProgress();
            ShipSelection.CanShipSelect = false;
        }
        #endregion

        #region Build Control
        /// <summary>
        /// Shows the gold build button only when the selected type is below its allowed count and
        /// nothing is building, then fills its cost and time.
        /// </summary>
        private void SetBuildButtons()
        {
            Shipyard shipyard = Shipyard.Instance;

            if (m_UnitTypeCount[(int)m_SelectedUnitType] >= Shipyard.GetShipyardShipsAvailableCount(shipyard.CurrentUpgrade.Level, m_SelectedUnitType)
                || ShipBuilder.Instance.IsAnyShipBuilding)
            {
                BuildMoneyButton.gameObject.SetActive(false);
                return;
            }

            BuildMoneyButton.gameObject.SetActive(true);

            int buildGoldCost = ShipBuilder.GetShipParam(m_SelectedUnitType).BuildGoldCost;

            buildGoldCost -= Mathf.RoundToInt(buildGoldCost * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy));

            PlayerData pData = GameSettings.Instance.Player;

            // The cost turns red when the player holds less gold than the discounted price; the
            // button stays active either way.
            if (pData.PlayerResources.Gold >= buildGoldCost)
            {
                BuidMoneyCost.color = Color.white;
            }
            else
            {
                BuidMoneyCost.color = Color.red;
            }

            // Build time is given in seconds; for example, 5400 shows as 01:30:00.
            System.TimeSpan span = new System.TimeSpan(0, 0, ShipBuilder.GetShipParam(m_SelectedUnitType).BuildTimeSeconds);
            BuidTimeCost.text = span.ToString();
            BuidMoneyCost.text = buildGoldCost.ToString();
        }

        #region Confirm Methods
        /// <summary>
        /// Offers the speed-up at the quoted crystal cost, showing the free text when the cost is
        /// zero or less; selection input stays off until a button is pressed.
        /// </summary>
        private void ShowConfirmScreen(int crystal)
        {
            ShipSelection.EnableInput = false;

            m_ConfirmScreenInst = CreateConfirmScreen(LocalizationManager.GetText("FinishConfirmTitle"),
                                                      LocalizationManager.GetText("FinishConfirmText"),
                                                      crystal > 0 ? crystal.ToString() : LocalizationManager.GetText("FreeTitle"),
                                                      ButtonOkConfirmFinish_OnMouseUpClick,
                                                      ButtonCloseConfirmFinish_OnMouseUpClick);
            m_ConfirmScreenInst.Show();
        }

        /// <summary>
        /// Offers to pay the given crystal cost instead of gold after a gold build failed.
        /// </summary>
        private void ShowBuyCrystalsScreen(int crystal)
        {
            ShipSelection.EnableInput = false;

            m_ConfirmScreenInst = CreateConfirmScreen(LocalizationManager.GetText("CrystalTitle"),
                                          LocalizationManager.GetText("CrystalDescritionGold"),
                                          crystal.ToString(),
                                          ConfirmBuyCrystal_OnOkButtonPress,
                                          ConfirmBuyCrystal_OnCancelPress);
            m_ConfirmScreenInst.Show();
        }

        /// <summary>
        /// Creates a confirm screen under the island UI camera, registers it with the window
        /// manager, fills its texts and attaches the two click handlers.
        /// </summary>
        private ConfirmScreen CreateConfirmScreen(string title, string text, string buttonText, UIButtonClick.MouseUpClickHeadler okHandler, UIButtonClick.MouseUpClickHeadler closeHandler)
        {
            GameObject confirmScreenInst = NGUITools.AddChild(IslandUIManager.Instance.cam.gameObject, ConfirmScreenPrefab);
            ConfirmScreen confirmScreen = confirmScreenInst.GetComponent<ConfirmScreen>();
            // Places the screen 165 units along the forward axis from its parent.
            confirmScreen.transform.localPosition = Vector3.forward * 165.0f;
            IslandWindowsManager.Instance.AddWindowToControl(confirmScreen);

            confirmScreen.Init();

            confirmScreen.Title.text = title;
            confirmScreen.Text.text = text;
            confirmScreen.ButtonOkText.text = buttonText;

            confirmScreen.ButtonOk.OnMouseUpClick += okHandler;
            confirmScreen.ButtonClose.OnMouseUpClick += closeHandler;

            return confirmScreen;
        }

        /// <summary>
        /// Disables both buttons before hiding so no second click can arrive during the hide, and
        /// listens for the screen's disable to restore the resources bar.
        /// </summary>
        private void HideConfirmScreen()
        {
            if (m_ConfirmScreenInst != null)
            {
                m_ConfirmScreenInst.ButtonOk.enabled = false;
                m_ConfirmScreenInst.ButtonClose.enabled = false;
                m_ConfirmScreenInst.OnWindowDisabled += m_ConfirmScreenInst_OnWindowDisabled;
                m_ConfirmScreenInst.Hide();
            }
        }

        private void m_ConfirmScreenInst_OnWindowDisabled(BaseWindow sender)
        {
            // The resources bar comes back only when at most one window is still shown.
            if (IslandWindowsManager.Instance.ShowedWindowsCount <= 1)
            {
                IslandUIManager.Instance.EnableResourcesUI = true;
            }
        }
        #endregion

        #endregion

        private void ClearSelectedShip()
        {
            Destroy(m_SelectedUnit.gameObject);
        }

        private void CalculateUnitCount()
        {
            PlayerData player = GameSettings.Instance.Player;
            // Counts every owned unit by ship type; a type value of 12 or more would fall outside
            // the array.
            m_UnitTypeCount = new int[GetMaxUnitCount()];

            foreach (UnitData unitData in player.PlayerUnits.Values)
            {
                m_UnitTypeCount[(int)unitData.shipType]++;
            }
        }

        /// <summary>
        /// Undoes what Start changed: turns the main camera, island and button input back on,
        /// refreshes the shipyard and building UIs, and swaps the oceans back.
        /// </summary>
        public override void Hide()
        {
            m_MainCamera.enabled = true;

            IslandManager.Instance.PlayerIsland.gameObject.SetActive(true);
            IslandUIManager.Instance.DisableInputForButtons = false;
            Shipyard.Instance.UpdateUI();

            // The timer handler is removed only while a build runs, because SetBuildProgress
            // subscribes it only then.
            if (ShipBuilder.Instance.IsAnyShipBuilding)
            {
                ShipBuilder.Instance.CurrentTimer.OnStep -= m_SecondElapsedHandler;
            }

            IslandManager.Instance.ShipOcean.gameObject.SetActive(false);
            IslandManager.Instance.IslandOcean.gameObject.SetActive(true);

            foreach (IslandBuilding island in IslandManager.Instance.BuildingsInScene.Values)
            {
                island.UpdateUI();
            }

            base.Hide();
        }
    }
}
