using Sfs2X.Entities.Data;
using melritec.unity.analytics;
using melritec.unity.localnotifications;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.ui.island.shipShop;
using melritec.unity.pirates.ui.island.shipUpgrade;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace melritec.unity.pirates.island.tutorial
{
    /// <summary>
    /// Singleton MonoBehaviour that survives scene loads (see Awake), so the same instance, its
    /// Timer and its wiring persist while the battle map is loaded and the island is loaded again.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// Stored on the server as an int; SetTutorialType casts that int into this enum after a
        /// range check.
        /// </summary>
        public enum TutorialTypes
        {
            StartsWithBattle = 0,
            StartWithBuilding = 1,
            /// <summary>
            /// Range sentinel rather than a real tutorial: SetTutorialType rejects any int below 0
            /// or at or above this value, so 2 or -1 falls back to StartsWithBattle.
            /// </summary>
            Max = 2
        }

        /// <summary>
        /// A handler receives the GameObject of the collider hit by Update's raycast, or null when
        /// an in-game raycast hits nothing; because several steps share this event, each handler
        /// filters by a name substring and unsubscribes itself before the next step subscribes.
        /// </summary>
        private delegate void ClickEventHandler(GameObject clickedObject);
        private event ClickEventHandler OnClick;

        // Handler for click on shop item screen
        private ClickEventHandler m_ShopHandler = null;

        // Item in shop with building
        private UIButtonClick strucutreItem = null;

        // Time to wait for disappear after start delay for hints
        private float m_TipShowTime = 10f;

        // Current tutorial type
        private static TutorialTypes m_TutorialType;
        /// <summary>
        /// Static so that SetTutorialType and PlayerStartedToPlay can set it before the tutorial
        /// object exists; StartTutorial reads it to pick which CreateX method wires the modules.
        /// </summary>
        public static TutorialTypes TutorialType { get { return m_TutorialType; } }

        // There were problems with show GO and manage input for Facebook enthering in tutorial
        // and lvl savings.
        public bool FacebookStep { get { return m_FacebookStep; } }
        private bool m_FacebookStep = false;

        // Display if device weak
        public static bool IsWeakDevice = false;

        // Create Facebook GameObject from inspector
        public GameObject FacebookPrefab;

        // Create skip tutorial button prefab
        public GameObject SkipTutorialButtonPrefab;

        // If true then tutorial was ended already
        private bool m_FinishTutorial = false;

        // Tutorial girl's hint text
        private string m_GirlTitle;

        // Player Place
        private List<Ship> m_PlacedUnits = new List<Ship>();

        // Unit id to follow it
        private int m_TargetUnitID = 0;

        // Flags to manage raycast, returned by event OnClick.
        // Only one of these flags should equal true.
        // True - we get a ray from gui camera of mouse click
        bool m_isGUIRaycast = false;
        // True - we get a ray from ingame camera of mouse click
        bool m_isIngameRaycast = false;

        // Raycast data
        private Ray m_Ray;
        /// <summary>
        /// Overwritten on every left click that Update raycasts; only the collider's GameObject is
        /// passed on.
        /// </summary>
        private RaycastHit m_HitInfo;
        /// <summary>
        /// Camera.main, cached in StartTutorial and again in the welcome module, and used for
        /// raycasts against island buildings when m_isIngameRaycast is set.
        /// </summary>
        private Camera m_IngameCamera;
        /// <summary>
        /// The island UI camera, used for raycasts against building menu icons when m_isGUIRaycast
        /// is set.
        /// </summary>
        private Camera m_GUICamera;

        // UtperType of button, which can be to the right of the WindowCloseButton
        IslandBuilding.MenuIconTypes m_IconTypeShow;

        // Flag for the selection of a one-time calling of castle shop
        bool m_TargetUnitSelected = false;

        // Timer
        Timer m_Timer;
        /// <summary>
        /// Guard for OnSpeedUpConfirmClick: the first OK click sets it false so repeated clicks on
        /// the same confirm window advance only once, and GoToNextStep sets it back to true for the
        /// next building.
        /// </summary>
        private bool m_Click = true;

        // Area to place defence unit. Warning! This is only for first battle
        private AttackUnitPlacer m_AttackPlaceObj;

        // Area to place defence unit. Warning! If you are on first battle then this shit can't work!
        private DefenceUnitPlacer m_DefencePlaceObj;

        // New building on the island
        private IslandBuilding m_NewBuilding = null;

        // Prepared values for SelectBattleTarget method
        private bool m_SelectUnitShow = false;
        private bool m_MoveInfoShow = false;
        private bool m_AttackInfoShow = false;
        private bool m_SkillInfoShow = false;
        private bool m_BuildingInfoShowed = false;

        // Click FB button, bool - if first step click else second
        private UIButtonClick m_Facebook = null;

        // Select mission information
        private bool m_MissionEnd = false;

        // These events may be invoked by UnitDieHandler method
        private bool m_FirstKillShow = false;
        private bool m_DoubleDamageShow = false;

        // Flags of sent tutorial steps
        private bool m_RepairShipAnalyticsSend = false;
        private bool m_PlaceUnitSend = false;

        private Ship m_SelectableUnit;
        private Ship m_AttackTarget;

        /// <summary>
        /// Set when the repair module opens with the "UpgradeShip" hint because nothing needed
        /// repair; ShowUpgradeShip then neither shows that hint again nor hooks the click that
        /// would hide it.
        /// </summary>
        private bool m_UpgradeShipTutorialGirlWasShowed

;
        /// <summary>
        /// Next-module links: each FinishModule_ method invokes its field and returns, or throws
        /// UnImplementedModuleFinishEventException when the field is null, so the order of modules
        /// comes from CreateFirstTutorial or CreateSecondTutorial rather than from the modules
        /// themselves.
        /// </summary>
        private System.Action
            ModuleEventFinishWelcomeText,
            ModuleEventFinishBuildShip,
            ModuleEventFinishGoToBattle,
            ModuleEventFinishRepairAndUpgradeShip,
            ModuleEventFinishMoveShipsToDefence,
            ModuleEventFinishBuildStructures,
            ModuleEventFinishRenameIsland;

        // End events for some inline modules
        private System.Action
            InlineModuleEventGoToBattle,
            InlineModuleEventRepairAndUpgradeShip;

        /// <summary>
        /// Sets the singleton and keeps this object alive across LoadLevel; any pending "tutorial
        /// quit" reminder is cancelled because the tutorial is running again.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);

            LocalNotificationManager.Instance.CancelNotification(NotificationTypes.TutorialQuit);
        }
        /// <summary>
        /// On pause the reminder is cancelled first and then scheduled, so at most one TutorialQuit
        /// notification is pending; on resume it is cancelled, so the reminder only reaches a
        /// player who actually left the app.
        /// </summary>
        private void OnApplicationPause( bool pause )
        {
            if( pause )
            {
                LocalNotificationManager.Instance.CancelNotification( NotificationTypes.TutorialQuit );

                LocalNotificationManager.Instance.ScheduleNotification( NotificationTypes.TutorialQuit,
                    GameSettings.Instance.Player.PlayerCharacter.characterName,
                    GameSettings.Instance.Player.PlayerCharacter.characterName,
                    LocalNotificationManager.Instance.TutorialTime );
            }
            else
            {
                LocalNotificationManager.Instance.CancelNotification( NotificationTypes.TutorialQuit );
            }
        }
        // If tutorial wasn't finished - remind player to return
        private void OnDestroy()
        {
            // The same cancel-then-schedule pattern as on pause, except that no reminder is set
            // once m_FinishTutorial is true; StartModule_FinishTutorial sets it before calling
            // Destroy, so a completed tutorial leaves no reminder behind.
            LocalNotificationManager.Instance.CancelNotification(NotificationTypes.TutorialQuit);

            if (!m_FinishTutorial)
            {
                LocalNotificationManager.Instance.ScheduleNotification( NotificationTypes.TutorialQuit,
                    GameSettings.Instance.Player.PlayerCharacter.characterName,
                    GameSettings.Instance.Player.PlayerCharacter.characterName,
                    LocalNotificationManager.Instance.TutorialTime );
            }
        }

        // Raycast event manager
        private void Update()
        {
            // Only the frame of a left button press is handled. The GUI flag is tested first, so
            // if both flags were true the GUI camera would win; steps clear one flag before
            // setting the other.
            if (Input.GetMouseButtonDown(0))
            {
                if (m_isGUIRaycast)
                {
                    // A GUI raycast that hits nothing raises no event, so GUI-step handlers only
                    // ever see a real collider.
                    m_Ray = m_GUICamera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(m_Ray, out m_HitInfo))
                    {
                        if (OnClick != null)
                        {
                            OnClick(m_HitInfo.collider.gameObject);
                        }
                    }
                }
                else if (m_isIngameRaycast)
                {
                    m_Ray = m_IngameCamera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(m_Ray, out m_HitInfo))
                    {
                        if (OnClick != null)
                        {
                            OnClick(m_HitInfo.collider.gameObject);
                        }
                    }
                    else if (OnClick != null)
                    {
                        // An in-game miss still raises OnClick with null, which lets "tap
                        // anywhere" handlers such as ClickToAnythingOnIsland or OnAnything fire on
                        // empty sea or sky, while the name-filtered handlers test for null first.
                        OnClick(null);
                    }
                }
            }
        }

        //  Call it after reloading tutorial on the island.
        public void ResetAfterReload()
        {
            // Drops both raycast modes and every OnClick subscriber, then stops the shared timer
            // and clears its handlers, so a restarted run does not inherit half-finished steps;
            // m_Timer is created in StartTutorial, so that method must have run before this one.
            m_isIngameRaycast = false;
            m_isGUIRaycast = false;
            OnClick = null;
            m_Timer.ResetCountdown();
            m_Timer.ResetEvents();
        }

        /// <summary>
        /// Assigned in Awake; NonSerialized keeps Unity's serializer away from the static
        /// reference.
        /// </summary>
        [System.NonSerialized]
        public static TutorialManager Instance = null;

        public void StartTutorial()
        {
            // Locks the island UI before any module runs; StartModule_FinishTutorial releases it
            // at the very end.
            IslandUIManager.Instance.DisableInputAndUIButtons = true;

            m_IngameCamera = Camera.main;
            m_GUICamera = IslandUIManager.Instance.cam;


            // The shared Timer is created as a component here, so every module method that touches
            // m_Timer depends on StartTutorial having run first.
            m_Timer = gameObject.AddComponent<Timer>();

            // The tutorial takes over window behaviour: Esc is disabled and opening or closing
            // windows no longer toggles the island UI; StartModule_FinishTutorial restores all
            // three settings.
            InformationWindowsManager.Instance.EnableEscButton = false;
            IslandWindowsManager.Instance.DisableUIWhenWindowOpen = false;
            IslandWindowsManager.Instance.EnableUIWhenAllWindowsClose = false;

            string welcomeTextLocalizationKey = string.Empty;

            // Wires the module chain for the current type and returns the localization key of the
            // welcome hint.
            switch( m_TutorialType )
            {
                case TutorialTypes.StartsWithBattle:
                    welcomeTextLocalizationKey = CreateFirstTutorial();
                    break;
                case TutorialTypes.StartWithBuilding:
                    welcomeTextLocalizationKey = CreateSecondTutorial();
                    break;
                default:
                    break;
            }

            // Every run, including a restart after the battle scene, begins at the welcome module;
            // each module checks the player's data and finishes at once when its work is already
            // done, so a restarted run skips to the first unfinished module.
            StartModule_ShowIslandWelcomeText( welcomeTextLocalizationKey );
        }

        private string CreateFirstTutorial()
        {
            // The chain is welcome, then shipyard, then battle, then repair and upgrade, then
            // villa and rum, then rename, then finish; for example, the end of the ship-build
            // module invokes ModuleEventFinishBuildShip, which is StartModule_GoToBattle.
            ModuleEventFinishWelcomeText = StartModule_ClickOnShipyard;
            ModuleEventFinishBuildShip = StartModule_GoToBattle;
            ModuleEventFinishGoToBattle = StartModule_SelectShipyardToRepairShip;
            ModuleEventFinishRepairAndUpgradeShip = StartModule_ShopToBuildVilla;
            ModuleEventFinishBuildStructures = StartModule_RenameIsland;
            ModuleEventFinishRenameIsland = StartModule_FinishTutorial;

            // With this hook set, the repair module goes on to ShowUpgradeShip when no damaged
            // ship is left, instead of going straight to ShowBackToIsland.
            InlineModuleEventRepairAndUpgradeShip = ShowUpgradeShip;

            // Only these two hint keys and the welcome key differ between the two tutorial types;
            // CreateSecondTutorial wires the same modules with other keys.
            m_ClickOnShipyard = "SelectShipyardBuild";
            m_BattleTip = "BattleTip";

            return "Tutorial_1IslandHome";
        }

        string m_ClickOnShipyard = string.Empty;
        string m_BattleTip = string.Empty;
        /// <summary>
        /// PlayerPrefs key read by PlayerStartedToPlay: with two units and two single missions
        /// open, a stored value above 0 selects StartsWithBattle, otherwise StartWithBuilding. It
        /// is deleted here and in StartModule_FinishTutorial.
        /// </summary>
        const string m_STARTED_SECOND_BATTLE = "s_s_b";

        private string CreateSecondTutorial()
        {
            // Deleting the key at the start of the second tutorial means a later
            // PlayerStartedToPlay with two units and two missions open reads 0 and picks
            // StartWithBuilding, unless the key is written again first.
            if (PlayerPrefs.HasKey(m_STARTED_SECOND_BATTLE))
            {
                PlayerPrefs.DeleteKey(m_STARTED_SECOND_BATTLE);
            }

            ModuleEventFinishWelcomeText = StartModule_ClickOnShipyard;
            ModuleEventFinishBuildShip = StartModule_GoToBattle;
            ModuleEventFinishGoToBattle = StartModule_SelectShipyardToRepairShip;
            ModuleEventFinishRepairAndUpgradeShip = StartModule_ShopToBuildVilla;
            ModuleEventFinishBuildStructures = StartModule_RenameIsland;
            ModuleEventFinishRenameIsland = StartModule_FinishTutorial;

            InlineModuleEventRepairAndUpgradeShip = ShowUpgradeShip;

            m_ClickOnShipyard = "SelectShipyardBuild1";
            m_BattleTip = "BattleTip1";

            return "ShowWelcomeIslandText1";
        }

        /// <summary>
        /// Show the welcome text on the island. This is first module and start point
        /// </summary>
        /// <param name="welcomeTextLocalizationKey">Key to the welcome text in localization file</param>
        private void StartModule_ShowIslandWelcomeText(string welcomeTextLocalizationKey)
        {
            // Camera input stays disabled during the hint so a tap only dismisses it and does not
            // pan the island.
            CameraManager.DisableInput(true);

            // Two or more units mean a ship has already been built, so the hint is skipped and the
            // chain moves on at once; with one unit the hint is shown.
            if (GameSettings.Instance.Player.PlayerUnits.Count >= 2)
            {
                FinishModule_ShowIslandWelcomeText();
                return;
            }

            if( UnityEngine.Debug.isDebugBuild ) 
            {
                Debug.Log( "ShowWelcomeIslandText" );
            }

            // The hint closes on whichever comes first, the 10-second timer (m_TipShowTime) or any
            // in-game tap, including a tap that hits nothing.
            TutorialUtils.Instance.ShowTutorialGirl(welcomeTextLocalizationKey, RelativeDirections.Left );

            m_IngameCamera = Camera.main;
            m_Timer.Init(m_TipShowTime);
            m_Timer.OnTotalTimeElapsed += OnWelcomeTextOnIslandTimerTotalTimeElapsed;
            m_Timer.StartCountdown();
            OnClick += ClickToAnythingOnIsland;
            m_isIngameRaycast = true;
        }

        /// <summary>
        /// Timer event, which we call when welcome text is over
        /// </summary>
        /// <param name="timer">Timer, which call this callback</param>
        private void OnWelcomeTextOnIslandTimerTotalTimeElapsed(Timer timer)
        {
            HideWelcomeTextOnIsland();
        }

        private void ClickToAnythingOnIsland(GameObject clickedObj)
        {
            HideWelcomeTextOnIsland();
        }

        /// <summary>
        /// Reached from either the timer or the tap; stopping the timer, clearing its events and
        /// unsubscribing the tap handler make sure the other path cannot run the finish a second
        /// time.
        /// </summary>
        private void HideWelcomeTextOnIsland()
        {
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();

            OnClick -= ClickToAnythingOnIsland;

            FinishModule_ShowIslandWelcomeText();
        }

        /// <summary>
        /// Same pattern as every FinishModule_ method: run the wired next module, or throw with the
        /// module name when nothing is wired.
        /// </summary>
        private void FinishModule_ShowIslandWelcomeText()
        {
            if (ModuleEventFinishWelcomeText != null)
            {
                ModuleEventFinishWelcomeText();
                return;
            }

            throw new UnImplementedModuleFinishEventException("ShowIslandWelcomeText");
        }

        /// <summary>
        /// Call the click on Shipyard
        /// </summary>
        private void StartModule_ClickOnShipyard()
        {
            // Shows the shipyard step with fewer than 2 units, or with exactly 2 while a ship is
            // still being built. Traces: 1 unit shows it; 2 units with no build running skips; 3
            // units always skip to FinishModule_BuildShip.
            if ((GameSettings.Instance.Player.PlayerUnits.Count < 2) ||
                (GameSettings.Instance.Player.PlayerUnits.Count == 2 && ShipBuilder.Instance.IsAnyShipBuilding))
            {
                TutorialUtils.Instance.ShowTutorialGirl(m_ClickOnShipyard, RelativeDirections.Left);

                TutorialUtils.Instance.ShowIngameTutorialArrow(Shipyard.Instance.gameObject, null);

                if( Debug.isDebugBuild ) 
                {
                    Debug.Log("ShowClickOnShipyard");
                }

                // When a build is already running, the timer is set to the build's remaining
                // seconds so the module ends on its own at completion even if the player never
                // taps the shipyard.
                if ( ShipBuilder.Instance.IsAnyShipBuilding ) 
                {
				    m_Timer.Init( (float)ShipBuilder.Instance.TimeLeft.TotalSeconds );
				    m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler( m_Timer_OnBuildShipCompleteTimeElapsed );
				    m_Timer.StartCountdown();
                }

                OnClick += ClickOnShipyardHandler;

                m_isIngameRaycast = true;
            }
            else
            {
                FinishModule_BuildShip();
            }
        }

        /// <summary>
        /// End of the build countdown while the player is still outside the shop: clears any
        /// selected building, removes the shipyard tap handler and the hints, then ends the module.
        /// </summary>
        void m_Timer_OnBuildShipCompleteTimeElapsed( melritec.unity.pirates.timer.Timer sender )
        {
            if ( IslandManager.Instance.SelectedBuilding != null )
            {
                IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            }

            m_isIngameRaycast = false;

            OnClick -= ClickOnShipyardHandler;

            TutorialUtils.Instance.HideTutorialMovingObject();
            TutorialUtils.Instance.HideTutorialGirl();

            FinishModule_BuildShip();
        }

        /// <summary>
        /// If we have clicked on shipyard handler - show shipshop
        /// </summary>
        /// <param name="clickedObj">Object to check for shipyard name</param>
        private void ClickOnShipyardHandler(GameObject clickedObj)
        {
            // The substring test matches any collider whose name contains "Shipyard"; a null from
            // an in-game miss is ignored, and the step keeps waiting.
            if (clickedObj != null && clickedObj.name.Contains("Shipyard"))
            {
                HideClickOnShipyard();
            }
        }

        /// <summary>
        /// Hide click on shipyard
        /// </summary>
        private void HideClickOnShipyard()
        {
            // Stops in-game raycasting before the GUI step so a tap on the menu icon is not also
            // tested against island objects.
            m_isIngameRaycast = false;

            OnClick -= ClickOnShipyardHandler;

            TutorialUtils.Instance.HideTutorialGirl();

            TutorialUtils.Instance.HideTutorialMovingObject();

            ShowClickOnShipShop();
        }

        /// <summary>
        /// Show the click on ship shop in menu of select building
        /// </summary>
        private void ShowClickOnShipShop()
        {
            if( Debug.isDebugBuild ) 
            {
                Debug.Log("ShowClickOnShipShop");
            }

            // IsIconTypeShow compares against this value, so changing it changes which building
            // menu icon the tutorial reports as highlighted.
            m_IconTypeShow = IslandBuilding.MenuIconTypes.ShipShopButton;

            Shipyard.Instance.SelectBuilding();

            // The arrow points at entry 2 of the shipyard menu; the click is still matched by the
            // name "Ship Shop", so the index and the name have to refer to the same icon.
            TutorialUtils.Instance.ShowGUITutorialArrow(Shipyard.Instance.MenuList[2], RelativeDirections.Top);

            // Menu icons are under the UI camera, which is why this step switches to GUI
            // raycasting.
            OnClick += new ClickEventHandler(ClickOnShipShopButtonHandler);

            m_isGUIRaycast = true;
        }

        /// <summary>
        /// Show which item of select building menu was clicked
        /// </summary>
        /// <param name="clickedObj"></param>
        private void ClickOnShipShopButtonHandler(GameObject clickedObj)
        {
            if (clickedObj != null && clickedObj.name.Contains("Ship Shop"))
            {
                HideClickOnShipShop();
            }
        }

        /// <summary>
        /// Hide click on ship shop.
        /// </summary>
        private void HideClickOnShipShop()
        {
            m_isGUIRaycast = false;

            OnClick -= ClickOnShipShopButtonHandler;

            TutorialUtils.Instance.HideTutorialMovingObject();

            // The ship shop window is created asynchronously, so the next step waits in a
            // coroutine until UIShipShop.Instance exists.
            StartCoroutine(ShowClickOnBuildShipAfterLoad());

            // Analytics pattern used in several steps: the first time, the tutorial step (Step3)
            // is tracked and the event is marked as called; on any later run the same event name
            // is sent as a TutorialRestartEvents event. Dispatch then sends whichever was
            // recorded.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialOpenShipShop))
            {
                melritec.unity.analytics.Analytics.TrackTutorialStepAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialOpenShipShop ),
                    melritec.unity.analytics.Analytics.TutorialSteps.Step3);
                AnalyticsEvents.OneTimeEventCall(AnalyticsEvents.AnalyticsEventTypes.TutorialOpenShipShop);
            }
            else
            {
                melritec.unity.analytics.Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents ), 
                    AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialOpenShipShop ) );
            }

            melritec.unity.analytics.Analytics.Dispatch();

            // Writes the "topenss" flag as 1 once and saves it; later runs find it already set and
            // leave it unchanged.
            if (PlayerPrefs.GetInt("topenss", 0) == 0)
            {
                PlayerPrefs.SetInt("topenss", 1);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Wait load of ship shop
        /// </summary>
        private IEnumerator ShowClickOnBuildShipAfterLoad()
        {
            // Polls once per frame; if the window never appears, the coroutine waits forever and
            // the tutorial stays on this step.
            while (UIShipShop.Instance == null)
                yield return null;

            ShowClickOnBuildShip();
        }

        /// <summary>
        /// Show the click on build ship.
        /// </summary>
        private void ShowClickOnBuildShip()
        {
            if( UnityEngine.Debug.isDebugBuild ) 
            {
                UnityEngine.Debug.Log("ShowClickOnBuildShip");
            }

            // Ship selection, the close button and the info button are all locked so that the
            // build button is the only way forward.
            UIShipShop.Instance.ShipSelection.EnableInput = false;

            UIShipShop.Instance.WindowCloseButton.GetComponent<Collider>().enabled = false;

            UIShipShop.Instance.ButtonShipInfo.GetComponent<Collider>().enabled = false;

            // With no build running, the player is pointed at the build-for-money button; child 3
            // of that button is the arrow's anchor.
            if (!ShipBuilder.Instance.IsAnyShipBuilding)
            {
                UIShipShop.Instance.BuildMoneyButton.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(BuildMoneyShipButton_OnMouseUpClick);

                TutorialUtils.Instance.ShowGUITutorialArrow(UIShipShop.Instance.BuildMoneyButton.transform.GetChild(3).gameObject, RelativeDirections.Left);
            }
            else
            {
				// If we are here, and ship is building is becouse we press ship shop in-game and not by tutorial go to shipyard on the island!
				ShowSpeedUpBuildShip();
				// The shop was opened while a build was already running, so the shipyard countdown
				// handler is swapped for the one that jumps to the close-shop step; the timer
				// keeps its remaining time.
				m_Timer.OnTotalTimeElapsed -= m_Timer_OnBuildShipCompleteTimeElapsed;
				m_Timer.OnTotalTimeElapsed += m_BuildShipTimer_OnTotalTimeElapsed;
            }
        }

        /// <summary>
        /// Finished building ship
        /// </summary>
        private void BuildMoneyShipButton_OnMouseUpClick(object sender)
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("BuildMoneyShipButton_OnMouseUpClick");
        	}

            // Step4 is tracked only the first time; unlike the other steps, no restart event is
            // sent here on later runs.
            if(!AnalyticsEvents.EventCalled( AnalyticsEvents.AnalyticsEventTypes.TutorialBuildShip ) ) 
            {
                melritec.unity.analytics.Analytics.TrackTutorialStepAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialBuildShip ),
                    melritec.unity.analytics.Analytics.TutorialSteps.Step4 );
                AnalyticsEvents.OneTimeEventCall( AnalyticsEvents.AnalyticsEventTypes.TutorialBuildShip );
                melritec.unity.analytics.Analytics.Dispatch();
            }

            HideClickOnBuildShip();
        }

        /// <summary>
        /// Hide click on build ship
        /// </summary>
        private void HideClickOnBuildShip()
        {
            // After the build is started, the build button handler is removed and the player is
            // led to the crystal speed-up button.
            UIShipShop.Instance.BuildMoneyButton.OnMouseUpClick -= BuildMoneyShipButton_OnMouseUpClick;

            TutorialUtils.Instance.HideTutorialMovingObject();

            ShowSpeedUpBuildShip();

            // The fallback timer uses the build time of ShipTypes.Scout, so if the player simply
            // waits that long, m_BuildShipTimer_OnTotalTimeElapsed skips the confirm steps and
            // goes to the close-shop step.
            m_Timer.Init((float)ShipBuilder.GetShipParam( ShipTypes.Scout ).BuildTimeSeconds );
            m_Timer.OnTotalTimeElapsed += m_BuildShipTimer_OnTotalTimeElapsed; 
            m_Timer.StartCountdown();
        }

        /// <summary>
        /// Show the speed up build ship
        /// </summary>
        private void ShowSpeedUpBuildShip()
        {
            if( UnityEngine.Debug.isDebugBuild ) 
            {
                UnityEngine.Debug.Log("ShowSpeedUpBuildShip");
            }

            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipShop.Instance.FinishCrystalButton.gameObject, RelativeDirections.Left);

            // Each call adds a new subscription; HideSpeedUpBuildShip removes it, so the close
            // path that calls this method again does not leave duplicates while the handler runs
            // once per show.
            UIShipShop.Instance.FinishCrystalButton.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(FinishBuildShipButton_OnMouseUpClick);
        }

        /// <summary>
        /// Timer path: the build finished by itself, so it takes the same exit as confirming the
        /// speed-up.
        /// </summary>
        private void m_BuildShipTimer_OnTotalTimeElapsed( melritec.unity.pirates.timer.Timer sender )
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("m_BuildShipTimer_OnTotalTimeElapsed");
        	}

            HideConfirmSpeedUpBuildShip();
        }

        /// <summary>
        /// Variant of yours speed up ship build complete
        /// </summary>
        private void FinishBuildShipButton_OnMouseUpClick(object sender)
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("FinishBuildShipButton_OnMouseUpClick");
        	}

            HideSpeedUpBuildShip();
        }

        /// <summary>
        /// Confirm speed up by crystal
        /// </summary>
        private void HideSpeedUpBuildShip()
        {
            TutorialUtils.Instance.HideTutorialMovingObject();

            UIShipShop.Instance.FinishCrystalButton.OnMouseUpClick -= FinishBuildShipButton_OnMouseUpClick;

            // The confirm window opens asynchronously after the crystal button, so its buttons are
            // hooked only once UIShipShop.Instance.ConfirmWindow exists.
            StartCoroutine(ShowConfirmSpeedUpBuldShipAfterLoad());
        }

        /// <summary>
        /// Wait confirm speed up build windows
        /// </summary>
        private IEnumerator ShowConfirmSpeedUpBuldShipAfterLoad()
        {
            while (UIShipShop.Instance.ConfirmWindow == null)
                yield return null;

            ShowConfirmSpeedUpBuldShip();
        }

        /// <summary>
        /// Show confirm screen to speed up build ship
        /// </summary>
        private void ShowConfirmSpeedUpBuldShip()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowConfirmSpeedUpBuldShip");
        	}

            // Both OK and close are hooked, but the close collider is disabled right after, so OK
            // is the way forward and the close handler only matters if that collider is enabled
            // again.
            UIShipShop.Instance.ConfirmWindow.ButtonOk.OnMouseUpClick += ConfirmFinishButtonOk_OnMouseUpClick;
            UIShipShop.Instance.ConfirmWindow.ButtonClose.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(ConfirmFinishButtonClose_OnMouseUpClick);

            UIShipShop.Instance.ConfirmWindow.ButtonClose.GetComponent<Collider>().enabled = false;

            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipShop.Instance.ConfirmWindow.ButtonOk.transform.GetChild(0).gameObject, RelativeDirections.Left);
        }

        /// <summary>
        /// Click on close confirm screen by speed up ship build
        /// </summary>
        private void ConfirmFinishButtonClose_OnMouseUpClick(object sender)
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ConfirmFinishButtonClose_OnMouseUpClick");
        	}

            // Sends the player back to the crystal button, which re-hooks its handler for another
            // try.
            ShowSpeedUpBuildShip();
        }

        /// <summary>
        /// Click on ok confirm screen by speed up ship build
        /// </summary>
        private void ConfirmFinishButtonOk_OnMouseUpClick(object sender)
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ConfirmFinishButtonOk_OnMouseUpClick");
        	}

            HideConfirmSpeedUpBuildShip();
        }

        /// <summary>
        /// Confirm speed up by consume crystal
        /// </summary>
        private void HideConfirmSpeedUpBuildShip()
        {
            // Shared exit of the OK click and the timer: stopping and clearing the timer removes
            // m_BuildShipTimer_OnTotalTimeElapsed, the confirm window is hidden only if it is
            // still open (the timer path), and the build button collider is disabled so a second
            // ship cannot be ordered.
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();

            if (UIShipShop.Instance.ConfirmWindow != null)
            {
                UIShipShop.Instance.ConfirmWindow.Hide();
            }

            UIShipShop.Instance.BuildMoneyButton.GetComponent<Collider>().enabled = false;

            TutorialUtils.Instance.HideTutorialMovingObject();

            ShowCloseShipShop();
        }

        /// <summary>
        /// Show close ship shop
        /// </summary>
        private void ShowCloseShipShop()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowCloseShipShop");
        	}

            // Selection stays locked and only the window close button is enabled and hooked, so
            // closing the shop is the single action left.
            UIShipShop.Instance.ShipSelection.EnableInput = false;

            UIShipShop.Instance.WindowCloseButton.GetComponent<Collider>().enabled = true;

            UIShipShop.Instance.WindowCloseButton.AddCallback(ClickOnCloseShipShopHanlder);

            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipShop.Instance.WindowCloseButton.gameObject, RelativeDirections.Top);
        }

        /// <summary>
        /// Handler for click on close ship shop
        /// </summary>
        private void ClickOnCloseShipShopHanlder(object sender)
        {
            HideCloseShipShop();
        }

        /// <summary>
        /// Hide tutorial of select icon close ship shop
        /// </summary>
        private void HideCloseShipShop()
        {
            // Re-asserts the locked island buttons after the shop closes, because the window
            // manager was told in StartTutorial not to restore the UI when all windows close.
            IslandUIManager.Instance.DisableInputAndUIButtons = true;

            TutorialUtils.Instance.HideTutorialMovingObject();

            FinishModule_BuildShip();
        }

        // build ship
        private void FinishModule_BuildShip()
        {
            if( ModuleEventFinishBuildShip != null )
            {
                ModuleEventFinishBuildShip();
                return;
            }

            throw new UnImplementedModuleFinishEventException( "BuildShip" );
        }

        // goto battle
        private void StartModule_GoToBattle()
        {
            // Camera input is disabled for the battle prompt, as in the welcome module.
            CameraManager.DisableInput( true );

            var _battleMissionNumber = 1;

            if (m_TutorialType == TutorialTypes.StartsWithBattle)
            {
                _battleMissionNumber = 1;
            }

            // One or more single missions already open means the tutorial battle was played, so
            // the module ends at once.
            if (GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen >= _battleMissionNumber)
            {
                FinishModule_GoToBattle();
                return;
            }

            bool _unitDamaged = false;

		    // A unit with 0 or less health, or one marked as defence, is also taken as proof that
		    // the battle happened. For example, three units where one has currentHealth 0 makes
		    // the module skip even with no missions open.
		    foreach ( var _unitData in GameSettings.Instance.Player.PlayerUnits.Values ) 
            {
                if(_unitData.currentHealth <= 0 || _unitData.isDefence)
                {
                    _unitDamaged = true;
                }
            }

            if (_unitDamaged)
            {
                FinishModule_GoToBattle();
                return;
            }

            if ( UnityEngine.Debug.isDebugBuild ) 
            {
                UnityEngine.Debug.Log("ShowGoToBattle");
            }

            TutorialUtils.Instance.ShowTutorialGirl( "GoToBattle", RelativeDirections.Left );

			// The Attack button and its title are turned on here for the prompt, and
			// HideGoToBattle turns the button off again after the click.
			IslandUIManager.Instance.Attack.gameObject.SetActive( true );
			IslandUIManager.Instance.AttackTitleParent.gameObject.SetActive( true );

            IslandUIManager.Instance.Attack.AddCallback(ClickOnToBattleButton);

            TutorialUtils.Instance.ShowGUITutorialArrow(IslandUIManager.Instance.Attack.gameObject, RelativeDirections.Top);
        }

        /// <summary>
        /// Click on to battle button
        /// </summary>
        private void ClickOnToBattleButton(object sender)
        {
            HideGoToBattle();
        }

        /// <summary>
        /// Hide the notify of got to battle
        /// </summary>
        private void HideGoToBattle()
        {
			IslandUIManager.Instance.Attack.gameObject.SetActive( false );

            TutorialUtils.Instance.HideTutorialGirl();

            TutorialUtils.Instance.HideTutorialMovingObject();

            // The battle type window opens asynchronously, so the next step waits for
            // SelectBattleType.Instance.
            StartCoroutine(ShowSelectBattleTypeAfterLoad());
        }

        /// <summary>
        /// Wait load of select battle type windows
        /// </summary>
        private IEnumerator ShowSelectBattleTypeAfterLoad()
        {
            while (SelectBattleType.Instance == null)
                yield return null;

            ShowBattleTypeSelection();
        }

        /// <summary>
        /// Show the icon of select battle type
        /// </summary>
        private void ShowBattleTypeSelection()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowBattleTypeSelection");
        	}

            // The window's own input and the island UI are disabled, and then only the PVE action
            // button's collider is enabled, leaving it as the only clickable button.
            SelectBattleType.Instance.DisableInput(true);

            IslandUIManager.Instance.DisableInputAndAllUI = true;

            SelectBattleType.Instance.PVEData.ActionButton.GetComponent<Collider>().enabled = true;

            SelectBattleType.Instance.PVEData.ActionButton.AddCallback(BattleTypeMapHanlder);

            TutorialUtils.Instance.ShowGUITutorialArrow(SelectBattleType.Instance.PVEData.ActionButton.GetComponentInChildren<UISprite>().gameObject, RelativeDirections.Top);
        }

        /// <summary>
        /// Handler for map label click
        /// </summary>
        private void BattleTypeMapHanlder(object sender)
        {
            HideBattleTypeSelection();
        }

        /// <summary>
        /// Hides the tutorial of select battle type.
        /// </summary>
        private void HideBattleTypeSelection()
        {
            TutorialUtils.Instance.HideTutorialMovingObject();

            StartCoroutine(ShowSingleMissionBattleAfterLoad());
        }

        /// <summary>
        /// Wait load of select mission windows
        /// </summary>
        private IEnumerator ShowSingleMissionBattleAfterLoad()
        {
            // Waits for IsInit on the existing SelectMission instance, so the Play button and
            // TutorialObj are ready before they are hooked.
            while (!SelectMission.Instance.IsInit)
                yield return null;

            ShowSingleMissionBattle();
        }

        /// <summary>
        /// Show the icon of select single mission battle type
        /// </summary>
        private void ShowSingleMissionBattle()
        {
            if( UnityEngine.Debug.isDebugBuild ) 
            {
                UnityEngine.Debug.Log("ShowSingleMissionBattle");
            }

            IslandUIManager.Instance.DisableInputAndAllUI = true;

            SelectMission.Instance.DisableInputForTutorial(true);

            // ResetEvents clears the Play button's existing callbacks, so tapping it runs only the
            // tutorial handler and not the normal mission start.
            SelectMission.Instance.Play.ResetEvents();
            SelectMission.Instance.Play.AddCallback(ClickOnBattleButtonHandler);

            TutorialUtils.Instance.ShowGUITutorialArrow(SelectMission.Instance.TutorialObj.gameObject, RelativeDirections.Left);
        }

        /// <summary>
        /// Prepare battle data and load scene
        /// </summary>
        /// <param name="sender"></param>
        private void ClickOnBattleButtonHandler(object sender)
        {
            // The battle begins only after the server answers; StartBattleRecived receives the
            // response object.
            GameSettings.Instance.Player.RequestStartTutorialBattle2(StartBattleRecived);
        }

        /// <summary>
        /// Start battle and send analytics
        /// </summary>
        /// <param name="data"></param>
        private void StartBattleRecived(SFSObject data)
        {
            // Step5 on the first run, a restart event on later ones, in the same pattern as the
            // ship shop step.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialStartSingleBattle))
            {
                melritec.unity.analytics.Analytics.TrackTutorialStepAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialStartSingleBattle ),
                    melritec.unity.analytics.Analytics.TutorialSteps.Step5 );

                AnalyticsEvents.OneTimeEventCall( AnalyticsEvents.AnalyticsEventTypes.TutorialStartSingleBattle );
            }
            else
            {
                melritec.unity.analytics.Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents ), 
                    AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialStartSingleBattle ) );
            }

            melritec.unity.analytics.Analytics.Dispatch();

            // The server data is handed to the battle scene through a static field and the map is
            // loaded; this object survives the load, and the interactive path of the module ends
            // here without calling FinishModule_GoToBattle, so the chain continues only when
            // StartTutorial runs again and the earlier modules skip themselves.
            melritec.unity.pirates.Battle.MissionCreateObjects.BattleData = data;
            UnityEngine.Application.LoadLevel( "Tutorial2_map" );
        }

        private void FinishModule_GoToBattle()
        {
            if( ModuleEventFinishGoToBattle != null )
            {
                ModuleEventFinishGoToBattle();
                return;
            }

            throw new UnImplementedModuleFinishEventException("ShowGoToBattle");
        }

        // tutorial repair and upgrade ship
        /// <summary>
        /// Select shipyard to repear ship.
        /// </summary>
        private void StartModule_SelectShipyardToRepairShip()
        {
            // Decides which hint to show: any damaged unit gives "RepairShip"; with none damaged,
            // a ship with a body upgrade ends the module; with no upgrade and the inline hook set,
            // the hint becomes "UpgradeShip"; with neither, the module ends.
            string _tipText = "RepairShip";

            bool _unitDamaged = UnitsDamaged();
            if (!_unitDamaged)
            {
                if ( ShipsHasUpgrade() )
                {
                    FinishModule_RepairAndUpgradeShips();
                    return;
                }
                else
                {
                    if( InlineModuleEventRepairAndUpgradeShip != null )
                    {
                        _tipText = "UpgradeShip";
                        m_UpgradeShipTutorialGirlWasShowed = true;
                    }
                    else
                    {
                        FinishModule_RepairAndUpgradeShips();
                        return;
                    }
                }
            }

            // The shipyard is tapped on the island with an in-game raycast first; the upgrade icon
            // in the shipyard menu is handled afterwards by a GUI raycast.
            m_IconTypeShow = IslandBuilding.MenuIconTypes.ManageShipsButton;
            m_GUICamera = IslandUIManager.Instance.cam;

            OnClick += new ClickEventHandler( ClickOnShipyardToRepairShip );
            m_isIngameRaycast = true;

            TutorialUtils.Instance.ShowTutorialGirl( _tipText, RelativeDirections.Left );
            TutorialUtils.Instance.ShowIngameTutorialArrow( Shipyard.Instance.gameObject, null );

			// A repair or upgrade already in progress gets a countdown equal to its remaining
			// time, truncated to whole seconds by the int cast (for example 12.8 s becomes 12), so
			// the module can finish when that work completes.
			if ( ShipUpgrater.Instance.isAnyShipRepairing ) 
			{
				m_Timer.Init( (float)(int)ShipUpgrater.Instance.RepairTimeLeft.TotalSeconds );
				m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler( m_Timer_OnRepairShipCompleteTimeElapsed );
				m_Timer.StartCountdown();
			}
			else if ( ShipUpgrater.Instance.isAnyShipUpgrading ) 
			{
				m_Timer.Init( (float)(int)ShipUpgrater.Instance.UpgradeTimeLeft.TotalSeconds );
				m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler( m_Timer_OnUpgradeShipCompleteTimeElapsed );
				m_Timer.StartCountdown();
			}
		}

		/// <summary>
		/// The repair ended before the player opened the shipyard: the tap handler is dropped, any
		/// selected building is unselected, and the module ends through HideShipUpgradeClose.
		/// </summary>
		void m_Timer_OnRepairShipCompleteTimeElapsed( melritec.unity.pirates.timer.Timer sender )
		{
			m_isIngameRaycast = false;
			OnClick -= ClickOnShipyardToRepairShip;

			if ( IslandManager.Instance.SelectedBuilding != null )
			{
				IslandManager.Instance.SelectedBuilding.UnselectBuilding();
			}

			HideShipUpgradeClose();
		}

		/// <summary>
		/// Same exit as the repair countdown, for an upgrade that finished before the player opened
		/// the shipyard.
		/// </summary>
		void m_Timer_OnUpgradeShipCompleteTimeElapsed( melritec.unity.pirates.timer.Timer sender )
		{
			m_isIngameRaycast = false;
			OnClick -= ClickOnShipyardToRepairShip;

			if ( IslandManager.Instance.SelectedBuilding != null ) 
			{
				IslandManager.Instance.SelectedBuilding.UnselectBuilding();
			}

			HideShipUpgradeClose();
		}

        /// <summary>
        /// If we click on shipyard - show shipshop
        /// </summary>
        /// <param name="clickedObj">Object to check for name</param>
        private void ClickOnShipyardToRepairShip( GameObject clickedObj )
        {
            // Same name filter as the build module; a null from a tap that hits nothing is
            // ignored.
            if (clickedObj != null && clickedObj.name.Contains("Shipyard"))
            {
                HideSelectShipyardToRepairShip();
            }
        }

        /// <summary>
        /// Hide click building.
        /// </summary>
        private void HideSelectShipyardToRepairShip()
        {
            m_isIngameRaycast = false;

            // A new delegate built from the same method compares equal to the subscribed one, so
            // this removal still takes effect.
            OnClick -= new ClickEventHandler(ClickOnShipyardToRepairShip);

            TutorialUtils.Instance.HideTutorialGirl();

            TutorialUtils.Instance.HideTutorialMovingObject();

            ShowClickOnShipUpgrade();
        }

        /// <summary>
        /// True as soon as any unit has a body upgrade level above 0; with no units it returns
        /// false.
        /// </summary>
        private bool ShipsHasUpgrade()
        {
            bool _shipsHaveUpgrade = false;
            foreach (var _unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if(_unit.bodyUpgradeLvl > 0)
                {
                    _shipsHaveUpgrade = true;
                    break;
                }
            }

            return _shipsHaveUpgrade;
        }

        /// <summary>
        /// Show the register shipyard
        /// </summary>
        private void ShowClickOnShipUpgrade()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowClickOnShipUpgrade");
        	}

            m_IconTypeShow = IslandBuilding.MenuIconTypes.ManageShipsButton;

            Shipyard.Instance.SelectBuilding();

            // Entry 3 of the shipyard menu gets the arrow, and the click is matched by the name
            // "Upgrade".
            TutorialUtils.Instance.ShowGUITutorialArrow(Shipyard.Instance.MenuList[3], RelativeDirections.Top);

            OnClick += ClickOnShipUpgrade;

            m_isGUIRaycast = true;
        }

        /// <summary>
        /// Select shipyard clicked or not
        /// </summary>
        private void ClickOnShipUpgrade(GameObject clickedObj)
        {
            if (clickedObj != null && clickedObj.name.Contains("Upgrade"))
            {
                HideClickOnShipUpgrade();
            }
        }

        /// <summary>
        /// Hide the tutorial of select shipyard
        /// </summary>
        private void HideClickOnShipUpgrade()
        {
            OnClick -= ClickOnShipUpgrade;

            m_isGUIRaycast = false;

            TutorialUtils.Instance.HideTutorialMovingObject();

            // Step8 on the first run, a restart event on later ones.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialOpenShipUpgrade))
            {
                melritec.unity.analytics.Analytics.TrackTutorialStepAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialOpenShipUpgrade ),
                    melritec.unity.analytics.Analytics.TutorialSteps.Step8 );

                AnalyticsEvents.OneTimeEventCall( AnalyticsEvents.AnalyticsEventTypes.TutorialOpenShipUpgrade );
            }
            else
            {
                melritec.unity.analytics.Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents ), 
                    AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialOpenShipUpgrade ) );
            }

            melritec.unity.analytics.Analytics.Dispatch();

            // Waits for the upgrade window to exist before choosing which ship to repair.
            StartCoroutine(ShowShipToRepairingAfterLoad());
        }

        /// <summary>
        /// Wait load of ship upgradeer
        /// </summary>
        private IEnumerator ShowShipToRepairingAfterLoad()
        {
            while (UIShipUpgrade.Instance == null)
                yield return null;

            ShowShipToRepairingOrUpgrading();
        }

        /// <summary>
        /// Show the tutorial of ship upgradeer
        /// </summary>
        private void ShowShipToRepairingOrUpgrading()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowShipToRepairing");
        	}

            // The window's input is disabled, so only the buttons this step enables or hooks
            // respond.
            UIShipUpgrade.Instance.DisableInput(true);

            melritec.unity.pirates.ui.shipManager.UIShipManagerCell _cellToRepair = null;

            // Takes the first cell, in list order, whose unit's current health is below its
            // maximum; each cell's UnitID is looked up in PlayerUnits to read that health.
            foreach (var _cell in UIShipUpgrade.Instance.ShipSelection.CellsList)
            {
                var _unitData = GameSettings.Instance.Player.PlayerUnits[_cell.UnitInCell.UnitID];

                if (_unitData.currentHealth < _unitData.health)
                {
                    _cellToRepair = _cell;
                    break;
                }
            }

            if (_cellToRepair != null)
            {
                // The damaged ship is selected only if it is not already the window's selected
                // unit, which avoids reselecting the current cell.
                if( GameSettings.Instance.Player.PlayerUnits[_cellToRepair.UnitInCell.UnitID] != UIShipUpgrade.Instance.SelectedUnit )
                {
			        UIShipUpgrade.Instance.ShipSelection.SelectUnit( _cellToRepair );
                }

                UIShipUpgrade.Instance.WindowCloseButton.GetComponent<Collider>().enabled = false;

                // If no repair is running, the player is led to the repair button; otherwise the
                // island-level repair countdown handler is swapped for
                // RepairTimer_OnTotalTimeElapsed, and the step jumps straight to the crystal
                // speed-up.
                if (!ShipUpgrater.Instance.isAnyShipRepairing)
                {
                    UIShipUpgrade.Instance.RepairButton.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(RepairShipButton_OnMouseUpClick);

                    TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.RepairButton.transform.GetChild(2).gameObject, RelativeDirections.Left);
                }
                else
                {
					m_Timer.OnTotalTimeElapsed -= m_Timer_OnRepairShipCompleteTimeElapsed;
                    m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler(RepairTimer_OnTotalTimeElapsed);
                    ShowSpeedUpRepairShip();
                }
            }
            else if( InlineModuleEventRepairAndUpgradeShip != null )
            {
                InlineModuleEventRepairAndUpgradeShip();
            }
            else
            {
                ShowBackToIsland();
            }
        }

        /// <summary>
        /// Click repair ship button
        /// </summary>
        private void RepairShipButton_OnMouseUpClick(object sender)
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.Log("RepairShipButton_OnMouseUpClick");
            }

            // Step9 is tracked only the first time, with no restart event on later runs.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialRepairShip))
            {
                melritec.unity.analytics.Analytics.TrackTutorialStepAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialRepairShip ),
                    melritec.unity.analytics.Analytics.TutorialSteps.Step9 );

                AnalyticsEvents.OneTimeEventCall( AnalyticsEvents.AnalyticsEventTypes.TutorialRepairShip );
                melritec.unity.analytics.Analytics.Dispatch();
            }

            HideShipToRepairing();

            // The repair starts asynchronously, so the next step waits until ShipUpgrater reports
            // a repair in progress.
            StartCoroutine(ShowSpeedUpRepairShipAfterLoad());
        }

        /// <summary>
        /// Hide the ship repaire tutorial
        /// </summary>
        private void HideShipToRepairing()
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.Log("HideShipToRepairing");
            }

            if (!m_RepairShipAnalyticsSend)
            {
                m_RepairShipAnalyticsSend = true;
            }

            UIShipUpgrade.Instance.RepairButton.OnMouseUpClick -= RepairShipButton_OnMouseUpClick;
            TutorialUtils.Instance.HideTutorialMovingObject();
        }

        /// <summary>
        /// Times the out for repair ship
        /// </summary>
        /// <param name="timer">Timer.</param>
        private void RepairTimer_OnTotalTimeElapsed(melritec.unity.pirates.timer.Timer sender)
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("RepairTimer_OnTotalTimeElapsed");
        	}

            // Countdown path: the repair finished by itself, so an open confirm screen is hidden
            // and the step ends as if OK had been pressed.
            if (UIShipUpgrade.Instance.ConfirmFinishScreen != null)
            {
                UIShipUpgrade.Instance.ConfirmFinishScreen.Hide();
            }

            HideConfirmSpeedUpRepair();
        }

        /// <summary>
        /// Wait speed up screen window load
        /// </summary>
        private IEnumerator ShowSpeedUpRepairShipAfterLoad()
        {
            while (!ShipUpgrater.Instance.isAnyShipRepairing)
                yield return null;

            // The remaining repair time is read only after the repair starts and truncated to
            // whole seconds before it is used to init the timer.
            int leftSeconds = (int)ShipUpgrater.Instance.RepairTimeLeft.TotalSeconds;

            // The crystal button is kept inert until ShowSpeedUpRepairShip re-enables it, after
            // the timer is already running.
            UIShipUpgrade.Instance.FinishButtonCrystal.GetComponent<Collider>().enabled = false;

            m_Timer.Init(leftSeconds);
            m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler(RepairTimer_OnTotalTimeElapsed);
            m_Timer.StartCountdown();

            ShowSpeedUpRepairShip();
        }

        /// <summary>
        /// Show the speed up ship repairing
        /// </summary>
        private void ShowSpeedUpRepairShip()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowSpeedUpRepairShip");
        	}

            UIShipUpgrade.Instance.FinishButtonCrystal.GetComponent<Collider>().enabled = true;

            // Subscribes again on each show; HideSpeedUpRepairShip removes it once the button is
            // clicked.
            UIShipUpgrade.Instance.FinishButtonCrystal.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(FinishRepair_OnMouseUpClick);

            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.FinishButtonCrystal.transform.GetChild(1).gameObject, RelativeDirections.Left);
        }

        /// <summary>
        /// Finish click repairing ship
        /// </summary>
        private void FinishRepair_OnMouseUpClick(object sender)
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.Log("FinishRepair_OnMouseUpClick");
            }

            HideSpeedUpRepairShip();
        }

        /// <summary>
        /// Hide the speed up ship repairing
        /// </summary>
        private void HideSpeedUpRepairShip()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("HideSpeedUpRepairShip");
        	}

            UIShipUpgrade.Instance.FinishButtonCrystal.OnMouseUpClick -= FinishRepair_OnMouseUpClick;

            // The confirm screen appears asynchronously after the crystal click, so it is awaited
            // before its buttons are hooked.
            StartCoroutine(ShowConfirmSpeedUpRepairAfterLoad());

            TutorialUtils.Instance.HideTutorialMovingObject();
        }

        /// <summary>
        /// Wait load speed up building confirm window
        /// </summary>
        private IEnumerator ShowConfirmSpeedUpRepairAfterLoad()
        {
            while (UIShipUpgrade.Instance.ConfirmFinishScreen == null)
                yield return null;

            ShowConfirmSpeedUpRepair();
        }

        /// <summary>
        /// Show the confirm screen to speed up building
        /// </summary>
        private void ShowConfirmSpeedUpRepair()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowConfirmSpeedUpRepair");
        	}

            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonOk.transform.GetChild(0).gameObject, RelativeDirections.Left);

            // Both buttons are hooked, but the close collider is then disabled, so the speed-up
            // must be confirmed.
            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonOk.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(ConfirmSpeedUpRepairOk_OnMouseUpClick);
            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonClose.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(ConfirmSpeedUpRepairClose_OnMouseUpClick);

            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonClose.GetComponent<Collider>().enabled = false;
        }

        /// <summary>
        /// Click on confirm close speed up repairing
        /// </summary>
        private void ConfirmSpeedUpRepairClose_OnMouseUpClick(object sender)
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ConfirmSpeedUpRepairClose_OnMouseUpClick");
        	}

            // Unhooks both confirm buttons so a later return to this step does not stack handlers,
            // and goes back to the crystal button.
            TutorialUtils.Instance.HideTutorialMovingObject();

            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonOk.OnMouseUpClick -= ConfirmSpeedUpRepairOk_OnMouseUpClick;
            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonClose.OnMouseUpClick -= ConfirmSpeedUpRepairClose_OnMouseUpClick;

            ShowSpeedUpRepairShip();
        }

        /// <summary>
        /// Finish click confirm speed up repairing
        /// </summary>
        private void ConfirmSpeedUpRepairOk_OnMouseUpClick(object sender)
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
				UnityEngine.Debug.Log("ConfirmSpeedUpRepairOk_OnMouseUpClick");
        	}

            HideConfirmSpeedUpRepair();
        }

        /// <summary>
        /// Hides the confirm speed up repairing
        /// </summary>
        private void HideConfirmSpeedUpRepair()
        {
        	// Shared by the OK click and the repair countdown; the button handlers are removed
        	// only while the confirm screen still exists.
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("HideConfirmSpeedUpRepair");
        	}

            m_Timer.StopCountdown();
            m_Timer.ResetEvents();

            if (UIShipUpgrade.Instance.ConfirmFinishScreen != null)
            {
                UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonOk.OnMouseUpClick -= ConfirmSpeedUpRepairOk_OnMouseUpClick;
                UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonClose.OnMouseUpClick -= ConfirmSpeedUpRepairClose_OnMouseUpClick;
            }

            TutorialUtils.Instance.HideTutorialMovingObject();

            // Waits until no ship is repairing and then runs the selection step again, so every
            // damaged ship is repaired in turn; the loop ends when no cell shows lost health.
            StartCoroutine(ShowOtherShipToRepairingAfterLoad());
        }

        /// <summary>
        /// Wait load of ship upgradeer
        /// </summary>
        private IEnumerator ShowOtherShipToRepairingAfterLoad()
        {
            while (ShipUpgrater.Instance.isAnyShipRepairing)
                yield return null;

            ShowShipToRepairingOrUpgrading();
        }

        // Show requirs to upgrade ship
        private void ShowUpgradeShip()
        {
			// If an upgrade is already running, the island-level upgrade handler is swapped for
			// UpgradeTimer_OnTotalTimeElapsed and the step goes straight to the speed-up, which
			// re-inits the timer.
			UnityEngine.Debug.Log("ShowUpgradeShip");

			if ( ShipUpgrater.Instance.isAnyShipUpgrading ) 
			{
				m_Timer.OnTotalTimeElapsed -= m_Timer_OnUpgradeShipCompleteTimeElapsed;
				m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler( UpgradeTimer_OnTotalTimeElapsed );

                ShowSpeedUpShipUpgrading();
                return;
			}

			// Only the first entry of UpgradeButtons is pointed at, hooked and enabled.
			TutorialUtils.Instance.ShowGUITutorialArrow( UIShipUpgrade.Instance.UpgradeButtons[0].transform.GetChild(0).gameObject, RelativeDirections.Right );

            UIShipUpgrade.Instance.UpgradeButtons[0].ClickHandler.AddCallback(UpgradeButtonsClickHandler);
            UIShipUpgrade.Instance.UpgradeButtons[0].GetComponent<Collider>().enabled = true;

			// The upgrade hint is shown here only if the repair module has not already shown it;
			// any GUI tap that hits a collider hides it, while a tap that hits nothing leaves it
			// up.
			if ( !m_UpgradeShipTutorialGirlWasShowed ) 
			{
				m_isGUIRaycast = true;
				OnClick += ClickOnShipBodyUpgradeHandler;

				TutorialUtils.Instance.ShowTutorialGirl( "UpgradeShip", RelativeDirections.Right );
			}
		}

		/// <summary>
		/// The upgrade countdown ran out: the confirm screen is hidden if open, the timer is
		/// cleared, and the step waits to send the player back to the island.
		/// </summary>
		private void UpgradeTimer_OnTotalTimeElapsed( melritec.unity.pirates.timer.Timer timer )
		{
            if (UnityEngine.Debug.isDebugBuild)
            {
				UnityEngine.Debug.Log("RepairTimer_OnTotalTimeElapsed");
            }

            if (UIShipUpgrade.Instance.ConfirmFinishScreen != null)
            {
                UIShipUpgrade.Instance.ConfirmFinishScreen.Hide();
            }
			
            TutorialUtils.Instance.HideTutorialMovingObject();
			
			m_Timer.StopCountdown();
            m_Timer.ResetEvents();

            StartCoroutine(ShowBackToIslandAfterLoad());
		}

        /// <summary>
        /// If clicked on ship to body upgrade then hide notify
        /// </summary>
        private void ClickOnShipBodyUpgradeHandler(GameObject clickedObj)
        {
            // Fires on the first GUI hit of any kind, whatever object it is, and removes itself so
            // the hint is hidden only once.
            OnClick -= ClickOnShipBodyUpgradeHandler;

            m_isGUIRaycast = false;

            TutorialUtils.Instance.HideTutorialGirl();
        }

        /// <summary>
        /// Close upgrade tutorial
        /// </summary>
        private void UpgradeButtonsClickHandler(object sender)
        {
		    // Removes its own callback before moving on, so a second press of the same button does
		    // not start this step again.
		    UIShipUpgrade.Instance.UpgradeButtons[0].ClickHandler.RemoveCallback(UpgradeButtonsClickHandler);
            TutorialUtils.Instance.HideTutorialMovingObject();

            ShowUpgradeShipBody();
        }

        private void ShowUpgradeShipBody()
        {
            // The arrow anchor is the first UISprite found under the money upgrade button.
            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.UpgradeButtonMoney.transform.GetComponentInChildren<UISprite>().gameObject, RelativeDirections.Left);

            UIShipUpgrade.Instance.UpgradeButtonMoney.AddCallback(UpgradeShipClickHandler);
        }

        /// <summary>
        /// Upgrade ship body by resources
        /// </summary>
        private void UpgradeShipClickHandler(object sender)
        {
            UIShipUpgrade.Instance.UpgradeButtonMoney.RemoveCallback(UpgradeShipClickHandler);

            TutorialUtils.Instance.HideTutorialMovingObject();

            // Step10 is tracked only the first time, with no restart event on later runs.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialUpgradeShipHull))
            {
                melritec.unity.analytics.Analytics.TrackTutorialStepAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialUpgradeShipHull ),
                    melritec.unity.analytics.Analytics.TutorialSteps.Step10 );

                AnalyticsEvents.OneTimeEventCall( AnalyticsEvents.AnalyticsEventTypes.TutorialUpgradeShipHull );
                melritec.unity.analytics.Analytics.Dispatch();
            }

            // The upgrade starts asynchronously, so the speed-up step waits until ShipUpgrater
            // reports one in progress.
            StartCoroutine(ShowSpeedUpShipUpgradingAfterLoad());
        }

        /// <summary>
        /// Wait load speed up repair
        /// </summary>
        private IEnumerator ShowSpeedUpShipUpgradingAfterLoad()
        {
            while (!ShipUpgrater.Instance.isAnyShipUpgrading)
                yield return null;

            ShowSpeedUpShipUpgrading();
        }

        /// <summary>
        /// Show the tutorial to speed up ship repairing
        /// </summary>
        private void ShowSpeedUpShipUpgrading()
        {
            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.FinishButtonCrystal.transform.GetChild(1).gameObject, RelativeDirections.Left);

            UIShipUpgrade.Instance.FinishButtonCrystal.AddCallback(SpeedUpShipUpgradingFinishButtonCrystalClickHandler);
            UIShipUpgrade.Instance.FinishButtonCrystal.GetComponent<Collider>().enabled = true;

			// The timer is re-inited from the remaining upgrade time, truncated to whole seconds;
			// removing the handler before adding it keeps a single subscription when this method
			// is reached again from ShowUpgradeShip.
			m_Timer.Init( (float)(int)ShipUpgrater.Instance.UpgradeTimeLeft.TotalSeconds );
			m_Timer.OnTotalTimeElapsed -= UpgradeTimer_OnTotalTimeElapsed;
			m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler(UpgradeTimer_OnTotalTimeElapsed);
			m_Timer.StartCountdown();
        }

        /// <summary>
        /// Click on finish speed up ship reparing by crystal
        /// </summary>
        private void SpeedUpShipUpgradingFinishButtonCrystalClickHandler(object sender)
        {
            // Removes its own callback before moving on, so the confirm screen is awaited once per
            // click.
            UIShipUpgrade.Instance.FinishButtonCrystal.RemoveCallback(SpeedUpShipUpgradingFinishButtonCrystalClickHandler);

            TutorialUtils.Instance.HideTutorialMovingObject();

            StartCoroutine(ShowSpeedUpShipUpgradingConfirmAfterLoad());
        }

        /// <summary>
        /// Wait load speed up repair confirm window
        /// </summary>
        private IEnumerator ShowSpeedUpShipUpgradingConfirmAfterLoad()
        {
            while (UIShipUpgrade.Instance.ConfirmFinishScreen == null)
                yield return null;
            ShowSpeedUpShipUpgradingConfirm();
        }

        /// <summary>
        /// Show the confirm screen to speed up ship repairing
        /// </summary>
        private void ShowSpeedUpShipUpgradingConfirm()
        {
            // Both buttons are hooked, but the close collider is disabled straight away, so OK is
            // the path forward.
            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonOk.transform.GetChild(0).gameObject, RelativeDirections.Left);

            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonOk.AddCallback(ConfirmFinishScreenButtonOkClickHandler);
            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonClose.AddCallback(ConfirmFinishScreenButtonCloseClickHandler);

            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonClose.GetComponent<Collider>().enabled = false;
        }

        /// <summary>
        /// Click on close speed up ship repairing confirm screen
        /// </summary>
        private void ConfirmFinishScreenButtonCloseClickHandler(object sender)
        {
            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonOk.RemoveCallback(ConfirmFinishScreenButtonCloseClickHandler);

            ShowSpeedUpShipUpgrading();
        }

        /// <summary>
        /// Finish click confirm speed up ship repairing
        /// </summary>
        private void ConfirmFinishScreenButtonOkClickHandler(object sender)
        {
            // Confirmed speed-up: the countdown and its handlers are cleared first, so
            // UpgradeTimer_OnTotalTimeElapsed cannot also run the return-to-island step.
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();

            UIShipUpgrade.Instance.ConfirmFinishScreen.ButtonOk.RemoveCallback(ConfirmFinishScreenButtonOkClickHandler);

            TutorialUtils.Instance.HideTutorialMovingObject();

            StartCoroutine(ShowBackToIslandAfterLoad());
        }

        /// <summary>
        /// Waits load speed up repair confirm screen
        /// </summary>
        private IEnumerator ShowBackToIslandAfterLoad()
        {
            // Waits until the confirm screen is gone, that is until
            // UIShipUpgrade.Instance.ConfirmFinishScreen becomes null, before pointing at the
            // close button.
            while (UIShipUpgrade.Instance.ConfirmFinishScreen != null)
                yield return null;
            ShowBackToIsland();
        }

        /// <summary>
        /// Show the tutorial of back to island
        /// </summary>
        private void ShowBackToIsland()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowBackToIsland");
        	}

            // Ship selection and every upgrade button collider are disabled, so the window close
            // button is the only thing left to press.
            TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.WindowCloseButton.gameObject, RelativeDirections.Top);

            UIShipUpgrade.Instance.ShipSelection.EnableInput = false;

            UIShipUpgrade.Instance.WindowCloseButton.GetComponent<Collider>().enabled = true;

            UIShipUpgrade.Instance.WindowCloseButton.AddCallback(OnShipUpgradeClose);

            foreach ( UIUpgradeButton _upgradeButton in UIShipUpgrade.Instance.UpgradeButtons ) 
            {
				_upgradeButton.GetComponent<Collider>().enabled = false;
			}
        }

        private void OnShipUpgradeClose(object sender)
        {
            HideShipUpgradeClose();
        }
        /// <summary>
        /// Hide the notify to close utpgradeer
        /// </summary>
        private void HideShipUpgradeClose()
        {
			// All ways out of the repair and upgrade module end here, including the two island
			// countdown handlers that never open the window.
			TutorialUtils.Instance.HideTutorialMovingObject();
			
            FinishModule_RepairAndUpgradeShips();
        }

        // finish repair and upgrade
        private void FinishModule_RepairAndUpgradeShips()
        {
            // Invokes the next module; in both wirings this is the villa and rum module.
            if( ModuleEventFinishRepairAndUpgradeShip != null )
            {
                ModuleEventFinishRepairAndUpgradeShip();
                return;
            }

            throw new UnImplementedModuleFinishEventException("RepairAndUpgradeShips");
        }

        // second battle
        /// <summary>
        /// Click on port to place defence units.
        /// </summary>
        private void StartModule_SelectPortToPlaceDefenceUnits()
        {
            if( UnityEngine.Debug.isDebugBuild ) 
            {
                UnityEngine.Debug.Log("ShowSelectPortToPlaceDefenceUnits");
            }

            bool _unitOnShield = false;

            foreach (var _unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (_unit.isDefence)
                {
                    _unitOnShield = true;
                    break;
                }
            }

            if (_unitOnShield)
            {
                FinishModule_SelectPortToPlaceDefenceUnits();
                return;
            }

            IslandUIManager.Instance.DisableInputAndUIButtons = true;

            TutorialUtils.Instance.ShowTutorialGirl("SelectPort", RelativeDirections.Left);

            TutorialUtils.Instance.ShowIngameTutorialArrow(Port.Instance.gameObject, null);

            OnClick += ClickOnPort;

            m_isIngameRaycast = true;
        }

        /// <summary>
        /// Select port to place defence units
        /// </summary>
        private void ClickOnPort( GameObject clickedObj )
        {
            if (clickedObj != null && clickedObj.name.Contains("Port"))
            {
                m_IconTypeShow = IslandBuilding.MenuIconTypes.ChooseUnitScreen;
                Port.Instance.SelectBuilding();

                HideSelectPortToPlaceDefenceUnits();
            }
        }

        private void HideSelectPortToPlaceDefenceUnits()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("HideSelectPortToPlaceDefenceUnits");
        	}

            m_isIngameRaycast = false;

            OnClick -= ClickOnPort;

            TutorialUtils.Instance.HideTutorialMovingObject();

            TutorialUtils.Instance.HideTutorialGirl();

            ShowSelectShipDefenceIcon();
        }

        private void ShowSelectShipDefenceIcon()
        {
            if( UnityEngine.Debug.isDebugBuild ) 
            {
                UnityEngine.Debug.Log("ShowSelectShipDefenceIcon");
            }

            OnClick += ClickOnDefenceUnits;

            m_isGUIRaycast = true;

            TutorialUtils.Instance.ShowGUITutorialArrow(Port.Instance.MenuList[2], RelativeDirections.Top);
        }

        private void ClickOnDefenceUnits( GameObject clickedObj )
        {
            if (clickedObj != null && clickedObj.name.Contains("Ship Manager"))
            {
                HideSelectShipDefenceIcon();
            }
        }

        private void HideSelectShipDefenceIcon()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("HideSelectShipDefenceIcon");
        	}

            m_isGUIRaycast = false;

            OnClick -= ClickOnDefenceUnits;

            StartCoroutine(WaitDefenceUnitPlacerLoad());
        }

        /// <summary>
        /// Waits load of defence unit placer
        /// </summary>
        private IEnumerator WaitDefenceUnitPlacerLoad()
        {
            CameraManager.BlockMoving = true;

            while (UIDefenceUnitSelection.UIDefenceUnitSelectionInstance == null || CameraManager.Instance.CameraAutoMoving)
                yield return null;

            ShowPlaceFirstShipToDefence();
        }

        // Show the begin of placing units near border defences
        private void ShowPlaceFirstShipToDefence()
        {
            Debug.Log( "ShowPlaceFirstShipToDefence" );

            CameraManager.BlockMoving = true;

            UIDefenceUnitSelection.UIDefenceUnitSelectionInstance.ButtonClose.GetComponent<Collider>().enabled = false;

            UIDefenceUnitSelection.UIDefenceUnitSelectionInstance.CollectShipsButton.GetComponent<Collider>().enabled = false;

            TutorialUtils.Instance.ShowTutorialHand( UIShipManager.Instance.CellsList[0].transform.position,
                new Vector3( 5, 0, -10 ), Camera.main, IslandUIManager.Instance.cam );

            m_DefencePlaceObj = (DefenceUnitPlacer)FindObjectOfType( typeof( DefenceUnitPlacer ) );

            m_DefencePlaceObj.OnUnitPlace += PlaceFirstShipToDefence;
        }

        /// <summary> 
        /// Handler for placing unit
        /// </summary>
        private void PlaceFirstShipToDefence( Ship unit )
        {
            unit.GetComponent<Collider>().enabled = false;

            m_PlacedUnits.Add(unit);

            HidePlaceFirstShipToDefence();
        }

        /// <summary>
        /// Hide first place of ship to defence
        /// </summary>
        private void HidePlaceFirstShipToDefence()
        {
            Debug.Log("HidePlaceFirstShipToDefence");

            m_DefencePlaceObj.OnUnitPlace -= PlaceFirstShipToDefence;

            ShowCloseDefenceUnitPlacer();

            if( !m_PlaceUnitSend )
            {
                m_PlaceUnitSend = true;
            }
        }

        /// <summary>
        /// Show the tutorial of place ship to defence
        /// </summary>
        private void ShowPlaceSecondShipToDefence()
        {
            UnityEngine.Debug.Log("ShowPlaceSecondShipToDefence");

            TutorialUtils.Instance.ShowTutorialHand(UIShipManager.Instance.CellsList[1].transform.position,
                Vector3.zero, IslandUIManager.Instance.cam, Camera.main);

            m_DefencePlaceObj.OnUnitPlace += HidePlaceSecondShipToDefence;
        }

        /// <summary>
        /// Hide tutorial of placing second ship to border defence
        /// </summary>
        private void HidePlaceSecondShipToDefence( Ship unit )
        {
            UnityEngine.Debug.Log("HidePlaceSecondShipToDefence");

            unit.GetComponent<Collider>().enabled = false;

            m_PlacedUnits.Add( unit );

            m_DefencePlaceObj.OnUnitPlace -= HidePlaceSecondShipToDefence;

            TutorialUtils.Instance.HideTutorialHand();

            ShowCloseDefenceUnitPlacer();
        }

        /// <summary>
        /// Show the close defence unit placer
        /// </summary>
        private void ShowCloseDefenceUnitPlacer()
        {
            UnityEngine.Debug.Log("ShowCloseDefenceUnitPlacer");

            TutorialUtils.Instance.ShowGUITutorialArrow(UIDefenceUnitSelection.UIDefenceUnitSelectionInstance.ButtonClose.gameObject, RelativeDirections.Left);

            UIDefenceUnitSelection.UIDefenceUnitSelectionInstance.ButtonClose.GetComponent<Collider>().enabled = true;

            UIDefenceUnitSelection.UIDefenceUnitSelectionInstance.ButtonClose.AddCallback(OnCloseDefenceUnitSelection);
        }

        private void OnCloseDefenceUnitSelection(object sender)
        {
            HideCloseDefenceUnitPlacer();
        }

        /// <summary>
        /// Hide place unit to defence
        /// </summary>
        private void HideCloseDefenceUnitPlacer()
        {
            UnityEngine.Debug.Log("HideCloseDefenceUnitPlacer");

            UIDefenceUnitSelection.UIDefenceUnitSelectionInstance.ButtonClose.RemoveCallback( OnCloseDefenceUnitSelection );

            UIDefenceUnitSelection.UIDefenceUnitSelectionInstance.CollectShipsButton.GetComponent<Collider>().enabled = true;

            TutorialUtils.Instance.HideTutorialMovingObject();

            StartCoroutine(ShowSelectShopAfterLoad());
        }

        /// <summary>
        /// Wait load of coll windows
        /// </summary>
        private IEnumerator ShowSelectShopAfterLoad()
        {
            while (UIDefenceUnitSelection.UIDefenceUnitSelectionInstance.gameObject.activeSelf)
                yield return null;

            FinishModule_SelectPortToPlaceDefenceUnits();
        }

        private void FinishModule_SelectPortToPlaceDefenceUnits()
        {
            if( ModuleEventFinishMoveShipsToDefence != null )
            {
                ModuleEventFinishMoveShipsToDefence();
                return;
            }

            throw new UnImplementedModuleFinishEventException("SelectPortToPlaceDefenceUnits");
        }

        // build structures
        /// <summary>
        /// Shows the shop to build villa.
        /// </summary>
        private void StartModule_ShopToBuildVilla()
        {
            if( UnityEngine.Debug.isDebugBuild ) 
            {
                UnityEngine.Debug.Log("ShowShopToBuildVilla");
            }

            // Thresholds by building count: 6 or more means both structures exist and the module
            // ends; exactly 5 means the villa was placed, so it is either sped up or the rum step
            // follows; 4 or fewer starts from the shop prompt.
            if (GameSettings.Instance.Player.PlayerBuildings.Count >= 6)
            {
                FinishModule_BuildStructures();
                return;
            }

            if (GameSettings.Instance.Player.PlayerBuildings.Count > 4)
            {
                // Placed units are made unclickable so taps on the island reach only the
                // buildings.
                foreach (var _unit in m_PlacedUnits)
                {
                    if (_unit != null)
                    {
                        _unit.GetComponent<Collider>().enabled = false;
                    }
                }

                // Takes the first Villa found; while it is still under construction, its remaining
                // timer value drives the countdown and the player goes straight to the speed-up
                // step.
                foreach( var _building in IslandManager.Instance.BuildingsInScene.Values )
                {
                    if( _building.CurBuildingType == StructureTypes.Villa )
                    {
                        if( _building.BuildingIsConstructing )
                        {
                            m_NewBuilding = _building;

                            // Stores the villa filter so the speed-up step subscribes and later
                            // unsubscribes the same handler through m_ShopHandler.
                            m_ShopHandler = ClickOnVilla;

                            m_Timer.Init( _building.StructureTimer.CurTime );
                            m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler( m_Timer_OnVillaBuildingCompleteTimeElapsed );
                            m_Timer.StartCountdown();

                            ShowSelectBuildingToSpeedUp();
                        }
                        else
                        {
                            ShowShopToBuildRum();
                        }
                        break;
                    }
                }
            }
            else
            {
                // The shop button is activated and hooked, and m_GirlTitle holds the hint key
                // shown later, when the bought villa has to be placed.
                TutorialUtils.Instance.ShowGUITutorialArrow(IslandUIManager.Instance.Shop.gameObject, RelativeDirections.Top);

                IslandUIManager.Instance.DisableInputAndUIButtons = true;

                TutorialUtils.Instance.ShowTutorialGirl("BuildVilla", RelativeDirections.Right);

                m_ShopHandler = ClickOnVilla;

                m_GirlTitle = "ApplyBuildVilla";

                IslandUIManager.Instance.Shop.gameObject.SetActive( true );
                IslandUIManager.Instance.ShopTitleParent.gameObject.SetActive( true );

                IslandUIManager.Instance.Shop.AddCallback(HideShopToBuildVilla);
            }
        }

		/// <summary>
		/// Shared by the villa and rum countdowns: clears any selection and then takes the same
		/// exit as a full construction countdown.
		/// </summary>
		void m_Timer_OnVillaBuildingCompleteTimeElapsed( melritec.unity.pirates.timer.Timer sender )
		{
			if ( IslandManager.Instance.SelectedBuilding != null ) 
			{
				IslandManager.Instance.SelectedBuilding.UnselectBuilding();
			}

			BuildingTotalTimeElapsed( sender );
		}

        /// <summary>
        /// Hides the shop to build villa.
        /// </summary>
        private void HideShopToBuildVilla(object sender)
        {
            // Unhooks the shop button before waiting for the shop window, so a second press does
            // not start the wait again.
            TutorialUtils.Instance.HideTutorialGirl();
            IslandUIManager.Instance.Shop.RemoveCallback( HideShopToBuildVilla );

            TutorialUtils.Instance.HideTutorialMovingObject();

            StartCoroutine(ShopShopManagerAfterLoad(StructureTypes.Villa));
        }

        /// <summary>
        /// Show select shop tab with rum building
        /// </summary>
        private void ShowShopToBuildRum()
        {
            UnityEngine.Debug.Log("ShowShopToBuildRum");

            CameraManager.DisableInput(true);

            // More than 5 buildings means the rum factory was already placed. From
            // StartModule_ShopToBuildVilla this method is reached only with exactly 5, so it
            // prompts the shop; with 6, reached through GoToNextStep or a cancel, an unfinished
            // factory goes to the speed-up step and a finished one ends the module.
            if (GameSettings.Instance.Player.PlayerBuildings.Count > 5)
            {
                foreach (var _unit in m_PlacedUnits)
                {
                    if (_unit != null)
                    {
                        _unit.GetComponent<Collider>().enabled = false;
                    }
                }

                foreach( var _building in IslandManager.Instance.BuildingsInScene.Values )
                {
                    if( _building.CurBuildingType == StructureTypes.RumFactory )
                    {
                        if( _building.BuildingIsConstructing )
                        {
                            m_NewBuilding = _building;
                            m_ShopHandler = ClickOnRum;

                            m_Timer.Init( _building.StructureTimer.CurTime );
                            // Reuses the villa countdown handler because its work, unselecting and
                            // calling BuildingTotalTimeElapsed, does not depend on the building
                            // type.
                            m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler( m_Timer_OnVillaBuildingCompleteTimeElapsed );
                            m_Timer.StartCountdown();

                            ShowSelectBuildingToSpeedUp();
                        }
                        else
                        {
                            FinishModule_BuildStructures();
                        }
                        break;
                    }
                }
            }
            else
            {
                TutorialUtils.Instance.ShowGUITutorialArrow(IslandUIManager.Instance.Shop.gameObject, RelativeDirections.Top);

                IslandUIManager.Instance.DisableInputAndUIButtons = true;

                TutorialUtils.Instance.ShowTutorialGirl("BuildRum", RelativeDirections.Right);

                m_ShopHandler = ClickOnRum;

                m_GirlTitle = "ApplyBuildRum";

                IslandUIManager.Instance.Shop.gameObject.SetActive(true);
                IslandUIManager.Instance.ShopTitleParent.gameObject.SetActive(true);

                IslandUIManager.Instance.Shop.AddCallback(HideShopToBuildRum);
            }
        }

        /// <summary>
        /// Hides the shop to build rum.
        /// </summary>
        private void HideShopToBuildRum(object sender)
        {
            TutorialUtils.Instance.HideTutorialGirl();
            IslandUIManager.Instance.Shop.RemoveCallback( HideShopToBuildRum );

            TutorialUtils.Instance.HideTutorialMovingObject();

            // Same shop flow as the villa, filtered to StructureTypes.RumFactory.
            StartCoroutine(ShopShopManagerAfterLoad(StructureTypes.RumFactory));
        }

        /// <summary>
        /// Waits load of shop manager
        /// </summary>
        private IEnumerator ShopShopManagerAfterLoad(StructureTypes type)
        {
            while (IslandShopManager.Instance == null)
                yield return null;

            // Camera moves, the close button and the back button are locked so the player stays on
            // the buildings tab.
            CameraManager.BlockMoving = true;
            IslandShopManager.Instance.Close.GetComponent<Collider>().enabled = false;
            IslandShopManager.Instance.SelectTabBuildings();
            IslandShopTab buildingTab = null;
            IslandShopManager.Instance.Button_Back.enabled = false;

            // If several tabs are of type Buildings, the last one in ContentTabs is used.
            foreach (IslandShopTab _tab in IslandShopManager.Instance.ContentTabs)
            {
                if (_tab.Type != IslandShopManager.TabTypes.Buildings)
                {
                    continue;
                }

                buildingTab = _tab;
            }

            strucutreItem = null;

            IslandBuildingShopItem _shopItem = null;

            // Every item of another structure type is disabled and made unclickable; the item of
            // the requested type is kept as strucutreItem, and a later match replaces an earlier
            // one.
            foreach (UIButtonClick _bld in buildingTab.Items)
            {
                if (_bld == null)
                {
                    continue;
                }

                _shopItem = _bld.GetComponent<IslandBuildingShopItem>();

                if (_shopItem.StructureType != type)
                {
                    _shopItem.DisableItem();
                    _shopItem.GetComponent<Collider>().enabled = false;
                }
                else
                {
                    strucutreItem = _shopItem.GetComponent<UIButtonClick>();
                }
            }

            // The arrow anchors to the item's child named "BG".
            TutorialUtils.Instance.ShowGUITutorialArrow(strucutreItem.GetComponent<IslandBuildingShopItem>().transform.Find("BG").gameObject,
                RelativeDirections.Top);

            strucutreItem.AddCallback(OnStrucutreBuy);
        }

        private void OnStrucutreBuy( object sender )
        {
            // The bought item is made unclickable at once, so the purchase runs one time.
            strucutreItem.GetComponent<Collider>().enabled = false;

            TutorialUtils.Instance.HideTutorialMovingObject();

            // Both the villa and the rum purchase use the TutorialBuildRumFactory event, so the
            // first purchase tracks Step11 and the second is sent as a restart event.
            if (!AnalyticsEvents.EventCalled( AnalyticsEvents.AnalyticsEventTypes.TutorialBuildRumFactory ))
            {
                melritec.unity.analytics.Analytics.TrackTutorialStepAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialBuildRumFactory ),
                    melritec.unity.analytics.Analytics.TutorialSteps.Step11 );

                AnalyticsEvents.OneTimeEventCall( AnalyticsEvents.AnalyticsEventTypes.TutorialBuildRumFactory );
            }
            else
            {
                melritec.unity.analytics.Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents ), 
                    AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialBuildRumFactory ) );
            }

            melritec.unity.analytics.Analytics.Dispatch();

            StartCoroutine(ShowSelectBuildingApplyAfterLoad());
        }

        /// <summary>
        /// Wait fit window
        /// </summary>
        private IEnumerator ShowSelectBuildingApplyAfterLoad()
        {
            // Waits until no island window is open, meaning the shop has closed and the bought
            // building is ready to be placed.
            while (IslandWindowsManager.Instance.ShowedWindowsCount != 0)
                yield return null;

            ShowSelectBuildingApply();
        }

        /// <summary>
        /// Show the place tutorial building on the island
        /// </summary>
        private void ShowSelectBuildingApply()
        {
            CameraManager.DisableInput(true);

            
            // Island UI buttons stay locked while island input is turned back on, so the player
            // can work with the building being placed.
            IslandUIManager.Instance.DisableInputAndUIButtons = true;
            IslandManager.Instance.DisableInput = false;
            TutorialUtils.Instance.ShowTutorialGirl(m_GirlTitle, RelativeDirections.Left);

            // IslandManager.Instance.Added is the building being placed; it is stored because the
            // cancel, speed-up and next-step logic all read its type and state.
            m_NewBuilding = IslandManager.Instance.Added;

            TutorialUtils.Instance.ShowIngameTutorialArrow(IslandManager.Instance.Added.gameObject, IslandManager.Instance.Added.BuildingPlaceMenu.OK.gameObject);

            // Moves the camera to the new building so its placement menu is on screen.
            CameraManager.Instance.MoveCameraToPosition(m_NewBuilding.transform.position);

            IslandManager.Instance.Added.BuildingPlaceMenu.OK.AddCallback(BuildingPlaceMenuOk);
            IslandManager.Instance.Added.BuildingPlaceMenu.Cancel.AddCallback(BuildingPlaceMenuCancell);
        }

        private void BuildingPlaceMenuOk(object sender)
        {
            HideSelectBuildingApply();

            // The fallback countdown uses the building's full BuildTime, so if the player never
            // speeds up, construction ending still moves the tutorial on.
            m_Timer.Init( (float)m_NewBuilding.BuildTime );
            m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler( BuildingTotalTimeElapsed );

			m_Timer.StartCountdown();
        }

        /// <summary>
        /// Construction finished by itself: the hints are hidden, a speed-up confirm window that is
        /// still open is closed with the UI re-enabled, and the next building or module follows.
        /// </summary>
        private void BuildingTotalTimeElapsed (melritec.unity.pirates.timer.Timer timer)
        {
        	if ( UnityEngine.Debug.isDebugBuild )
        	{
            	UnityEngine.Debug.Log("Total time elapsed" );
        	}

            TutorialUtils.Instance.HideTutorialMovingObject();
            TutorialUtils.Instance.HideTutorialGirl();

            if( IslandConfirm.Instance != null )
            {
                IslandUIManager.Instance.DisableInputAndAllUI = false;
                IslandConfirm.Instance.Hide();
            }

            GoToNextStep();
        }

        /// <summary>
        /// Cancel to building
        /// </summary>
        private void BuildingPlaceMenuCancell(object sender)
        {
            // Cancelled placement: the tutorial screen is stopped, island input is disabled, and
            // the shop prompt restarts for the same structure type that was cancelled.
            IslandManager.Instance.Added.BuildingPlaceMenu.Cancel.RemoveCallback( BuildingPlaceMenuCancell );
            TutorialScreen.Instance.StopTutorial();
            IslandManager.Instance.DisableInput = true;
            TutorialUtils.Instance.HideTutorialGirl();

            if (m_NewBuilding.CurBuildingType == StructureTypes.Villa)
            {
            	StartModule_ShopToBuildVilla();
            }
            else if (m_NewBuilding.CurBuildingType == StructureTypes.RumFactory)
            {
                ShowShopToBuildRum();
            }
        }

        /// <summary>
        /// Hide place building on the island
        /// </summary>
        private void HideSelectBuildingApply()
        {
            // Only the OK callback is removed here; the step then waits for construction to start.
            IslandManager.Instance.Added.BuildingPlaceMenu.OK.RemoveCallback( BuildingPlaceMenuOk );

            TutorialUtils.Instance.HideTutorialMovingObject();

            StartCoroutine(WaitVillaStartBuild());
        }

        /// <summary>
        /// Start builder
        /// </summary>
        private IEnumerator WaitVillaStartBuild()
        {
            // Polls each frame until construction of the placed building has begun, so the
            // speed-up step has something to speed up.
            while (!m_NewBuilding.BuildingIsConstructing)
                yield return null;

            ShowSelectBuildingToSpeedUp();
        }

        /// <summary>
        /// Show the tutorial to speed up buidler
        /// </summary>
        private void ShowSelectBuildingToSpeedUp()
        {
        	if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.Log("ShowSelectBuildingToSpeedUp");
        	}

			// Every OnClick subscriber and the GUI mode are cleared before m_ShopHandler is added,
			// so the name filter for the current building is the only in-game listener.
			IslandManager.Instance.DisableInput = true;
            TutorialUtils.Instance.ShowTutorialGirl("SpeedUpConstruction", RelativeDirections.Left);

            TutorialUtils.Instance.ShowIngameTutorialArrow(m_NewBuilding.gameObject, null);

            if (OnClick != null)
            {
                OnClick = null;
            }

            if (m_isGUIRaycast)
            {
                m_isGUIRaycast = false;
            }

            OnClick += m_ShopHandler;

            m_isIngameRaycast = true;
        }

        private void ClickOnVilla(GameObject clickedObj)
        {
            // Matches any collider whose name contains "Villa"; ClickOnRum does the same with
            // "Rum".
            if (clickedObj != null && clickedObj.name.Contains("Villa"))
            {
                HideSelectBuildingToSpeedUp();
            }
        }

        private void ClickOnRum(GameObject clickedObj)
        {
            if (clickedObj != null && clickedObj.name.Contains("Rum"))
            {
                HideSelectBuildingToSpeedUp();
            }
        }
        /// <summary>
        /// Hide to speed up select buidling
        /// </summary>
        private void HideSelectBuildingToSpeedUp()
        {
            // m_ShopHandler still holds the handler that was subscribed, so this removal takes
            // effect.
            m_isIngameRaycast = false;
            OnClick -= m_ShopHandler;

            TutorialUtils.Instance.HideTutorialMovingObject();
            TutorialUtils.Instance.HideTutorialGirl();

            ShowSpeedUpIconBuilding();
        }

        /// <summary>
        /// Show the speed up icon of building
        /// </summary>
		private void ShowSpeedUpIconBuilding()
        {
            m_IconTypeShow = IslandBuilding.MenuIconTypes.SpeedUpBuilding;

			// Selecting the building opens its menu; entry 1 of that menu gets the arrow, and the
			// click is matched by the name "Speed Up".
			m_NewBuilding.SelectBuilding();

            TutorialUtils.Instance.ShowGUITutorialArrow(m_NewBuilding.MenuList[1], RelativeDirections.Top);

            OnClick += ClickOnSpeedUp;
            m_isGUIRaycast = true;
		}

        private void ClickOnSpeedUp(GameObject clickedOb)
        {
            // Any GUI hit without "Speed Up" in its name is ignored, and the step keeps listening.
            if (clickedOb != null && clickedOb.name.Contains("Speed Up"))
            {
                OnClick -= ClickOnSpeedUp;

                m_isGUIRaycast = false;

                StartCoroutine(ShowSpeedUpIconBuildingAfterLoad());
            }
        }

        /// <summary>
        /// Wait load of speed up building
        /// </summary>
		private IEnumerator ShowSpeedUpIconBuildingAfterLoad()
        {
            // Waits for the speed-up confirm window to exist before its buttons are touched.
            while (IslandConfirm.Instance == null)
                yield return null;

            HideSpeedUpIconBuilding();
		}

        /// <summary>
        /// Hide speed up building
        /// </summary>
        private void HideSpeedUpIconBuilding()
    	{
            // The confirm window's close button is disabled here, so the speed-up cannot be
            // cancelled.
            IslandConfirm.Instance.Close.GetComponent<Collider>().enabled = false;

            TutorialUtils.Instance.HideTutorialMovingObject();

            ShowSpeedUpBuildingConfirm();
    	}

        /// <summary>
        /// Show the confirm screen to speed up building
        /// </summary>
        private void ShowSpeedUpBuildingConfirm()
        {
            TutorialUtils.Instance.ShowGUITutorialArrow(IslandConfirm.Instance.OK.transform.GetChild( 0 ).gameObject, RelativeDirections.Left);

            IslandConfirm.Instance.OK.AddCallback(OnSpeedUpConfirmClick);

            IslandConfirm.Instance.Close.GetComponent<Collider>().enabled = false;
        }

        private void OnSpeedUpConfirmClick(object sender)
        {
            // Drops repeat clicks until GoToNextStep re-arms the flag.
            if (!m_Click)
            {
                return;
            }

            m_Click = false;

            HideSpeedUpBuildingConfirm();
        }
        /// <summary>
        /// Hide screen to confirm speed up building
        /// </summary>
        private void HideSpeedUpBuildingConfirm()
        {
            TutorialUtils.Instance.HideTutorialMovingObject();

            StartCoroutine(WaitSpeedUpScreenAfterLoad());
        }

        /// <summary>
        /// Load screen speed up screen
        /// </summary>
		private IEnumerator WaitSpeedUpScreenAfterLoad()
        {
            // Waits until the confirm window has closed after the speed-up, then advances.
            while (IslandConfirm.Instance != null)
                yield return null;

            GoToNextStep();
		}

        /// <summary>
        /// Go to next step of tutorial
        /// </summary>
        private void GoToNextStep()
        {
            // Clears the countdown so neither construction handler fires later, then routes by
            // type: a finished rum factory ends the module, a finished villa moves on to the rum
            // factory.
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();

            m_Click = true;

            if (m_NewBuilding.CurBuildingType == StructureTypes.RumFactory)
            {
                FinishModule_BuildStructures();
            }
            else
            {
                ShowShopToBuildRum();
            }
        }
        private void FinishModule_BuildStructures()
        {
            // Invokes the next module; in both wirings this is the rename module.
            if( ModuleEventFinishBuildStructures != null )

            {
                ModuleEventFinishBuildStructures();
                return;
            }

            throw new UnImplementedModuleFinishEventException( "BuildStructures" );
        }

        // rename island
        /// <summary>
        /// Show the tutorial of rename island
        /// </summary>
        private void StartModule_RenameIsland()
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.Log("ShowRenameIsland");
            }

            // A character name other than exactly "Default" (the comparison is case-sensitive)
            // means the hero was already renamed, so the module ends at once.
            if (!GameSettings.Instance.Player.PlayerCharacter.characterName.Equals("Default"))
            {
                FinishModule_RenameIsland();
                return;
            }

            IslandUIManager.Instance.DisableInputAndUIButtons = true;

            m_isIngameRaycast = false;

            TutorialUtils.Instance.ShowTutorialGirl("EnterName", RelativeDirections.Left );

            // Subscribers from earlier steps are dropped, so a tap only runs OnAnything; a tap
            // that hits nothing also counts.
            if (OnClick != null)
            {
                OnClick = null;
            }

            if (m_isGUIRaycast)
            {
                m_isGUIRaycast = false;
            }

            OnClick += OnAnything;

            m_isIngameRaycast = true;
        }

        /// <summary>
        /// On click and hide tutorial
        /// </summary>
        private void OnAnything(GameObject clickedOb)
        {
            m_isIngameRaycast = false;

            OnClick -= OnAnything;

            HideRenameIsland();
        }

        private void HideRenameIsland()
        {
            TutorialUtils.Instance.HideTutorialGirl();

            ShowRenameIslandWindow();
        }

        /// <summary>
        /// Shows the rename island window
        /// </summary>
        private void ShowRenameIslandWindow()
        {
            // The window returned by the manager is cast with as, so a window of any other type
            // gives null here.
            UIRenameHeroAndSelectCharacter _wnd = IslandWindowsManager.Instance.ShowRenameHeroCharacterSelectWindow() as UIRenameHeroAndSelectCharacter;
            CameraManager.BlockMoving = true;
            _wnd.OnHeroRenamed += wnd_OnHeroRenamed;
            _wnd.Close.ResetEvents();
            // The close button's events are cleared and it is hidden, so the window can only be
            // left by entering a name.
            _wnd.Close.gameObject.SetActive(false);
            _wnd.SetAdditionalData(true , false );
            _wnd.Show();

            // Records the Finish tutorial step on the first run, a restart event on later ones.
            if (!AnalyticsEvents.EventCalled( AnalyticsEvents.AnalyticsEventTypes.TutorialRenameIsland ))
            {
                melritec.unity.analytics.Analytics.TrackTutorialStepAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialRenameIsland ),
                    melritec.unity.analytics.Analytics.TutorialSteps.Finish);

                AnalyticsEvents.OneTimeEventCall( AnalyticsEvents.AnalyticsEventTypes.TutorialRenameIsland );
            }
            else
            {
                melritec.unity.analytics.Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents ), 
                    AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.TutorialRenameIsland ) );
            }

            melritec.unity.analytics.Analytics.Dispatch();
        }

        /// <summary>
        /// On hero rename
        /// </summary>
        /// <param name="heroName">New hero name</param>
        private void wnd_OnHeroRenamed(string heroName)
        {
            // The new name is pushed to the island character UI before the remaining tips.
            IslandUICharacterManager.Instance.SetHeroName( heroName );

            HideIslandRename();
        }

        /// <summary>
        /// Hide the notify of renamed island
        /// </summary>
        private void HideIslandRename()
        {
            ShowShieldInfo();
        }

        /// <summary>
        /// Show the notify of shield
        /// </summary>
        private void ShowShieldInfo()
        {
            // Like the welcome hint, the shield tip closes on the first of a 10-second timeout or
            // any in-game tap.
            TutorialUtils.Instance.ShowTutorialGirl("ShieldTip", RelativeDirections.Left );

            m_Timer.Init(m_TipShowTime);
            m_Timer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler(ShieldInfo_OnTotalTimeElapsed);
            m_Timer.StartCountdown();

            OnClick += ClickToAnythingShield;
            m_isIngameRaycast = true;
        }

        /// <summary>
        /// Click to rename island and hide notify
        /// </summary>
        private void ShieldInfo_OnTotalTimeElapsed(melritec.unity.pirates.timer.Timer sender)
        {
            HideShieldInfo();
        }

        private void ClickToAnythingShield(GameObject clickedObj)
        {
            HideShieldInfo();
        }

        /// <summary>
        /// Hide notify of shield
        /// </summary>
        private void HideShieldInfo()
        {
            // Reached from the timeout or the tap; unsubscribing and clearing the timer stop the
            // other path from running it a second time.
            OnClick -= ClickToAnythingShield;
            m_isIngameRaycast = false;

            m_Timer.StopCountdown();
            m_Timer.ResetEvents();

            TutorialUtils.Instance.HideTutorialGirl();

            ShowFinishInfo();
        }

        /// <summary>
        /// Show the notify of finish tutorial
        /// </summary>
        private void ShowFinishInfo()
        {
            // The last tip stays up until a tap; a tap that hits nothing also counts.
            TutorialUtils.Instance.ShowTutorialGirl("ShowAfterRenameIsland", RelativeDirections.Left);
            OnClick += ClickOnFinishInfo;
            m_isIngameRaycast = true;
        }

        private void ClickOnFinishInfo(GameObject clickedObj)
        {
            HideFinishInfo();
        }

        /// <summary>
        /// Hide notify of finish tutorial
        /// </summary>
        private void HideFinishInfo()
        {
            // The tutorial is marked as passed on the player character here, before the final
            // module runs.
            GameSettings.Instance.Player.PlayerCharacter.IsTutorialPassed = true;

            TutorialUtils.Instance.HideTutorialGirl();
            m_isIngameRaycast = false;

            OnClick -= ClickOnFinishInfo;

            FinishModule_RenameIsland();
        }

        private void FinishModule_RenameIsland()
        {
            if( ModuleEventFinishRenameIsland != null )
            {
                ModuleEventFinishRenameIsland();
                return;
            }

            throw new UnImplementedModuleFinishEventException( "RenameIsland" );
        }

        // finish tutorial
        private void StartModule_FinishTutorial()
        {
            // Turn On default game mode
            InformationWindowsManager.Instance.EnableEscButton = true;
            // Return to default window behaviour
            IslandWindowsManager.Instance.DisableUIWhenWindowOpen = true;
            // Restores the window behaviour that StartTutorial changed and unlocks island input
            // and UI.
            IslandWindowsManager.Instance.EnableUIWhenAllWindowsClose = true;

            IslandUIManager.Instance.DisableInputAndUIButtons = false;

            IslandManager.Instance.DisableInput = false;

            IslandUIManager.Instance.FacebookButton.gameObject.SetActive(true);

            // Update sprite if hero has new level
            IslandUICharacterManager.Instance.SetHeroIcon();

            CameraManager.BlockMoving = false;
			TipManager.IsFirstSession = true;

            // Collider enable for units
            foreach (var _unit in m_PlacedUnits)
            {
                // Turns the colliders of placed units back on, since the villa and rum steps
                // switched them off.
                if (_unit != null)
                {
                    _unit.GetComponent<Collider>().enabled = true;
                }
            }

			// Set before Destroy so OnDestroy does not schedule the reminder.
			m_FinishTutorial = true;
            TipManager.IsFirstSession = true;
            IslandManager.IsFirstLaunch = true;

			CameraManager.DisableInput( false );

            // Unity destroys the object at the end of the frame, so the PlayerPrefs and tooltip
            // code below still runs.
            Destroy( gameObject );

            if (PlayerPrefs.HasKey( m_STARTED_SECOND_BATTLE ))
            {
                PlayerPrefs.DeleteKey( m_STARTED_SECOND_BATTLE );
            }

            if (TipManager.Instance.CanShowQuestsToolTip())
            {
                TipManager.Instance.ShowQuestsToolTip();
            }
        }

        /// <summary>
        /// Display the icon type
        /// </summary>
        public bool IsIconTypeShow(IslandBuilding.MenuIconTypes type)
        {
            // Returns true only when the given icon type equals m_IconTypeShow, the icon the
            // current step last pointed at.
            if (type != m_IconTypeShow)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// On tutorial set by server type
        /// </summary>
        public static void SetTutorialType(ISFSObject data)
        {
            // Reads "tutorialType" from the server object; a value outside 0 to 1, for example 5,
            // is logged as a warning and replaced with StartsWithBattle.
            int _cellType = data.GetInt( "tutorialType" );
            if( _cellType < 0 || _cellType >= (int)(TutorialTypes.Max) )
            {
                Debug.LogWarning( string.Format( "Warning!!! Received tutorial type: '{0}' doesn't match with any of local types. Tutorial will be set to default mode {1}", _cellType, TutorialTypes.StartsWithBattle ) );

                _cellType = (int)(TutorialTypes.StartsWithBattle);
            }

            TutorialManager.m_TutorialType = (TutorialTypes)_cellType;
        }

        /// <summary>
        /// Gets tutorial type base on player start to play.
        /// </summary>
        /// <returns>Returns tutorial type.</returns>
        public static PlayerStartedTutorial PlayerStartedToPlay( TutorialTypes serverTutorialType )
        {
			UnityEngine.Debug.Log( "Units count: " + GameSettings.Instance.Player.PlayerUnits.Count );
			UnityEngine.Debug.Log( "Player progress: " + GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen );
            UnityEngine.Debug.Log( "Units damaged: " + UnitsDamaged() );
            UnityEngine.Debug.Log( "Server tutorial: " + serverTutorialType );

            // The result starts with the server type and StartTutorialBattle false; its type is
            // then replaced by m_TutorialType, so when no case matches, the result carries the
            // previous static value rather than the argument.
            PlayerStartedTutorial _playerStartedType = new PlayerStartedTutorial( serverTutorialType, false );
            
            // The ifs run one after another without else, so a later match overrides an earlier
            // one. Three units with no missions open means the first battle never finished, and it
            // is the only case that asks for the tutorial battle.
            if (GameSettings.Instance.Player.PlayerUnits.Count == 3 &&
                GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen == 0)
			{
				m_TutorialType = TutorialTypes.StartsWithBattle;
                _playerStartedType.StartTutorialBattle = true;
                ShowMessage(m_TutorialType, "First battle doesn't finish");
            }
			
			// One unit and one mission open: experience above 0 selects StartsWithBattle,
			// otherwise StartWithBuilding.
			if (GameSettings.Instance.Player.PlayerUnits.Count == 1 &&
				GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen == 1)
			{
				if (GameSettings.Instance.Player.PlayerCharacter.experience > 0)
				{
					m_TutorialType = TutorialTypes.StartsWithBattle;
			        ShowMessage(m_TutorialType, "After first battle");
                }
				else
				{
					m_TutorialType = TutorialTypes.StartWithBuilding;
                    ShowMessage(m_TutorialType, "Tutorial started");
                }
			}

			// Two units and one mission open: the result depends only on experience; the rum
			// comparison changes just the log message.
			if (GameSettings.Instance.Player.PlayerUnits.Count == 2 &&
				GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen == 1)
			{
				if (GameSettings.Instance.Player.PlayerResources.Rum == GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum)
				{
					if (GameSettings.Instance.Player.PlayerCharacter.experience > 0)
					{
						m_TutorialType = TutorialTypes.StartsWithBattle;
			            ShowMessage(m_TutorialType, "After build ships");
					}
					else
					{
						m_TutorialType = TutorialTypes.StartWithBuilding;
                        ShowMessage(m_TutorialType, "After build ships ");
                    }
				}
				else
				{
					if (GameSettings.Instance.Player.PlayerCharacter.experience > 0)
					{
						m_TutorialType = TutorialTypes.StartsWithBattle;
			            ShowMessage(m_TutorialType, "After build ships and exit in second battle");
                    }
					else
					{
						m_TutorialType = TutorialTypes.StartWithBuilding;
                        ShowMessage(m_TutorialType, "After build ships and exit in first battle ");
                    }
				}
			}

			if (GameSettings.Instance.Player.PlayerUnits.Count == 2 &&
				GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen == 2)
			{
                // Two units and two missions open: the s_s_b PlayerPrefs key above 0 selects
                // StartsWithBattle, and its absence selects StartWithBuilding.
                if (PlayerPrefs.GetInt( m_STARTED_SECOND_BATTLE, 0 ) > 0)
                {
					m_TutorialType = TutorialTypes.StartsWithBattle;
			        ShowMessage(m_TutorialType, "After second battle");
                }
                else
                {
					m_TutorialType = TutorialTypes.StartWithBuilding;
			        ShowMessage(m_TutorialType, "After first battle");
                }
            }

            _playerStartedType.TutorialType = m_TutorialType;
            return _playerStartedType;
        }
		
		/// <summary>
		/// Checks unit has experience.
		/// </summary>
		/// <returns><c>true</c> if this instance is unit has experience; otherwise, <c>false</c>.</returns>
        private static bool UnitHasExp()
		{
			foreach (var _unitData in GameSettings.Instance.Player.PlayerUnits.Values) 
			{
				if (_unitData.experience > 0)
				{
					return true;
				}
			}	
			
			return false;
		}

        // damage unit
        private static bool UnitsDamaged()
        {
            // True as soon as any unit's current health is below its maximum; with no units it
            // returns false.
            bool _unitDamaged = false;

            foreach (var _unitData in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (_unitData.currentHealth < _unitData.health)
                {
                    _unitDamaged = true;
                    break;
                }
            }

            return _unitDamaged;
        }

        // Create tutorial object instance
        public static void CreateTutorialObject()
        {
            // The tutorial object is created only while the player has 6 or fewer buildings and
            // the character is still named "Default".
            if( GameSettings.Instance.Player.PlayerBuildings.Count <= 6 && 
                melritec.unity.pirates.GameSettings.Instance.Player.PlayerCharacter.characterName.Equals( "Default" ) )
            {
                Utils.createSingleton( "TutorialGO", PrefabsLibrary.Instance.TutorialPrefab );
            }
        }

        private static void ShowMessage( TutorialTypes playerType, string eventType, bool colissionSituation = false )
        {
            // Debug-log helper; when colissionSituation is true, a prefix is inserted before the
            // formatted message.
            var _stringBuilder = new System.Text.StringBuilder( 100 );
            _stringBuilder.AppendFormat( "Player started to play {0}. Event: {1}", playerType, eventType );

            if(colissionSituation)
            {
                _stringBuilder.Insert( 0, "Hanlding collision situation. Get server tutorial. " );
            }

            UnityEngine.Debug.Log(_stringBuilder.ToString());
        }
    }
}
