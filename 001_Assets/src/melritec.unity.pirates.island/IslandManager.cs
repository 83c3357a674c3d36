/*
 * Drives the island scene: on entry it sends a chain of server requests, where each reply handler
 * sends the next one, and from those replies it builds the player's structures. The server chain
 * runs from Load through construction states, guild inbox data and push handlers, repair states,
 * LoadIsland, the repair queue, collected resources, shield time, purchases and chat history. A
 * second chain starts at the flag callbacks given in Start and moves through social login,
 * tutorial, quests, level-up, purchase animation, tips and tournament rewards; it ends in
 * ShowInput, which unblocks input and fires OnIslandLoaded. Static handlers registered on the
 * player object turn pushed guild, ship and PvP events into inbox entries and refresh the inbox
 * badge. The class also handles building placement on the hex grid, the ocean grid toggle,
 * warehouse capacity checks and a scene reload after the app has been in the background for more
 * than ten seconds.
 */
using Firebase.Analytics;
using melritec.unity.localnotifications;
using melritec.unity.analytics;
using melritec.unity.pirates.audio;
using melritec.unity.pirates.island.cameraAnimation;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.param;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.resources;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.ui.island.ChoosingRewardWindow;
using melritec.unity.pirates.ui.island.shipShop;
using melritec.unity.pirates.ui.island.shipUpgrade;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.windows.mysteryBoxWindow;
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    /// <summary>
    /// Scene singleton reached through the static Instance, which Awake sets only once GameSettings
    /// is initialized; most state below is read and written by the load chain and the popup chain
    /// in a fixed order.
    /// </summary>
    public class IslandManager : MonoBehaviour
    {
        /// <summary>
        /// Instance of island  manager
        /// </summary>
        public static IslandManager Instance;

        // Returned ship id, that can be returned by 2 requests. Keep it and wait when will be not other returned requests
        public static int ReturnedShipiID = -1;

        /// <summary>
        /// Counts possible buildings of type.
        /// </summary>
        public List<StructureCount> PossibleStructureCount = new List<StructureCount>();

        public static bool PlayerWasChanged;
        /// <summary>
        /// Set true in StructuresCollectedResourcesReceived once every loaded building has its
        /// collected-resource state; static, so its value outlives this scene object.
        /// </summary>
        public static bool BuildingsAreLoaded;
        /// <summary>
        /// Read and cleared by Start; when it is set and quest data exists, quest progress is
        /// requested again.
        /// </summary>
        public static bool WasInBattle;

        // Is first time launching app, has no data in PlayerPrefs
        public static bool IsFirstLaunch;

        // Event , that called when island is loaded and input is unblocked
        public Action OnIslandLoaded;

        // Building menu
        public BuildingApplyMenu NewMenu; 

        // Progress bar, that shows during construction time
        public BuildingProgressBar BuildingProgress;

        // Pop up, that shows when click first time on resource's warehouse
        public ResourceStructurePopUpMenu CollectMenu;

        // When collect resources, can recive bonus.
        public ResourceStructurePopUpMenu GuildBonus;
        public GameObject BuildingMenuParent;

        /// <summary>
        /// Prefab that ShowCrystallAnimation spawns under the UI camera when a purchase reply
        /// contained a ship.
        /// </summary>
        public GameObject BeginersPackUnitReceiveObj;
        public GameObject ShipWaterIdleEffect;

        public TutorialManager TutorialObj;

        public MirrorReflection IslandOcean;
        public MirrorReflection ShipOcean;
        /// <summary>
        /// SetGridState writes the _Hex float on all three ocean materials together, whichever
        /// ocean the scene shows.
        /// </summary>
        public Material OceanIslandMaterial;
        public Material OceanTropicsMaterial;
        public Material OceanVulcanicMaterial;
        public GameObject StructureHealthBarPrefab;

        // Can enable and disable buildings
        private bool m_enableBuildings = true;

        // Pass time to show loading screen again, after being not in app
        private float m_DeltaInTimeToReloadIsland = 10f;

        public GameObject PlayerIsland;
        /// <summary>
        /// Filled in Start by GetComponent, so a HexGridController must be on the same GameObject
        /// or the property returns null.
        /// </summary>
        private HexGridController m_HexGridController;

        /// <summary>
        /// Wall-clock time stored when the app pauses; static, and compared with the resume time in
        /// OnApplicationPause.
        /// </summary>
        private static DateTime m_DateTimeBeforePause;

        // Camera settings on the start of the island . Need to make a Fly animation when you load an island
        Vector3 m_CameraStartPosition = new Vector3(-2.4f, 40, -35f);

        // Dictionary of all player's buildings on island
        Dictionary<int, IslandBuilding> m_buildingsInScene = new Dictionary<int, IslandBuilding>();

        // List of all player's objects on island
        List<IslandObject> m_ObjectsInScene = new List<IslandObject>();

        /// <summary>
        /// List of free points on island, where you can build something from ground objets
        /// </summary>
        List<Point> m_buildTypeCells = new List<Point>();

        /// <summary>
        /// List of free points on island, where you can build something from water objets
        /// </summary>
        List<Point> m_waterTypeCells = new List<Point>();

        /// <summary>
        /// List of free points on island, where you can build defender ships
        /// </summary>
        List<Point> m_unitTypeCells = new List<Point>();

        /// <summary>
        /// ShowResourceAnimation indexes this array by the integer value of ResourceTypes, so
        /// element order must follow the enum values.
        /// </summary>
        public CrystalsAnimation[] ResourceAnimations;

        // Selected building on island
        IslandBuilding m_selectedBuilding;

        // Buildings to move on island
        IslandBuilding m_buildingToMove;

        // Show menu for moving or applying in building ?
        bool m_canMoveBuilding;

        // Building was created
        IslandBuilding m_added;

        // Building is moved now.
        bool m_move;

        // Check if disable input;
        bool m_disableInput;

        /// <summary>
        /// Set when a purchase reply contained a ship; ShowCrystallAnimation clears it after
        /// spawning the pack object, so the object appears once per such reply.
        /// </summary>
        bool m_BeginersPurchaseComplete;
        
        /// <summary>
        /// Set when the purchase reply had any keys; CameraAnimationMoveEnd and OnLevelupInfoClose
        /// read it to decide whether the crystal animation plays.
        /// </summary>
        bool m_PurchaseComplete;
        
        /// <summary>
        /// Becomes true only in ShowInput, the last step of the popup chain, and nothing in this
        /// class sets it back.
        /// </summary>
        bool m_LoadingIsFinished;

        // List of resource Buildings on island .
        List<IslandBuilding> m_ResourceBuildings = new List<IslandBuilding>();

        // Building is newly moved place or created/building/upgrading ;
        IslandBuilding m_newMovedBuilding;

        /// <summary>
        /// Placement effects created on first use by ShowBuildingPlaceEffect and reused afterwards,
        /// one for land buildings and one for water buildings.
        /// </summary>
        GameObject m_IslandBuildingPlaceEffect;
        GameObject m_WaterBuildingPlaceEffect;

        /// <summary>
        /// Computed in LoadIsland from the newest attack report; when true, six structure types
        /// replay a repairing effect, and StructureRepairingManager.StartRepair runs later in the
        /// popup chain.
        /// </summary>
        bool m_StructuresShouldBeRepared;

        /// <summary>
        /// Property for HexGridController
        /// </summary>
        public HexGridController HexGridController
        {
            get
            {
                return m_HexGridController;
            }
        }

        /// <summary>
        /// Property for input disabling
        /// </summary>
        public bool DisableInput
        {
            get
            {
                return m_disableInput;
            }
            set
            {
                m_disableInput = value;
            }
        }

        /// <summary>
        /// Property for moving building is in the process
        /// </summary>
        public bool Move
        {
            get
            {
                return m_move;
            }
            set
            {
                m_move = value;
            }
        }

        /// <summary>
        /// Property for Select menu for move building or apply
        /// </summary>
        public bool CanMoveBuilding
        {
            get
            {
                return m_canMoveBuilding;
            }
            set
            {
                m_canMoveBuilding = value;
            }
        }

        /// <summary>
        /// Property for enabling/disabling buildings
        /// </summary>
        public bool EnableBuildings
        {
            get
            {
                return m_enableBuildings;
            }
            set
            {
                m_enableBuildings = value;
            }
        }

        /// <summary>
        /// Property for is island loading finished
        /// </summary>
        public bool LoadingIsFinished
        {
            get
            {
                return m_LoadingIsFinished;
            }
        }

        /// <summary>
        /// Property for building was added
        /// </summary>
        public IslandBuilding Added
        {
            get
            {
                return m_added;
            }
            set
            {
                m_added = value;
            }
        }

        /// <summary>
        /// Property for building to move, wich were pressed for moving
        /// </summary>
        public IslandBuilding BuildingToMove
        {
            get
            {
                return m_buildingToMove;
            }
            set
            {
                m_buildingToMove = value;
            }
        }

        /// <summary>
        /// Property for selected building
        /// </summary>
        public IslandBuilding SelectedBuilding
        {
            get
            {
                return m_selectedBuilding;
            }
            set
            {
                m_selectedBuilding = value;
            }
        }

        /// <summary>
        /// Property for building is new moved
        /// </summary>
        public IslandBuilding NewMovedBuilding
        {
            get
            {
                return m_newMovedBuilding;
            }
            set
            {
                m_newMovedBuilding = value;
            }
        }

        /// <summary>
        /// Property for bulding types list
        /// </summary>
        public List<Point> BuildTypeCells
        {
            // Returns the list object itself; LoadIsland assigns a new list, so a reference taken
            // before loading still points at the old one.
            get
            {
                return m_buildTypeCells;
            }
        }

        /// <summary>
        /// Property for unit placement or defender's ships type .
        /// </summary>
        public List<Point> UnitPlacementPointList
        {
            // Same live-list behaviour as BuildTypeCells; LoadIsland fills it from the unit
            // placement cells.
            get
            {
                return m_unitTypeCells;
            }
        }

        /// <summary>
        /// Property for dictionary of buildings in scene
        /// </summary>
        public Dictionary<int, IslandBuilding> BuildingsInScene
        {
            // Keyed by server building id; LoadIsland fills it and
            // StructuresCollectedResourcesReceived looks buildings up by the same ids.
            get
            {
                return m_buildingsInScene;
            }
        }

        /// <summary>
        /// Property of list of resource's building in scene
        /// </summary>
        public List<IslandBuilding> ResourceBuildings
        {
            // Returns the list itself; nothing in this class adds to it, so callers fill it.
            get
            {
                return m_ResourceBuildings;
            }
        }

        /// <summary>
        /// Property for objects in scene
        /// </summary>
        public List<IslandObject> ObjectsInScene
        {
            get
            {
                return m_ObjectsInScene;
            }
        }


        /// <summary>
        /// Runs before Start; with uninitialized settings it switches to the init scene and returns
        /// before Instance is assigned.
        /// </summary>
        void Awake()
        {
            // Checked first, because AudioManager, WindowsController and the player data used
            // below depend on initialized settings.
            if (!GameSettings.isInit)
            {
                Application.LoadLevel("InitScene");
                return;
            }

            AudioManager.Instance.StopAll();

            // UI windows left over from the previous scene are cleared before the island builds
            // its own.
            if (WindowsController.Instance.UICount != 0)
            {
                WindowsController.Instance.ClearData();
            }
            
            // Resets static flags shared with battle code, so the island starts with resource
            // collecting allowed and no pending battle entry.
            IslandBuilding.CanCollectResources = true;
            Mission.EnterToBattle = false;
            GameObject friendsGetter = new GameObject();
            friendsGetter.AddComponent<IslandFriends>();
            // Assigned after the resets, so code that finds Instance set sees a prepared manager.
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {
            // Builder assignments from an earlier visit are dropped before LoadIsland recreates
            // the buildings.
            Builder.BuildersOnBuilding.Clear();
            // Needs to run before any code reads the HexGridController property.
            m_HexGridController = GetComponent<HexGridController>();


            // The two callbacks drive the camera intro: FlagMove puts the camera at its start
            // position and FlagAnchorAnimationEnd zooms in, and OnCameraMoveEnd then starts the
            // popup chain.
            FlagManager.Instance.ShowFlag(IslandUIManager.Instance.cam.gameObject,
                FlagMove, FlagAnchorAnimationEnd);

            // With a stored Facebook login and a live session, FacebookUtils receives Load as its
            // callback, and every step in the else branch is skipped, including handler
            // registration and the news request.
            if (PlayerPrefs.GetInt(FacebookUtils.LOGIN_KEY, 0) > 0 && FacebookUtils.IsLoggedIn())
            {
                FacebookUtils.ReasignIslandWhenLostConnection(Load);
            }
            else
            {
                // A stored rewarded-video completion queues Instance_UIEnabledHandler on
                // OnIslandLoaded, so the mystery box request waits until ShowInput.
                if (PlayerPrefs.GetInt("complete_rew_video", 0) > 0)
                {
                    // Call video pop up after load island
                    OnIslandLoaded += Instance_UIEnabledHandler;
                }
                
                if (AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.AutoBattleOn))
                {
                    AnalyticsEvents.DeleteEvent(AnalyticsEvents.AnalyticsEventTypes.AutoBattleOn);
                }

                // A ship id that TakenShipReturnedHandler deferred while the attack selection was
                // open is removed now; -1 means none is pending.
                if (ReturnedShipiID > 0)
                {
                    UnitData unit = GameSettings.Instance.Player.GetUnit(ReturnedShipiID);

                    if (unit != null)
                    {
                        GameSettings.Instance.Player.RemoveUnit(unit.id);
                    }

                    ReturnedShipiID = -1;
                }

                //// need to update only after battle, from came back from battle scene
                if (WasInBattle)
                {
                    WasInBattle = false;

                    // Can add daily bouns when load data islands, that's why check
                    if (GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.HasData())
                    {
                        GameSettings.Instance.Player.RequestQuestsProgress(GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.QuestsProgressChangedHandler);
                    }
                }

                // Registers the push handlers for guild item gifts, chat bans and player reports
                // before the load chain begins.
                GameSettings.Instance.Player.SetObtainItemFromGuildMemberHandler(ObtainItemFromGuildMemberReceived);
                GameSettings.Instance.Player.SetBatPlayerChatHandler(BatPlayerChatHandler);
                GameSettings.Instance.Player.SetAssessmentPlayerHandler(AssessmentPlayerHandler);

                if (ScoreDataGuild.HasReceivedItems)
                {
                    if (GameSettings.Instance.Player.PlayerInboxData != null)
                    {
                        // The badge shows unvisited reports plus inbox entries, the same sum the
                        // inbox handlers below use.
                        IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                    }
                }

                // News is requested in the current language; its reply goes to NewsReceived and
                // does not wait for the load chain.
                GameSettings.Instance.Player.RequestNews(NewsReceived, ((LocalizationManager.Languages)LocalizationManager.CurrentLanguage).ToString());


				// When the GPRD window may be shown, it gets Load as its callback; otherwise
				// loading starts at once.
				if (GPRDWindow.CanCreateWindow())
				{
					GPRDWindow.CreateWindow(Load);
				}
				else
				{
					Load();
				}
                
            }
        }

        /// <summary>
        /// Replaces the stored news only when the reply has items, so an empty reply keeps the
        /// earlier list; the unread state is recomputed in both cases.
        /// </summary>
        private void NewsReceived(SFSObject data)
        {
            // news notifications here
            ISFSArray news = data.GetSFSArray("news");

            // The list is recreated before the loop, so news items are not added twice across
            // replies.
            if (news.Count > 0)
            {
                // clear old
                GameSettings.Instance.Player.PlayerNews = new List<NewData>();
            }

            foreach (SFSObject obj in news)
            {
                //record
                GameSettings.Instance.Player.PlayerNews.Add(new NewData(obj));
            }

            // show blink if new news
            NewData.UpdateReadNewsState();
        }

        /// <summary>
        /// The ban end value is stored even without an island window manager; the message with the
        /// minute count appears only when one exists.
        /// </summary>
        private void BatPlayerChatHandler(SFSObject data)
        {
            GameSettings.Instance.Player.PlayerCharacter.BanDate = data.GetLong("bannedChat");

            if (IslandWindowsManager.Instance != null)
            {
                int minutes = data.GetInt("minutes");
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.ChatBanned, minutes.ToString());
            }
        }


        /// <summary>
        /// Only replies with type_id 1 lead to a message; the presence of the alreadyAssessment key
        /// chooses between the already-reported text and the reported text.
        /// </summary>
        private void AssessmentPlayerHandler(SFSObject data)
        {
            Debug.Log(data.GetDump());
            //inbox notif's here. ( can be status or data)
            int type = data.GetInt("type_id");
            //complaint notif
            if (type != 1)
            {
                //void just now.
            }
            else
            {
                if (!data.ContainsKey("alreadyAssessment"))
                {
                    if (IslandWindowsManager.Instance != null )
                    {
                        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.PlayerReported);
                    }
                }
                else if (IslandWindowsManager.Instance != null) {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.AlreadyReported);
                }
            }
        }

        /// <summary>
        /// First step of the load chain. Without a server connection it shows the reload window and
        /// returns before any request is sent.
        /// </summary>
        private void Load()
        {
            if (GameSettings.isInit && !GameSettings.Instance.Player.IsConnected)
            {
                InformationWindowsManager.Instance.ShowReloadWindow();
                return;
            }
            // Its reply, ConstarctionStructuresReceived, leads on through the guild and repair
            // requests to LoadIsland.
            GameSettings.Instance.Player.RequestConstarctionStructures(ConstarctionStructuresReceived);
            // Input and UI buttons stay blocked until ShowInput runs at the end of the popup
            // chain.
            IslandUIManager.Instance.DisableInputAndUIButtons = true;
            LocalNotificationManager.Instance.HideAllNotifications();

            // The grid defaults to on when no grid_state preference is stored, because the default
            // value 1 passes the > 0 test.
            Settings.GridIsEnabled = PlayerPrefs.GetInt("grid_state", 1) > 0 ? true : false;
            SetGridState(Settings.GridIsEnabled);
        }

        /// <summary>
        /// Runs after repair data has arrived. It creates one scene object for each stored
        /// building, replays that building's construction, repair and damage state, and then
        /// continues the chain through the repair queue.
        /// </summary>
        private void LoadIsland()
        {
            // Init cell size and current island grid on Awake after MapManager!!!
            HexagonCell.Init(HexagonOrientation.Flat, 1.44f);
            // Cell lists are read after the hex cell size is set; the water list stays empty here
            // and is filled only after the collected-resources reply.
            m_buildTypeCells = MapManager.Instance.GetCellsListOfType(ObstacleType.Build);
            m_unitTypeCells = MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement);
            // Local reminders are cancelled and scheduled again on each island load.
            InitNotifications();

            CheckInboxRequestsData();
            SetAchivements();

            // кто-то напал нас - ремонтируем
            if (GameSettings.Instance.Player.PlayerCharacter.WasAttacked)
            {
                // The attack flag is cleared locally first and then on the server, so the repair
                // check runs once for each attack.
                GameSettings.Instance.Player.PlayerCharacter.WasAttacked = false;

                // attack fail - destroy all structures and now wasnt visited.
                m_StructuresShouldBeRepared = GameSettings.Instance.Player.PlayerReportData.Count > 0
                                              && GameSettings.Instance.Player.PlayerReportData[0].Stars > 0
                                              && GameSettings.Instance.Player.PlayerReportData[0].DestroyAllBuildingsSucces
                                              && !GameSettings.Instance.Player.PlayerReportData[0].WasVisit;

                // A null callback means the load does not wait for this reply.
                GameSettings.Instance.Player.RequestClearWasAttack(null);
            }


            // Each building id must be unique, since BuildingsInScene.Add throws on a duplicate
            // key.
            foreach (BuildingData buildData in GameSettings.Instance.Player.PlayerBuildings.Values)
            {
                int buildingID = buildData.Id;
                int buildType = buildData.StructureType;
                int buildLevel = buildData.StructureLevel;

                int pointX = buildData.PointX;
                int pointY = buildData.PointY;

                // Created at the origin; the cell position is applied below, after OnAwake.
                IslandBuilding building = PrefabsLibrary.Instance.CreateIslandStructure((StructureTypes)buildType, buildLevel, Vector3.zero);
                building.CurLevel = buildLevel;
                building.CurID = buildingID;

                // Only buildings with a stored resource type get their stored count; the others
                // keep the prefab value.
                if (buildData.StoredResourceType != BuildingData.StoredResourcesTypes.None)
                {
                    building.StoredResourceCount = buildData.StoredResourceCount;
                }

                building.OnAwake();

                // Beach buildings use the plain cell position; all others use the lookup that
                // takes the extra 1.75f argument.
                if (building.BuildingOnBeach)
                {
                    building.gameObject.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(pointX,pointY));
                }
                else
                {
                    building.gameObject.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(pointX, pointY), 1.75f);
                }

                building.BuildingIsLoaded = true;

                // Registered before the state handlers below run, so handlers and later lookups
                // can find it by id.
                BuildingsInScene.Add(buildingID, building);
                building.AddToBuildingCount();
                building.CreatePirates();

				// if - building can show repairing animation
				if (m_StructuresShouldBeRepared)
				{
                    // Only six structure types get marked; for the rest the repair flag changes
                    // nothing.
                    IsShowingRepairingAnimation(building);
				}

               // if buildings was under construction
                    if (buildData.IsBuilding)
                    {
                        // Flags are tested in a fixed order (building, upgrading, repairing,
                        // built, upgraded, repaired, idle), so only the first set flag is handled.
                        // While a repair animation plays, the building is shown in its
                        // constructing or finished look, and the matching handler is passed to
                        // ShowRepairingEffect to run afterwards.
                        if (!building.BuildingIsShowingRepairingAnimation)
                        {
                            IsBuilding(building, buildData);
                        }
                        else
                        {
                            building.ApplyConstructingBuildingLoadFromSave();
                            building.ShowRepairingEffect(IsBuilding, buildData);
                        }
                    }
                    else if (buildData.IsUpgrading)
                    {
                        if (!building.BuildingIsShowingRepairingAnimation)
                        {
                            IsUpgrading(building, buildData);
                        }
                        else
                        {
                            building.ApplyConstructingBuildingLoadFromSave();
                            building.ShowRepairingEffect(IsUpgrading, buildData);
                        }
                    }
                //if not construction, need check is waiting for repair or is repairing;
                    else if (buildData.IsRepairing)
                    {
                        // Repair states are applied at once, without waiting behind the repair
                        // animation as the construction states do.
                        IsRepairing(building, buildData);
                    }
                    else if (buildData.BuildingFinished)
                    {
                        if (!building.BuildingIsShowingRepairingAnimation)
                        {
                            BuildingFinished(building, buildData);
                        }
                        else
                        {
                            building.ApplyBuildingLoadFromSave();
                            building.ShowRepairingEffect(BuildingFinished, buildData);
                        }
                    }
                    else if (buildData.UpgradingFinished)
                    {
                        if (!building.BuildingIsShowingRepairingAnimation)
                        {
                            UpgradingFinished(building, buildData);
                        }
                        else
                        {
                            building.ApplyBuildingLoadFromSave();
                            building.ShowRepairingEffect(UpgradingFinished, buildData);
                        }
                    }
                    else if (buildData.RepairingFinished)
                    {
                        // Completed repairs also skip the repair animation check.
                        RepairingFinished(building, buildData);
                    }
                    else
                    {
                        // With no pending state the saved look is applied, and only the repair
                        // effect is replayed, with no follow-up handler, when the building is
                        // marked.
                        building.ApplyBuildingLoadFromSave();
                        if (building.BuildingIsShowingRepairingAnimation)
                        {
                            building.ShowRepairingEffect(null, null);
                        }
                    }

                // The damage display runs for every building, after its state handler.
                IsDamaged(building, buildData);
            }

            // With Facebook, friends are fetched first and LoadQueueStatus runs as their callback;
            // otherwise it runs right away.
            if (FacebookUtils.IsLoggedIn())
            {
                FacebookUtils.GetFacebookFriends(LoadQueueStatus, false, false);
            }
            else
            {
                LoadQueueStatus();
            }
        }
        /// <summary>
        /// Asks the repair queue for its status and then continues with the collected-resource
        /// request.
        /// </summary>
        private void LoadQueueStatus()
        {
            RepairQueueBuilder.Instance.GetQueueStatus(LoadStructuresCollectedResourcesData);
        }

        /// <summary>
        /// Upgrade hints are shown before the collected-resource request goes out.
        /// </summary>
        private void LoadStructuresCollectedResourcesData()
        {
            IslandUIManager.Instance.ShowCanUpgradeState();
            GameSettings.Instance.Player.RequestStructuresCollectedResources(StructuresCollectedResourcesReceived);
        }

        /// <summary>
        /// A finished build or upgrade sets its finished flag, clears both in-progress flags and
        /// takes the new level. Otherwise a known id receives its in-progress flags and remaining
        /// seconds. The first two branches index PlayerBuildings directly, so they rely on the id
        /// already being stored.
        /// </summary>
        private void ConstarctionStructuresReceived(SFSObject data)
        {
            if (data.ContainsKey("constructionsStructures"))
            {
                ISFSArray dataArray = data.GetSFSArray("constructionsStructures");
                foreach (SFSObject item in dataArray)
                {
                    int id = item.GetInt("id");
                    // if building complete
                    if (item.ContainsKey("buildComplete") && item.GetBool("buildComplete"))
                    {
                        GameSettings.Instance.Player.PlayerBuildings[id].BuildingFinished = true;
                        GameSettings.Instance.Player.PlayerBuildings[id].IsBuilding = false;
                        GameSettings.Instance.Player.PlayerBuildings[id].IsUpgrading = false;

                        GameSettings.Instance.Player.PlayerBuildings[id].StructureLevel = item.GetInt("level");
                    }
                    else if (item.ContainsKey("upgradeComplete") && item.GetBool("upgradeComplete")) // if building upgrade complete
                    {
                        GameSettings.Instance.Player.PlayerBuildings[id].UpgradingFinished = true;
                        GameSettings.Instance.Player.PlayerBuildings[id].IsBuilding = false;
                        GameSettings.Instance.Player.PlayerBuildings[id].IsUpgrading = false;

                        GameSettings.Instance.Player.PlayerBuildings[id].StructureLevel = item.GetInt("level");
                    }
                    else if (GameSettings.Instance.Player.PlayerBuildings.ContainsKey(id))// if building is constructing
                    {
                        GameSettings.Instance.Player.PlayerBuildings[id].IsBuilding = item.GetBool("isBuild");
                        GameSettings.Instance.Player.PlayerBuildings[id].IsUpgrading = item.GetBool("isUpgrade");
                        GameSettings.Instance.Player.PlayerBuildings[id].LeftSeconds = item.GetInt("leftSeconds");
                    }
                }
            }

            // The chain continues to the guild inbox step whether or not the key was present.
            ReceiveServerInboxMessages();
        }

        /// <summary>
        /// An item with repairComplete marks the repair as finished; an item with leftSeconds marks
        /// a repair in progress with its remaining time; an item with neither key changes nothing.
        /// LoadIsland then builds the scene from the updated data.
        /// </summary>
        private void RepairingStructuresReceived(SFSObject data)
        {
            ISFSArray dataArray = data.GetSFSArray("repairingData");

            if (dataArray != null)
            {
                foreach (SFSObject item in dataArray)
                {
                    int id = item.GetInt("structureId");

                    if (item.ContainsKey("repairComplete"))
                    {
                        GameSettings.Instance.Player.PlayerBuildings[id].RepairingFinished = true;
                    }
                    else if (item.ContainsKey("leftSeconds"))
                    {
                        GameSettings.Instance.Player.PlayerBuildings[id].IsRepairing = true;
                        GameSettings.Instance.Player.PlayerBuildings[id].LeftSeconds = item.GetInt("leftSeconds");
                    }
                }
            }

            LoadIsland();
        }

        /// <summary>
        /// Applies collected-resource data to the scene buildings, prepares water placement, the
        /// tutorial and pirates, then branches on the shield before the purchase request.
        /// </summary>
        private void StructuresCollectedResourcesReceived(SFSObject data)
        {
            ISFSArray dataArray = data.GetSFSArray("structures_resources_collected");

            // Cleared before the new data is applied, even when the reply has no array.
            ResourceStrucutresData.ClearData();
            // add to viilas,storages,warehouses and own blackTavern collected data
            if (dataArray != null)
            {
                foreach (SFSObject item in dataArray)
                {
                    ResourceStrucutresData.SetResourceStrucutresData(item);

                    // Each id has to be in BuildingsInScene already, which holds because
                    // LoadIsland filled it earlier in the chain.
                    int id = item.GetInt("id");

                    // update resource state_view ONLY!
                    BuildingsInScene[id].GetResourceState();
                }
            }
            BuildingsAreLoaded = true;

            // get water cells list
            m_waterTypeCells = MapManager.Instance.GetCellsListOfType(ObstacleType.None);
            // Water cells are open water plus unit placement cells, so GetPlacePosition can put
            // water buildings on either kind; before this point the list is empty.
            m_waterTypeCells.AddRange(MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement));

            IslandUIManager.Instance.UpdateUIResourcesWithoutAnimation();

            // The tutorial object is created only after buildings and resources are in place.
            TutorialManager.CreateTutorialObject();

            if (IslandPiratesManager.Instance != null)
            {
                IslandPiratesManager.Instance.GeneratePirate();
            }

            // Shielded players fetch the remaining shield time first; both paths lead to the
            // purchase request.
            if (GameSettings.Instance.Player.PlayerCharacter.IsShield)
            {
                GameSettings.Instance.Player.RequestShieldLeftSeconds(ShieldLeftSecondsReceived);
            }
            else
            {
                GameSettings.Instance.Player.RequestObtainBuyedItems(ObtainBuyedItemsReceived);
            }
        }

        /// <summary>
        /// Example: 3600 seconds left schedules the shield reminder at 3540; 30 seconds left gives
        /// -30, which is clamped to 0.
        /// </summary>
        private void ShieldLeftSecondsReceived(SFSObject data)
        {
            int secLeft = data.GetInt("shieldLeftSeconds");
            GameSettings.Instance.Player.PlayerCharacter.IsShield = data.GetBool("isShield");
            IslandUIManager.Instance.UpdateShieldInfo(secLeft);
            LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.ShieldFinished, Mathf.Max((int)(secLeft - 60), 0));

            GameSettings.Instance.Player.RequestObtainBuyedItems(ObtainBuyedItemsReceived);
        }

        /// <summary>
        /// Each top-level key of the reply holds one delivered purchase: it adds its crystals, may
        /// add a ship and mark the player as paying, and is sent to analytics. Any key at all sets
        /// m_PurchaseComplete.
        /// </summary>
        private void ObtainBuyedItemsReceived(SFSObject data)
        {
            string[] keys = data.GetKeys(); // take sfs array dump

            if (keys.Length > 0)
            {
                m_PurchaseComplete = true;

                for (int i = 0; i < keys.Length; i++)
                {
                    ISFSObject sfsobj = data.GetSFSObject(keys[i]);
                    int crystalsCount = sfsobj.GetInt("addedCrystals");

                    // change money amount
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney += crystalsCount;

                    if (sfsobj.ContainsKey("ship"))
                    {
                        GameSettings.Instance.Player.AddUnit(new UnitData(sfsobj.GetSFSObject("ship")),false,false);

                        m_BeginersPurchaseComplete = true;
                    }

                    if (sfsobj.ContainsKey("payment"))
                    {
                        GameSettings.Instance.Player.PlayerCharacter.IsPayment = true;
                    }

                    Analytics.TrackCurrencyAccrualAnalytics(crystalsCount,"crystals",Analytics.AccuralTypes.Purchased);
                }
            }

            // A top-level payment key also marks the player as paying, even when there are no
            // purchase entries.
            if (data.ContainsKey("payment"))
            {
                GameSettings.Instance.Player.PlayerCharacter.IsPayment = true;
            }

            GameSettings.Instance.Player.RequestPrivateChatHistory(PrivateChatHistoryReceived);
        }

        /// <summary>
        /// Last server reply of the load chain; after the chat histories are set, the flag shown in
        /// Start is moved.
        /// </summary>
        private void PrivateChatHistoryReceived(SFSObject data)
        {
            // loaded from player, set chat data here
            ISFSArray chatHistory = data.GetSFSArray("chatHistory");
            if (chatHistory != null)
            {
                GameSettings.Instance.Player.ChatHistory.SetChatHistory(chatHistory);
            }

            ChatManager.Instance.ReceiveGlobalChatHistory();

            ChatManager.Instance.ReceiveGuildChatHistory();
            // Moves the flag created in Start with FlagMove and FlagAnchorAnimationEnd as its
            // callbacks.
            FlagManager.Instance.MoveFlag();
        }

        /// <summary>
        /// The guild item is passed to ScoreDataGuild with true, and the inbox badge is refreshed
        /// when the island UI exists.
        /// </summary>
        private void ObtainItemFromGuildMemberReceived(SFSObject data)
        {
            ScoreDataGuild.GuildItemReceivedHandler(data, true);

            if (IslandUIManager.Instance != null)
            {
                if (GameSettings.Instance.Player.PlayerInboxData != null)
                {
                    IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                }
            }
        }

        /// <summary>
        /// Parse "guildJoinRequests" SFSArray for inbox showing
        /// </summary>
        private static void GuildJoinParse (SFSObject data)
        {
            // Nothing is recorded when the island UI is absent. Each join request becomes a
            // GuildRequest inbox entry, and a missing facebookID becomes an empty string.
            if (IslandUIManager.Instance != null)
            {
                    ISFSArray dataArray = data.GetSFSArray("joinsData");
                    if (dataArray != null)
                    {
                        // The inbox list is created on demand here, as in every handler in this
                        // class that adds to it.
                        if (GameSettings.Instance.Player.PlayerInboxData == null)
                        {
                            GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();
                        }
                        // record data
                        foreach (SFSObject item in dataArray)
                        {
                            GameSettings.Instance.Player.PlayerInboxData.Add(
                        new InboxDataWithOKAndCancellGuildRequests(InboxDataWithOKAndCancell.MessageTypes.GuildRequest,
                         item.GetUtfString("heroName"),
                         item.GetInt("heroLevel"),
                         item.GetInt("avatarID"),
                        item.GetInt("id"),
                        item.ContainsKey("facebookID") ? item.GetUtfString("facebookID") : string.Empty
                        ));
                        }
                }

                if (GameSettings.Instance.Player.PlayerInboxData != null)
                {
                    IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                }
            }
        }

        /// <summary>
        /// Parses guild invites for inbox
        /// </summary>
        private static void GuildInviteParse (SFSObject data)
        {
            // Unlike GuildJoinParse, invites are checked for duplicates: an invite whose id equals
            // the guild id of an existing guild request entry is skipped.
            if (IslandUIManager.Instance != null)
            {
                // show if not showed yet
                    ISFSArray dataArray = data.GetSFSArray("invitesData");
                    if (dataArray != null)
                    {
                        if (GameSettings.Instance.Player.PlayerInboxData == null)
                        {
                            GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();
                        }

                        // record data
                        foreach (SFSObject item in dataArray)
                        {
                            bool isNewNotification = true;
                            foreach (InboxData notification in GameSettings.Instance.Player.PlayerInboxData)
                            {
                                // The direct cast throws for inbox entries of other types;
                                // catching the exception passes over those entries and the scan
                                // goes on.
                                try
                                {
                                    InboxDataWithOKAndCancellGuildRequests guildNotification =
                                       (InboxDataWithOKAndCancellGuildRequests)notification;
                                    if (guildNotification != null && guildNotification.GuildData.ID == item.GetLong("id"))
                                    {
                                        isNewNotification = false;
                                        break;
                                    }
                                }
                                catch (Exception)
                                {
                                    // not guild notification
                                }
                            }

                            // Added only when no existing guild entry carries the same guild id.
                            if (isNewNotification)
                                GameSettings.Instance.Player.PlayerInboxData.Add(
                                    new InboxDataWithOKAndCancellGuildRequests(InboxDataWithOKAndCancell.MessageTypes.GuildInvite,
                                    item.GetUtfString("name"),
                                    item));
                        }
                }

                if (GameSettings.Instance.Player.PlayerInboxData != null)
                {
                    IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                }
            }
        }

        /// <summary>
        /// Leader path of the chain: parse join requests, then register the unit and guild event
        /// handlers.
        /// </summary>
        private void GuildJoinRequestsReceived(SFSObject data)
        {
            GuildJoinParse(data);
            ReceiveUnitEvents();
        }

        /// <summary>
        /// Path for players outside a guild: parse invites, then continue the same way.
        /// </summary>
        private void GuildInviteRequestsReceived(SFSObject data)
        {
            GuildInviteParse(data);
            ReceiveUnitEvents();
        }

        /// <summary>
        /// Single guild join handler
        /// </summary>
        private static void GuildJoinRequestsReceivedHandler(SFSObject data)
        {
            // show request 
            if (data != null)
            {
                //// notification data init
                if (GameSettings.Instance.Player.PlayerInboxData == null)
                {
                    GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();
                }
                // A pushed single join request is read from the name and level keys, unlike the
                // heroName and heroLevel keys in GuildJoinParse, and a sound plays before the
                // entry is added.
                AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);
                GameSettings.Instance.Player.PlayerInboxData.Add(
                    new InboxDataWithOKAndCancellGuildRequests(InboxDataWithOKAndCancell.MessageTypes.GuildRequest,
                    data.GetUtfString("name"),
                     data.GetInt("level"),
                     data.GetInt("avatarID"),
                    data.GetInt("id"),
                    data.ContainsKey("facebookID") ? data.GetUtfString("facebookID") : string.Empty
                    ));

                // The entry is kept even without the island UI; only the badge refresh needs the
                // UI.
                if (IslandUIManager.Instance != null)
                {
                    if (GameSettings.Instance.Player.PlayerInboxData != null)
                    {
                        IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                    }
                }
            }
        }

        /// <summary>
        /// Single guild invite handler
        /// </summary>
        private static void GuildInviteRequestsReceivedHandler(SFSObject data)
        {
            if (data != null)
            {
                //// notification data init
                if (GameSettings.Instance.Player.PlayerInboxData == null)
                {
                    GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();
                }

                // Pushed invites are added without the duplicate check that GuildInviteParse
                // performs.
                GameSettings.Instance.Player.PlayerInboxData.Add(
                    new InboxDataWithOKAndCancellGuildRequests(InboxDataWithOKAndCancell.MessageTypes.GuildInvite,
                    data.GetUtfString("name"), data));

                if (IslandUIManager.Instance != null)
                {
                    if (GameSettings.Instance.Player.PlayerInboxData != null)
                    {
                        IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                    }
                }

                // different sounds on chat and nothing. 
                if (ChatManager.Instance != null && ChatManager.Instance.ChatIsActive)
                {
                    // With chat open a text message is shown; otherwise only the info sound plays.
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.ReceivedInviteToGuild);
                }
                else 
                {
                    AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);
                }
            }
        }

        /// <summary>
        /// Possibility to enter
        /// </summary>
        private static void JoinedToGuildHandler(SFSObject data)
        {
            // Enters the guild from the pushed guild data with the Member role.
            Tavern.Instance.EnterGuild(new ScoreDataGuild(data), ScoreDataGuild.PlayerTypes.Member);
        }

        /// <summary>
        /// Guild will give/lend a ship
        /// </summary>
        private static void GuildShipRecivedHandler(SFSObject data)
        {
            //receive unit
            ISFSObject unitData = data.GetSFSObject("ship");
            UnitData unit = new UnitData(unitData);
            // The lent ship is added to the player's units before its inbox entry is created, and
            // the entry holds the same UnitData object.
            GameSettings.Instance.Player.AddUnit(unit, false, true);


                //// notification data init
                if (GameSettings.Instance.Player.PlayerInboxData == null)
                {
                    GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();
                }

                GameSettings.Instance.Player.PlayerInboxData.Add(
                    new InboxDataWithOKGuildDonations(InboxDataWithOK.MessageTypes.ShipWasReceived,
                    data.GetUtfString("heroName"),unit));


            if (IslandUIManager.Instance != null)
            {
                if (GameSettings.Instance.Player.PlayerInboxData != null)
                {
                    IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                }
            }

            // An open tavern info window is closed after the unit list has changed.
            if (BuildingInfoTavern.InfoTavernInstance != null)
            {
                BuildingInfoTavern.InfoTavernInstance.Hide();
            }

            // play sound
            AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);
            // track event
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.GuildReceiveShip), unit.shipType.ToString(),unit.level.ToString());
        }

     /// <summary>
     /// Guild ship was returned to player
     /// </summary>
        private static void GivenShipReturnedHandler(SFSObject data)
        {
            // Only replies with a status are handled; health, experience, level and status are
            // overwritten from the server. The status string must name a UnitStatus member, as
            // Enum.Parse throws otherwise.
            if (data.ContainsKey("status"))
            {
                // returned when status != BATTLE
                // remove returned unit
                int id = data.GetInt("id");
                UnitData unit = GameSettings.Instance.Player.GetUnit(id);
                // An unknown id leaves the units, inbox and UI unchanged.
                if (unit != null)
                {
                    // update unit data from server.
                    unit.health = data.GetInt("health");
                    unit.currentHealth = data.GetInt("currentHealth");
                    unit.experience = data.GetInt("experience");
                    unit.level = data.GetInt("level");
                    UnitStatus status = (UnitStatus)Enum.Parse(typeof(UnitStatus), data.GetUtfString("status"));
                    unit.status = status;


                    // record data
                    //// notification data init
                    if (GameSettings.Instance.Player.PlayerInboxData == null)
                    {
                        GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();
                    }

                    GameSettings.Instance.Player.PlayerInboxData.Add(
                        new InboxDataWithOKGuildDonations(InboxDataWithOK.MessageTypes.ShipWasBack,
                        string.Empty, unit));

                    if (IslandUIManager.Instance != null)
                    {
                        if (GameSettings.Instance.Player.PlayerInboxData != null)
                        {
                            IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                        }
                    }

                    if (BuildingInfoTavern.InfoTavernInstance != null)
                    {
                        BuildingInfoTavern.InfoTavernInstance.Hide();
                    }

                    // play sound
                    AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);
                }
            }
        }

       /// <summary>
       /// Guild ship was lend/given and then returned to guild
       /// </summary>
        private static void TakenShipReturnedHandler(SFSObject data)
        {
            // The returned key holds the unit id. While the attack selection screen is open,
            // removal is deferred through ReturnedShipiID, which Start checks on the next island
            // load; otherwise the unit is removed at once.
            if (data.ContainsKey("returned"))
            {
                int id = data.GetInt("returned");

                if (UIAttackUnitSelection.AttackSelectionInstance != null)
                {
                    ReturnedShipiID = id;
                }
                else
                {
                    UnitData unit = GameSettings.Instance.Player.GetUnit(id);
                    if (unit != null)
                    {
                        // remove returned unit
                        GameSettings.Instance.Player.RemoveUnit(unit.id);
                    }

                    if (BuildingInfoTavern.InfoTavernInstance != null)
                    {
                        BuildingInfoTavern.InfoTavernInstance.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Player was kicked. Finish
        /// </summary>
        private static void DismissedFromGuildHandler(SFSObject data)
        {
            // Runs only with success and an available tavern: clears guild data, shows the kicked
            // message while the island is loaded, hides chat, then hides the guild info window or,
            // failing that, the score window.
            if (data.ContainsKey("success") && Tavern.Instance != null && Tavern.Instance.IsAvailable())
            {
                Tavern.Instance.ClearGuildData();
                if (Instance != null)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildKickedFromGuild);
                }

                if (ChatManager.Instance.ChatIsActive)
                {
                    ChatManager.Instance.HideWhenShowDropDownWindow();
                }

                if (PlayerGuildInfoManager.Instance != null)
                {
                    PlayerGuildInfoManager.Instance.Hide();
                }
                else if (IslandScoreManager.Instance != null)
                {
                    IslandScoreManager.Instance.Hide();
                }
            }

            // remove returned units
            if (Tavern.Instance != null && Tavern.Instance.IsAvailable())
            {
                // Returned units are checked whenever the tavern is available, even without
                // success.
                ScoreDataGuild.CheckReturnedUnits(data);
            }
        }

        /// <summary>
        /// Guild role changed event
        /// </summary>
        private static void GuildRoleSettedHandler(SFSObject data)
        {
            // The role string must name a PlayerTypes member; it is applied only while the player
            // is in a guild.
            if (data.ContainsKey("role") && GameSettings.Instance.Player.IsInGuild)
            {
                GameSettings.Instance.Player.PlayerGuild.PlayerType = (ScoreDataGuild.PlayerTypes)(Enum.Parse(typeof(ScoreDataGuild.PlayerTypes), data.GetUtfString("role")));
            }
        }

        /// <summary>
        /// A cancel reply withdraws an invite: the opponent search is told, the matching inbox
        /// entry is removed, and a report window on top that is not on its inbox tab closes with a
        /// message. Any other reply adds a new invite entry and brings up the inbox.
        /// </summary>
        private static void PvPInviteRequestReceived(SFSObject data)
        {
            if (data.ContainsKey("cancel"))
            {
                long battleID = data.GetLong("battleID");

                if (IslandOpponentSearch.Instance != null)
                {
                    IslandOpponentSearch.Instance.RequestDeclined();
                }

                InboxData target = null;
                if (GameSettings.Instance.Player.PlayerInboxData != null)
                {
                    // The loop does not break, so when several entries share the battle id the
                    // last one is removed and the others stay.
                    foreach (InboxData inboxData in GameSettings.Instance.Player.PlayerInboxData)
                    {
                        InboxDataPvPInvite pvpData = inboxData as InboxDataPvPInvite;

                        if (pvpData != null)
                        {
                            if (battleID == pvpData.BattleID)
                            {
                                target = inboxData;
                            }
                        }
                    }
                }

                if (target != null)
                {
                    GameSettings.Instance.Player.PlayerInboxData.Remove(target);
                }

                if (IslandUIManager.Instance != null)
                {
                    if (GameSettings.Instance.Player.PlayerInboxData != null)
                    {
                        IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                    }

                    //// if we have opened inbox window, and have not open inbox tab - close window
                    BaseWindow window = WindowsManager.Instance.GetWindowOnTop();
                    if (window != null)
                    {
                        IslandReportManager report = window as IslandReportManager;
            
                        if (report != null)
                        {
                            if (!IslandReportManager.Instance.InboxTabIsActive())
                            {
                                // window not need to be opened!
                                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.PvPRequestNotActive);
                                window.Hide();
                            }
                        }
                    }
                }
            }
            else
            {
                // show if not showed yet
                if (GameSettings.Instance.Player.PlayerInboxData == null)
                {
                    GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();
                }

                // The inviter's Facebook id is optional and stays empty when the key is missing.
                string inviterFacebookID = string.Empty;

                if (data.ContainsKey("inviterFacebookID"))
                {
                    inviterFacebookID = data.GetUtfString("inviterFacebookID");
                }

                GameSettings.Instance.Player.PlayerInboxData.Add(new InboxDataPvPInvite(InboxDataWithOKAndCancell.MessageTypes.PvPRequest,
                    data.GetUtfString("inviter"), data.GetLong("battleID"), data.GetIntArray("playerIDs"), inviterFacebookID));

                if (IslandUIManager.Instance != null)
                {
                    if (GameSettings.Instance.Player.PlayerInboxData != null)
                    {
                        IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
                    }
                }

                PvPInboxMessageReceived();
            }
        }

        /// <summary>
        /// Marks six structure types; in LoadIsland only marked buildings put their state handler
        /// behind ShowRepairingEffect.
        /// </summary>
        private void IsShowingRepairingAnimation(IslandBuilding building)
        {
            if (building.CurBuildingType == StructureTypes.CannonTower ||
                building.CurBuildingType == StructureTypes.MortarTower ||
                building.CurBuildingType == StructureTypes.MagicTower ||
                building.CurBuildingType == StructureTypes.MainHall ||
                building.CurBuildingType == StructureTypes.Shipyard ||
                building.CurBuildingType == StructureTypes.Dock)
            {
                building.BuildingIsShowingRepairingAnimation = true;
            }
        }

        /// <summary>
        /// Only bombs and buoys show damage, and only when current health is below full health.
        /// </summary>
        private void IsDamaged(IslandBuilding building, BuildingData buildingData)
        {
            if (building.CurBuildingType == StructureTypes.SmallBomb ||
                building.CurBuildingType == StructureTypes.BigBomb ||
                building.CurBuildingType == StructureTypes.Buoy)
            {
                if (buildingData.CurrentHealth < buildingData.Health)
                {
                    building.ShowDamagedStatus(buildingData.CurrentHealth, buildingData.Health);
                }
            }
        }

        /// <summary>
        /// Elapsed repair time is the total minus the time left: a repair time of 300 s with 120 s
        /// left passes 120, 300 and 180. The data flag is cleared once the building has taken over
        /// the timer.
        /// </summary>
        private void IsRepairing(IslandBuilding building, BuildingData buildingData)
        {
            int repairTime = building.GetRepairTime(buildingData.CurrentHealth);
            building.RepairBuilding(buildingData.LeftSeconds,
                repairTime,  repairTime - buildingData.LeftSeconds);
            building.BuildingIsConstructing = true;
            building.BuildingIsRepairing = true;
            buildingData.IsRepairing = false;
        }

        /// <summary>
        /// Sets the building to full health in the scene and in the data, and clears both repair
        /// flags.
        /// </summary>
        private void RepairingFinished(IslandBuilding building, BuildingData buildingData)
        {
            building.RepairComplete(buildingData.Id, buildingData.Health);
            buildingData.CurrentHealth = buildingData.Health;
            buildingData.IsRepairing = false;
            buildingData.RepairingFinished = false;
        }

        /// <summary>
        /// Uses the same elapsed formula with BuildTime: a build time of 600 s with 450 s left
        /// passes 450, 600 and 150.
        /// </summary>
        private void IsBuilding(IslandBuilding building, BuildingData buildingData)
        {
            building.ApplyConstructingBuildingLoadFromSave();
            building.SetTimer(buildingData.LeftSeconds,
                building.BuildTime,  building.BuildTime - buildingData.LeftSeconds);

            building.BuildingIsConstructing = true;
            buildingData.IsBuilding = false;
        }

        /// <summary>
        /// A Shipyard that has a progress bar ends its ship timer first; the upgrade timer then
        /// uses UpgradeTime with the same elapsed formula.
        /// </summary>
        private void IsUpgrading(IslandBuilding building, BuildingData buildingData)
        {
            if (building.CurBuildingType == StructureTypes.Shipyard && building.ProgressBar != null)
            {
                Shipyard.Instance.EndTShipTimer();
            }

            building.ApplyConstructingBuildingLoadFromSave();
            building.SetTimer(buildingData.LeftSeconds,
                building.UpgradeTime,  building.UpgradeTime - buildingData.LeftSeconds);

            building.BuildingIsConstructing = true;
            building.BuildingIsUpgrading = true;
            buildingData.IsUpgrading = false;
        }

        /// <summary>
        /// Clears its own flag, so a later LoadIsland pass over the same data does not replay the
        /// fireworks and sound.
        /// </summary>
        private void BuildingFinished(IslandBuilding building, BuildingData buildingData)
        {
            building.ApplyBuildingLoadFromSave();
            building.ShowFireWork();
            building.ShowHightLight();
            buildingData.BuildingFinished = false;

            AudioManager.Instance.Play(AudioManager.Instance.BuildingBuildFinishSound);
        }

        /// <summary>
        /// Same as BuildingFinished, with the extra OnUpgradeFinished call and the upgrade sound.
        /// </summary>
        private void UpgradingFinished(IslandBuilding building, BuildingData buildingData)
        {
            building.ApplyBuildingLoadFromSave();
            building.ShowFireWork();
            building.ShowHightLight();
            building.OnUpgradeFinished();
            buildingData.UpgradingFinished = false;

            AudioManager.Instance.Play(AudioManager.Instance.BuildingUpgradeFinishSound);
        }

        /// <summary>
        /// Flag move callback: while a tutorial exists input stays disabled, and the camera jumps
        /// to its start position.
        /// </summary>
        void FlagMove()
        {
            if (TutorialManager.Instance != null)
            {
                Instance.DisableInput = true;
            }
            Camera.main.transform.localPosition = m_CameraStartPosition;
        }

        /// <summary>
        /// Resets the camera and zooms to island height; OnCameraMoveEnd runs when the zoom ends
        /// and starts the popup chain.
        /// </summary>
        void FlagAnchorAnimationEnd()
        {
            Camera.main.transform.localPosition = m_CameraStartPosition;
            CameraManager.Instance.ZoomCameraToValue(CameraManager.CameraIslandHeight,OnCameraMoveEnd);

            AudioManager.Instance.PlayRandomShuffleSound(AudioManager.Instance.IslandMusics);
        }

        /// <summary>
        /// Removes itself before the request, so each subscription triggers the mystery box request
        /// once.
        /// </summary>
        private void Instance_UIEnabledHandler()
        {
            OnIslandLoaded -= Instance_UIEnabledHandler;
            GameSettings.Instance.Player.RequestGetMysteryBoxReward(RewardedVideoController.Instance.GetMysteryBoxRewardReceived);
        }

        /// <summary>
        /// Cancel and close share one handler, which only hides the windows; OK disconnects and
        /// quits.
        /// </summary>
        public void ShowExitConfirmScreen()
        {
            IslandWindowsManager.Instance.ShowInfoWindowWithOkCancelClose(LocalizationManager.GetText("ExitConfirmationTitle"),
                LocalizationManager.GetText("ExitConfirmationDescription"),    
                LocalizationManager.GetText("ExitConfirmationOk"),
                LocalizationManager.GetText("ExitConfirmationCancell"),
                ExitConfirmScreenOKCloseHandler, ExitConfirmScreenCancelCloseHandler, ExitConfirmScreenCancelCloseHandler
                );
        }


        /// <summary>
        /// logout and close an app
        /// </summary>
        /// <param name="sender"></param>
        private void ExitConfirmScreenOKCloseHandler(object sender)
        {
            GameSettings.Instance.Player.Disconnect();
            Application.Quit();
        }

        private void ExitConfirmScreenCancelCloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideAllWindows();
        }

        /// <summary>
        /// Chooses the first step after the zoom: a pending Facebook social login, then the
        /// tutorial for players who have not passed it, then the quests window when completed
        /// quests are waiting, else level-up info. The login branch comes back here from
        /// FacebookUtils_OnSocialLoginRecived; the quests branch moves on in ShowLevelUpInfoHandler
        /// when the window is disabled.
        /// </summary>
        void OnCameraMoveEnd()
        {
            if (FacebookUtils.IsLoggedIn() && FacebookUtils.LoginRequestSend)
            {
                FacebookUtils.OnSocialLoginRecived += FacebookUtils_OnSocialLoginRecived;
                GameSettings.Instance.Player.RequestSocialLogin(FacebookUtils.SocialLoginReciveHandler, FacebookUtils.UserID(), "fb");
            }
            else if (!GameSettings.Instance.Player.PlayerCharacter.IsTutorialPassed && TutorialManager.Instance != null)
            {
                TutorialManager.Instance.StartTutorial();
            }
            else if (GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.NotifyCompleteQuestsCount > 0)
            {
                DailyLoginTabsManager manager = IslandWindowsManager.Instance.ShowQuestsWindow() as DailyLoginTabsManager;
                manager.OnWindowDisabled += DailyRewardManager_OnWindowDisabled;
            }
            else
            {
                ShowLevelUpInfoHandler();
            }
        }

        private void FacebookUtils_OnSocialLoginRecived()
        {
            OnCameraMoveEnd();
        }

        private void DailyRewardManager_OnWindowDisabled(BaseWindow sender)
        {
            ShowLevelUpInfoHandler();
        }

        /// <summary>
        /// At level 2 the level-up animation ends in OnLevelUpToolTip, otherwise in
        /// ShowLevelUpInfo. When no level-up is pending, ShowHeroLevelUpIfReceived returns false
        /// and the chain goes straight to CameraAnimationMoveEnd.
        /// </summary>
        private void ShowLevelUpInfoHandler()
        {
            LevelUp.EndAnimationHandler endLevelUpAnimationHandler = ShowLevelUpInfo;
            if (GameSettings.Instance.Player.PlayerCharacter.level == 2) //first time level up
            {
                endLevelUpAnimationHandler = OnLevelUpToolTip;
            }
            if (!IslandUIManager.Instance.ShowHeroLevelUpIfReceived(endLevelUpAnimationHandler))
            {
                CameraAnimationMoveEnd();
            }
        }

        /// <summary>
        /// OnLevelupInfoClose runs when this window closes and continues the chain.
        /// </summary>
        private void ShowLevelUpInfo()
        {
            IslandWindowsManager.Instance.ShowTutorialInformationWindow(RelativeDirections.Left,
                LocalizationManager.GetText("LevelUpInfo"),
                OnLevelupInfoClose
                );
        }

        /// <summary>
        /// A purchase leads to the crystal animation, which then shows tips; otherwise tips come at
        /// once.
        /// </summary>
        void CameraAnimationMoveEnd()
        {
            IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports);
            IslandUIManager.Instance.ShowAchivementsNotification(AchivementData.IsNewAchivements);
            
            if (m_PurchaseComplete)
            {
                ShowCrystallAnimation();
            }
            else
            {
                ShowTips();
            }
        }

        /// <summary>
        /// TipsShowed continues the chain once the tips are done.
        /// </summary>
        void ShowTips()
        {
            TipManager.Instance.ShowTips(TipsShowed);
        }

        /// <summary>
        /// Repair starts only here or in OnLevelupInfoClose, and only when the attack report set
        /// the flag.
        /// </summary>
        void TipsShowed()
        {
            if (m_StructuresShouldBeRepared)
            {
                StructureRepairingManager.StartRepair();
            }

            ShowTournamentReward();
        }

        /// <summary>
        /// The crystal animation ends in ShowTips; the beginner pack object is spawned at most once
        /// each time the flag is set.
        /// </summary>
        void ShowCrystallAnimation()
        {
           ShowResourceAnimation(ResourceTypes.Crystals,ShowTips);

            if (m_BeginersPurchaseComplete)
            {
                m_BeginersPurchaseComplete = false;

                // Placed under the UI camera with a local offset of 500 along z and unit scale.
                GameObject beginersPackObj = Instantiate(BeginersPackUnitReceiveObj) as GameObject;
                beginersPackObj.transform.parent = IslandUIManager.Instance.cam.transform;
                beginersPackObj.transform.localPosition = new Vector3(0, 0, 500);
                beginersPackObj.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// With showInputOnClose true the window's close callback is ShowInput, so input unblocks
        /// after it; with false, closing it leaves input as it was.
        /// </summary>
        public void ShowTournamentRewardWnd(bool showInputOnClose = true)
        {
            IslandGuildTournament window = IslandWindowsManager.Instance.ShowGuildTournamentInformationWindow() as IslandGuildTournament;

            if (showInputOnClose)
            {
                window.Init(TournamentData.GetPosition(TournamentData.TournamentTypes.TopGuilds), TournamentData.GetRewards(TournamentData.TournamentTypes.TopGuilds), ShowInput, false);
            }
            else
            {
                window.Init(TournamentData.GetPosition(TournamentData.TournamentTypes.TopGuilds), TournamentData.GetRewards(TournamentData.TournamentTypes.TopGuilds), null, false);
            }
            window.CloseByEsc = false;
        }

        /// <summary>
        /// Same as ShowTournamentRewardWnd for the PvP rewards, with true as the last Init
        /// argument.
        /// </summary>
        public void ShowPvpTournamentRewardWnd(bool showInputOnClose = true)
        {
            IslandGuildTournament window = IslandWindowsManager.Instance.ShowGuildTournamentInformationWindow() as IslandGuildTournament;

            if (showInputOnClose)
            {
                window.Init(TournamentData.GetPosition(TournamentData.TournamentTypes.PvP), TournamentData.GetRewards(TournamentData.TournamentTypes.PvP), ShowInput, true);
            }
            else
            {
                window.Init(TournamentData.GetPosition(TournamentData.TournamentTypes.PvP), TournamentData.GetRewards(TournamentData.TournamentTypes.PvP), null, true);
            }
            window.CloseByEsc = false;
        }

        /// <summary>
        /// The resource sound plays unless muteMusic is true; the animation object is activated and
        /// played, with the handler as its end callback.
        /// </summary>
        public void ShowResourceAnimation(ResourceTypes rType,ParticleCollisionDetector.AnimationEndHandler onAnimationHandler,bool muteMusic = false)
        {
            if (!muteMusic)
            {
                AudioManager.Instance.Play(Utils.GetResourceSound(rType));
            }
            ResourceAnimations[(int)rType].gameObject.SetActive(true);
            ResourceAnimations[(int)rType].Play(onAnimationHandler);
        }

        /// <summary>
        /// Continues after the level-up info: badges refresh, repair may start, then either the
        /// crystal animation plays silently before tournament rewards or the rewards come at once.
        /// Unlike CameraAnimationMoveEnd, this path skips the tips.
        /// </summary>
        void OnLevelupInfoClose(object sender)
        {
            InformationWindowsManager.Instance.DisableAllWindows();

            IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports);
            IslandUIManager.Instance.ShowAchivementsNotification(AchivementData.IsNewAchivements);
            
            if (m_StructuresShouldBeRepared)
            {
                StructureRepairingManager.StartRepair();
            }

            if (m_PurchaseComplete)
            {
                ShowResourceAnimation(ResourceTypes.Crystals,ShowTournamentReward,true);
            }
            else
            {
                ShowTournamentReward();
            }
        }

        /// <summary>
        /// Shows the info window and continues the chain right away instead of waiting for the
        /// window to close.
        /// </summary>
        void OnLevelUpToolTip()
        {
            ShowLevelUpInfo();
            OnLevelupInfoClose(null);
        }

        /// <summary>
        /// PvP rewards come first, TopGuilds rewards next; with neither, input unblocks at once.
        /// Both reward windows call ShowInput when they close.
        /// </summary>
        void ShowTournamentReward()
        {
            if (TournamentData.HasRewards(TournamentData.TournamentTypes.PvP))
            {
                ShowPvpTournamentRewardWnd();
            }
            else if (!TournamentData.HasRewards(TournamentData.TournamentTypes.TopGuilds))
            {
                ShowInput();
            }
            else
            {
                ShowTournamentRewardWnd();
            }
        }

        /// <summary>
        /// End of the popup chain: unblocks the UI and camera, marks loading finished, fires
        /// OnIslandLoaded, then shows unread news or one tooltip.
        /// </summary>
        private void ShowInput()
        {

            IslandUIManager.Instance.DisableInputAndUIButtons = false;


            CameraManager.BlockMoving = false;
            m_LoadingIsFinished = true;

            if (OnIslandLoaded != null)
            {
                OnIslandLoaded();
            }

            // With unread news the report window opens on its news tab, and the tooltips wait
            // until it closes.
            if (NewData.HasUnreadNews)
            {
                IslandReportManager report = IslandWindowsManager.Instance.ShowReportWindow() as IslandReportManager;
                report.Show();
                report.AddSwitchToNewsTabAppear();
                report.OnWindowDisabled += OnNewsWindowClosed;
            }
            else
            {
                ShowTipsInput();
            }
        }

        private void OnNewsWindowClosed(BaseWindow sender)
        {
            ShowTipsInput();
        }

        /// <summary>
        /// Shows at most one tooltip: the first one whose check passes, in this order.
        /// </summary>
        private void ShowTipsInput()
        {
            if (TipManager.Instance.CanShowUpgradeCharacterToolTip())
            {
                TipManager.Instance.ShowUpgradeCharacterToolTip();
            }
            else if (TipManager.Instance.CanShowCollectCollectionToolTip())
            {
                TipManager.Instance.ShowCollectCollectionToolTip();
            }
            else if (TipManager.Instance.CanShowPlaceShipToDefenceToolTip())
            {
                TipManager.Instance.ShowPlaceShipToDefenceToolTip();
            }
            else if (TipManager.Instance.CanShowGuildToolTip())
            {
                TipManager.Instance.ShowGuildToolTip();
            }
            else if (TipManager.Instance.CanShowDockToolTip())
            {
                TipManager.Instance.ShowDockToolTip();
            }
        }

        /// <summary>
        /// Returns false and shows a storage message when the cost is above the cap for gold or
        /// rum; all other resource types pass. Example: with MaxGold 5000, a cost of 6000 gives
        /// false and a cost of 5000 gives true.
        /// </summary>
        public bool CheckWarehouseStateGold(float cost, ResourceTypes resType)
        {
            bool flag = true;

            switch (resType)
            {
                case ResourceTypes.Gold:
                    if (cost > GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold)
                    {
                        ShowStringWarehouseState();
                        flag = false;
                    }
                    break;
                case ResourceTypes.Rum:
                    if (cost > GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum)
                    {
                        ShowStringWarehouseState();
                        flag = false;
                    }
                    break;
                default:
                    break;
            }
            return flag;
        }

        /// <summary>
        /// The message depends on the warehouse: none exists, a higher level is available, or it is
        /// already at its last level.
        /// </summary>
        public void ShowStringWarehouseState()
        {
            if (Warehouse.Instance == null)
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RequestStorageNoWarehouse);
            }
            else if (Warehouse.Instance.NextGradeIsAvaliable)
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RequestStorage);
            }
            else if (!Warehouse.Instance.NextGradeIsAvaliable)
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RequestStorageWarehouseLastLevel);
            }
        }

        /// <summary>
        /// Cancel the possibility to move houses
        /// </summary>
        /// <param name="state"></param>
        public void DisableBuildingCollider(bool state)
        {
            // A true state enables: it is stored in m_enableBuildings and written to every
            // building's collider. Rum factories and villas with no running collect timer also
            // pass the state to HideCollectResourceButtonOnMove.
            m_enableBuildings = state;
            foreach (IslandBuilding item in BuildingsInScene.Values)
            {
                if (item.CurBuildingType == StructureTypes.RumFactory || item.CurBuildingType == StructureTypes.Villa)
                {
                    ResourceStructure resourceStructure = item as ResourceStructure;
                    if (resourceStructure.CollectTimer == null)
                        resourceStructure.HideCollectResourceButtonOnMove(state);
                }
                item.gameObject.GetComponent<Collider>().enabled = state;
            }
        }

        /// <summary>
        /// Restarts the placement effect at the selected building: an existing land or water effect
        /// is moved and switched off and on, and the first use instantiates it.
        /// </summary>
        public void ShowBuildingPlaceEffect()
        {
            if (SelectedBuilding == null)
                return;

            Vector3 effectPosition = SelectedBuilding.BuildingMeshRenderer.transform.position;

            if (!SelectedBuilding.BuildingOnWater)
            {
                if (m_IslandBuildingPlaceEffect != null)
                {
                    m_IslandBuildingPlaceEffect.transform.position = effectPosition;
                    m_IslandBuildingPlaceEffect.gameObject.SetActive(false);
                    m_IslandBuildingPlaceEffect.gameObject.SetActive(true);
                }
                else
                {
                    m_IslandBuildingPlaceEffect = Instantiate(PrefabsLibrary.Instance.IslandPlaceEffect, effectPosition, Quaternion.identity) as GameObject;
                }
            }
            else
            {
                if (m_WaterBuildingPlaceEffect != null)
                {
                    m_WaterBuildingPlaceEffect.transform.position = effectPosition;
                    m_WaterBuildingPlaceEffect.gameObject.SetActive(false);
                    m_WaterBuildingPlaceEffect.gameObject.SetActive(true);
                }
                else
                {
                    m_WaterBuildingPlaceEffect = Instantiate(PrefabsLibrary.Instance.WaterPlaceEffect, effectPosition, Quaternion.identity) as GameObject;
                }
            }
        }

        public void SetGridState(bool gridIsEnabled)
        {
            if (!gridIsEnabled)
            {
                OceanIslandMaterial.SetFloat("_Hex", 0);
                OceanTropicsMaterial.SetFloat("_Hex", 0);
                OceanVulcanicMaterial.SetFloat("_Hex", 0);
            }
            else
            {
                OceanIslandMaterial.SetFloat("_Hex", 1);
                OceanTropicsMaterial.SetFloat("_Hex", 1);
                OceanVulcanicMaterial.SetFloat("_Hex", 1);
            }
        }

        /// <summary>
        /// Pausing stores the time. On resume, unless an external screen was showing, the current
        /// scene reloads when more than m_DeltaInTimeToReloadIsland seconds (10) have passed: 12 s
        /// away reloads, 8 s does not. A tutorial on its Facebook step blocks the reload; any other
        /// tutorial is reset first.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {

            if (pause)
            {
                m_DateTimeBeforePause = DateTime.Now;
            }
            else if (!pause)
            {
                // After being in store, time don't pass ?
                if (!InformationWindowsManager.IsShowingExternal)
                {
                    if ((DateTime.Now - m_DateTimeBeforePause).TotalSeconds > m_DeltaInTimeToReloadIsland)
                    {
                        if (TutorialManager.Instance != null)
                        {
                            if (!TutorialManager.Instance.FacebookStep)
                                TutorialManager.Instance.ResetAfterReload();
                            else return;
                        }
                            FacebookUtils.ClearEvents();
                            Application.LoadLevel(Application.loadedLevel);
                    }
                }
                else
                {
                    Debug.Log("App foreground after making purchase");
                }
            }
        }

        /// <summary>
        /// Static entry point for a new PvP invite that does nothing outside the island. Over the
        /// ship shop or upgrade screen only a text line appears; otherwise a sound plays and the
        /// inbox opens: a report window on top switches to its inbox tab or is reopened, and any
        /// other top window is closed first.
        /// </summary>
        private static void PvPInboxMessageReceived()
        {
            if (Instance == null)
            {
                return;
            }
            
            if (UIShipShop.Instance != null || UIShipUpgrade.Instance != null)
            {
                WindowsManager.Instance.MessageStringController.ShowString(StringShow.StringsType.PvPInviteReceived,string.Empty,WindowsManager.Instance.InstantiateRoot,false);
            }
            else
            {
                 AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);
                // close windows, go to inbox or show window ( if theres no other windows )
                BaseWindow window = WindowsManager.Instance.GetWindowOnTop();
                if (window != null)
                {
                    IslandReportManager report = window as IslandReportManager;
            
                    if (report != null)
                    {
                        if (!IslandReportManager.Instance.InboxTabIsActive())
                        {
                            // inbox not actvie
                            report.SwitchToInboxTab();
                        }
                        else
                        {
                            ShowInboxWnd();
                        }
                    }
                    else
                    {
                        WindowsManager.Instance.DisableAllWindows();
                        IslandReportManager newReport = IslandWindowsManager.Instance.ShowReportWindow() as IslandReportManager;
                        newReport.Show();
                        newReport.AddSwitchToInboxTabAppear();
                    }
                }
                else
                {
                    ShowInboxWnd();
                }
            }
        }

        /// <summary>
        /// Closes every window and opens the report window on its inbox tab.
        /// </summary>
        private static void ShowInboxWnd()
        {
                // close another 
                WindowsManager.Instance.DisableAllWindows();
                IslandReportManager newReport = IslandWindowsManager.Instance.ShowReportWindow() as IslandReportManager;
                newReport.Show();
                newReport.AddSwitchToInboxTabAppear();
        }

        /// <summary>
        /// Registers the guild request and join handlers, then branches: leaders load join
        /// requests, members go straight to the unit events, and players outside a guild load
        /// invites. All three paths reach ReceiveUnitEvents.
        /// </summary>
        private void ReceiveServerInboxMessages()
        {
            GameSettings.Instance.Player.SetEnterToGuildRequestHandler(GuildJoinRequestsReceivedHandler);
            GameSettings.Instance.Player.SetInviteToGuildRequestHandler(GuildInviteRequestsReceivedHandler);
            GameSettings.Instance.Player.SetJoinedToGuildHandler(JoinedToGuildHandler);

            // check
            if (GameSettings.Instance.Player.IsInGuild)
            {
                // leaders, try to load join requests
                if (GameSettings.Instance.Player.PlayerGuild.PlayerType == ScoreDataGuild.PlayerTypes.Leader)
                {
                    GameSettings.Instance.Player.RequestGuildJoinRequests(GuildJoinRequestsReceived);
                }
                else
                {
                    // members need only stuff
                    ReceiveUnitEvents();
                }
            }
            else
            {
                GameSettings.Instance.Player.RequestGuildInviteRequests(GuildInviteRequestsReceived);
            }
        }

        /// <summary>
        /// Registers the ship, membership, role and battle invite handlers, then continues the load
        /// chain with the repair request.
        /// </summary>
        private void ReceiveUnitEvents()
        {
            GameSettings.Instance.Player.SetGuildShipRecivedHandler(GuildShipRecivedHandler);
            GameSettings.Instance.Player.SetGivenShipReturnedHandler(GivenShipReturnedHandler);
            GameSettings.Instance.Player.SetTakenShipReturnedHandler(TakenShipReturnedHandler);
            
            GameSettings.Instance.Player.SetDismissedFromGuildHandler(DismissedFromGuildHandler);
            GameSettings.Instance.Player.SetGuildRoleSettedHandler(GuildRoleSettedHandler);

            GameSettings.Instance.Player.SetInviteToBattleHandler(PvPInviteRequestReceived);
            ServerInboxMessagesReceived();
        }

        private void ServerInboxMessagesReceived()
        {
            GameSettings.Instance.Player.RequestRepairingStructures(RepairingStructuresReceived);
        }

        /// <summary>
        /// App requests are fetched only for logged-in Facebook players; the reply goes to
        /// AppRequestsHandler outside the load chain.
        /// </summary>
        private void CheckInboxRequestsData()
        {
            // need to check application request for notification
            if (FacebookUtils.IsLoggedIn())
            {
                FacebookUtils.CallAppRequestAsGetAppRequests(AppRequestsHandler);
            }
        }

        /// <summary>
        /// Replaces the inbox list with a new one holding only the gift entries built from the
        /// Facebook requests.
        /// </summary>
        private void AppRequestsHandler(List<AppRequestData> appRequestData)
        {
            GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();

            List<string> recievedRumGiftsFromFriendIds = new List<string>();
            List<string> donatedRumGiftsFromFriendIds = new List<string>();

            // Walks the requests from last to first, keeping one ask-rum entry and one give-rum
            // entry per friend; repeats and requests with neither tag are deleted on Facebook.
            // Example: ask requests from the same friend at indexes 0 and 2 keep index 2 and
            // delete index 0.
            for (int i = appRequestData.Count - 1; i >= 0; i--)
            {
                AppRequestData request = appRequestData[i];
                if (request.RequestData.Contains(FacebookUtils.AskRumTag))
                {
                    if (!recievedRumGiftsFromFriendIds.Contains(request.FriendID))
                    {
                        GameSettings.Instance.Player.PlayerInboxData.Add(new InboxGiftsData(request.FriendID, request.RequestID,
                            FacebookUtils.RumGiftType, request.RequestData, FacebookUtils.UserID(), request.RequestIDGetGift));

                        recievedRumGiftsFromFriendIds.Add(request.FriendID);
                    }
                    else
                    {
                        FacebookUtils.RemoveAppRequest(request.RequestID);
                    }
                }
                else if (request.RequestData.Contains(FacebookUtils.GiveRumTag))
                {
                    if (!donatedRumGiftsFromFriendIds.Contains(request.FriendID))
                    {

                        GameSettings.Instance.Player.PlayerInboxData.Add(new InboxGiftsData(request.FriendID, request.RequestID,
                            FacebookUtils.RumGiftType, request.RequestData, FacebookUtils.UserID(), request.RequestIDGetGift));

                        donatedRumGiftsFromFriendIds.Add(request.FriendID);
                    }
                    else
                    {
                        FacebookUtils.RemoveAppRequest(request.RequestID);
                    }
                }
                else
                {
                    FacebookUtils.RemoveAppRequest(request.RequestID);
                }

                // The badge refreshes after each request, including those that were deleted.
                IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + GameSettings.Instance.Player.PlayerInboxData.Count);
            }
        }

        /// <summary>
        /// Caches notification data, cancels the shield reminder and every return reminder, then
        /// schedules the reminders again from now, so each island load restarts their timers. Only
        /// ShieldLeftSecondsReceived schedules the shield reminder again.
        /// </summary>
        private void InitNotifications()
        {
            if (LocalNotificationManager.Instance != null)
            {
                // record notifications data first
                LocalNotificationManager.Instance.CacheLocalNotificationData();

                // delete shield
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.ShieldFinished);
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.FewHours);
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.OneDay);
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.ThreeDays);
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.OneWeek);
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.TwoWeeks);
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.ThreeWeeks);

                // add notifications with player name, if it is null - call it name, null it in manager
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.FewHours,
                    GameSettings.Instance.Player.PlayerCharacter.characterName,string.Empty, LocalNotificationManager.Instance.FewHoursTime);
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.OneDay, string.Empty,
                    GameSettings.Instance.Player.PlayerCharacter.characterName, LocalNotificationManager.Instance.OneDayTime);
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.ThreeDays, LocalNotificationManager.Instance.ThreeDayTime);
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.OneWeek,
                    GameSettings.Instance.Player.PlayerCharacter.characterName, string.Empty, LocalNotificationManager.Instance.OneWeekTime);
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.TwoWeeks, string.Empty,
                    GameSettings.Instance.Player.PlayerCharacter.characterName, LocalNotificationManager.Instance.TwoWeeksTime);
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.ThreeWeeks,
                    GameSettings.Instance.Player.PlayerCharacter.characterName, string.Empty, LocalNotificationManager.Instance.ThreeWeeksTime);
            }
        }

        /// <summary>
        /// Starts placing a new level 1 building near the screen center: an unplaced earlier
        /// building is erased and its position reused, any selection is cleared, and the nearest
        /// free cell is chosen. The new building becomes Added, with Move on, and is marked new and
        /// selected.
        /// </summary>
        public void AddBuilding(StructureTypes structureType, ResourceTypes resourceType)
        {
            Vector3 screenCenter = CameraManager.Instance.GetScreenCenter();
            // expected Y = 0;
            screenCenter = new Vector3(screenCenter.x, 0, screenCenter.z);

            if (Added != null)
            {
                screenCenter = Added.transform.position;
                Added.EraseNewBuilding(null);
            }

            if (Instance.SelectedBuilding != null)
            {
                Instance.SelectedBuilding.UnselectBuilding();
            }

            IslandBuilding tempBuilding = PrefabsLibrary.Instance.GetIslandStructure(structureType, 0);

            screenCenter = GetPlacePosition(tempBuilding, screenCenter);

            // GetPlacePosition returns this sentinel when no cell fits, and it has already shown
            // the message.
            if (screenCenter == new Vector3(10000, 10000, 10000))
            {
                return;
            }

            var dockPosition = new Vector3(-9.72f, 0.02f, -3.11f);
            // Docks always go to one fixed position, whatever cell was found.
            screenCenter = tempBuilding.CurBuildingType == StructureTypes.Dock ? dockPosition : screenCenter;

            IslandBuilding building = Instantiate(tempBuilding, screenCenter, Quaternion.identity) as IslandBuilding;
            building.CurLevel = 1;
            building.CurResourceType = resourceType;
            building.OnAwake();

            if (building.BuildingOnWater)
            {
                CameraManager.Instance.MoveCameraToPosition(building.transform.position);
            }

            building.PrevSetPoint = building.MapPosition;

            building.Selected = true;
            building.BuildingIsNew = true;
            Added = building;
            Move = true;

            IslandUIManager.Instance.UpdateUIResources();
        }

        /// <summary>
        /// Collects every water or build cell where the building's points fit and returns the one
        /// nearest to pos by CellsDistance; ties keep the earlier cell because the comparison is
        /// strict. Example: distances 3, 2 and 2 pick the second cell. When no cell fits it shows
        /// TileRequest and returns (10000, 10000, 10000). The water list is empty until the
        /// collected-resources reply fills it.
        /// </summary>
        private Vector3 GetPlacePosition(IslandBuilding curBuilding, Vector3 pos)
        {
            if (curBuilding.BuildingOnWater)
            {
                Point mapPosition = MapManager.Instance.GetCellIndexByPosition(pos);
                List<Point> correctCells = new List<Point>();
                foreach (Point point in m_waterTypeCells)
                {
                    if (curBuilding.CheckPointsToPlace(curBuilding.GetBuildingPointsList(point)))
                    {
                        correctCells.Add(point);
                    }
                }
                if (correctCells.Count == 0)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.TileRequest);
                    return new Vector3(10000, 10000, 10000);
                }
                Point bestCell = correctCells[0];
                int bestDistance = MapManager.Instance.CellsDistance(mapPosition, bestCell);
                int tempDistance = 0;
                for (int i = 0; i < correctCells.Count; i++)
                {
                    tempDistance = MapManager.Instance.CellsDistance(mapPosition, correctCells[i]);
                    if (tempDistance < bestDistance)
                    {
                        bestDistance = tempDistance;
                        bestCell = correctCells[i];
                    }
                }

                return MapManager.Instance.GetPositionByCellIndex(bestCell);
            }
            else
            {
                Point mapPosition = MapManager.Instance.GetCellIndexByPosition(pos);
                List<Point> correctCells = new List<Point>();
                foreach (Point point in m_buildTypeCells)
                {
                    if (curBuilding.CheckPointsToPlace(curBuilding.GetBuildingPointsList(point)))
                    {
                        correctCells.Add(point);
                    }
                }

                if (correctCells.Count == 0)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.TileRequest);
                    return new Vector3(10000, 10000, 10000);
                }
                Point bestCell = correctCells[0];
                int bestDistance = MapManager.Instance.CellsDistance(mapPosition, bestCell);
                int tempDistance = 0;
                for (int i = 0; i < correctCells.Count; i++)
                {
                    tempDistance = MapManager.Instance.CellsDistance(mapPosition, correctCells[i]);
                    if (tempDistance < bestDistance)
                    {
                        bestDistance = tempDistance;
                        bestCell = correctCells[i];
                    }
                }

                return MapManager.Instance.GetPositionByCellIndex(bestCell);
            }
        }

        /// <summary>
        /// Copies defence wins, defence losses and trophies into achievement progress, skipping
        /// zero values. Careerist takes the larger of the stored progress at index 5 of
        /// PlayerAchivements and the trophy count.
        /// </summary>
        private void SetAchivements()
        {
            if (GameSettings.Instance.Player.PlayerCharacter.DefenceMissionsWin > 0)
            {
                AchivementData.SetProgressToAchivement(AchivementTypes.Defenser,
                    GameSettings.Instance.Player.PlayerCharacter.DefenceMissionsWin);
            }
            if (GameSettings.Instance.Player.PlayerCharacter.DefenceMissionsLose > 0)
            {
                AchivementData.SetProgressToAchivement(AchivementTypes.Optimist,
                    GameSettings.Instance.Player.PlayerCharacter.DefenceMissionsLose);
            }
            if (GameSettings.Instance.Player.PlayerResources.Trophy > 0)
            {
                AchivementData.SetProgressToAchivement(AchivementTypes.Careerist,
                    Mathf.Max(GameSettings.Instance.Player.PlayerAchivements[5].CurAchivementProgress, GameSettings.Instance.Player.PlayerResources.Trophy));
            }
        }
    }
}
