/*
 * Shows the player's defence ships on the island and lets the player move, inspect and repair
 * them. LoadUnits rebuilds the scene from the player's unit data, creating a live ship or a wreck
 * for each defence unit and attaching an IslandDefenceUnit keyed by ship ID. A press on a ship
 * outside the selection window selects it: the code shows move and shoot hexes, arrows, the ship's
 * name and level, and a centred row of menu buttons. Dropping the ship on another cell sends a
 * placement request, and input stays blocked until the reply arrives. Repair buttons open cost
 * windows; the OK handlers send requests, and the replies update resources, progress bars,
 * analytics and notifications. The handlers share m_PlacedUnit as the ship they act on and
 * m_ShipRepairCost as the price shown in the last window.
 */
using melritec.unity;
using melritec.unity.analytics;
using melritec.unity.localnotifications;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.ui.ship;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.island
{
    /// <summary>
    /// Overrides the pick, drop and failure hooks of SceneUnitPlacer so that a first press selects
    /// a ship and shows its menu, and later presses and drops move it through a server request.
    /// </summary>
    public class DefenceUnitPlacer : SceneUnitPlacer
    {
        /// <summary>
        /// Raised by PlaceDefenceShipRecived after the server confirms a move, with the ship found
        /// in the scene. At that point input is already re-enabled, but m_RequestSended is still
        /// true.
        /// </summary>
        public delegate void DefenceShipPlaceHandler(Ship ship);
        public event DefenceShipPlaceHandler OnDefenceShipPlaced;

        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened placer.
        /// </summary>
        static public DefenceUnitPlacer Instance;
        public UILabel UnitName;
        public UILabel UnitLevel;
        /// <summary>
        /// Parent for the menu buttons made by AddMainMenuItem; buttons are positioned in its local
        /// space.
        /// </summary>
        public GameObject MenuMarentObj;
        public BuildingProgressBar ProgressBarPrefab;
        public GameObject ShipConstructionCompleteHightlightPrefab;
        /// <summary>
        /// Repair duration that RepairShipMenuHanlder computes and formats into the repair window
        /// text.
        /// </summary>
        private int m_ShipRepairTime;
        /// <summary>
        /// Price in gold for a single-ship repair, or in crystals after RepairAllShipsMenuHanlder
        /// runs. The window opener sets it, and the OK handler and RepairShipReceived read it
        /// later.
        /// </summary>
        private int m_ShipRepairCost;

        /// <summary>
        /// True while a ship is selected through SelectUnitWithoutGUI; ClearSelectedUnit resets it.
        /// GetUnit, GetUnitFail and SetUnitFail branch on it.
        /// </summary>
        protected bool m_SelectUnitWithoutGUI;
        private Ship m_PlacedUnit;
        /// <summary>
        /// Scene ship objects, rebuilt together with m_DefenceUnits by LoadUnits; Update walks this
        /// list every frame to move health bars.
        /// </summary>
        private List<Ship> m_PlacedUnits = new List<Ship>();
        private List<GameObject> m_menuList = new List<GameObject>();
        /// <summary>
        /// One IslandDefenceUnit per scene ship, keyed by ship ID; Dictionary.Add throws if two
        /// defence units share an ID.
        /// </summary>
        private Dictionary<int, IslandDefenceUnit> m_DefenceUnits = new Dictionary<int, IslandDefenceUnit>();
        private GameObject m_ArrowsInstance;
        private Camera m_Camera;
        /// <summary>
        /// Static, so every placer sees it. It is set when SetUnit sends a placement request and
        /// cleared at the end of PlaceDefenceShipRecived; while set, selection, drops,
        /// ClearSelectedUnit and the choose-unit button do nothing.
        /// </summary>
        private static bool m_RequestSended = false;
        private Timer m_ShowParamsTimer;
        /// <summary>
        /// Screen position of the last press, compared against the pointer when the info timer
        /// fires; zero when no press is pending.
        /// </summary>
        private Vector3 m_ClickPos = Vector3.zero;
        /// <summary>
        /// Delay in seconds before a held press on the selected ship opens its info window.
        /// </summary>
        private static int m_ShowUnitInfoSeconds = 1;

        public Ship PlacedUnit
        {
            get { return m_PlacedUnit; }
        }

        public List<Ship> PlacedUnits
        {
            get
            {
                return m_PlacedUnits;
            }
        }

        public Dictionary<int, IslandDefenceUnit> DefenceUnits
        {
            get
            {
                return m_DefenceUnits;
            }
        }

        void Awake()
        {
            // Cached here because LoadUnits, called from Start, toggles this camera's enabled
            // flag.
            m_Camera = Camera.main;
            Instance = this;
        }

        protected override void Start()
        {
            base.Start();
            // Set before LoadUnits because LoadUnits resets the cells of previously placed ships
            // to this type; on the first call the list is empty.
            m_ObstaleType = ObstacleType.UnitPlacement;
            LoadUnits();      
        }

        /// <summary>
        /// Each frame moves ship health bars and repair progress bars so they follow their ships.
        /// </summary>
        protected override void  Update()
        {       
            base.Update();
            foreach (Ship unit in m_PlacedUnits)
            {
                if (unit.HealthBarController != null)
                {
                    unit.HealthBarController.UpdateHealthBarPos();
                    unit.HealthBarController.UpdateHealthBarRot();
                }
            }
            foreach (IslandDefenceUnit unit in m_DefenceUnits.Values)
            {
                unit.UpdateProgressBarPos();
            }       
        }           

        /// <summary>
        /// Tears down all defence ships in the scene and recreates them from GameSettings player
        /// units. The main camera is switched on for the duration if it was off, and its previous
        /// state is restored at the end.
        /// </summary>
        public void LoadUnits()
        {
            bool cameraEnabled = m_Camera.enabled;
            if (!cameraEnabled)
            {
                m_Camera.enabled = true;
            }
            // Frees each old ship's cell back to m_ObstaleType before destroying it; new ships
            // mark their cells as Hill below.
            foreach (Ship unit in m_PlacedUnits)
            {
                MapManager.Instance.SetCellObstacleType(unit.MapPosition, m_ObstaleType);

                Destroy(unit.gameObject);
            }

            // Unity's Destroy is deferred to the end of the frame, so the ships destroyed above
            // can still be read here to reach their health bar objects.
            foreach (Ship unit in m_PlacedUnits)
            {
                if (unit.HealthBarController != null)
                {
                    Destroy(unit.HealthBarController.gameObject);
                }
            }

            // Both collections are emptied before rebuilding so IDs from the previous load cannot
            // collide in m_DefenceUnits.Add.
            m_PlacedUnits.Clear();
            m_DefenceUnits.Clear();
            foreach (UnitData uData in GameSettings.Instance.Player.PlayerUnits.Values)
            {  
                if (uData.isDefence)
                {
                    Ship unit = AddUnitToScene(uData);
                    MapManager.Instance.SetCellObstacleType(uData.MapPosition, ObstacleType.Hill);
                    unit.MapPosition = uData.MapPosition;
                    m_PlacedUnits.Add(unit);
                    // The IslandDefenceUnit component goes onto the ship's own GameObject and is
                    // keyed by unit.ID, which Init set from uData.id.
                    m_DefenceUnits.Add(unit.ID, unit.gameObject.AddComponent<IslandDefenceUnit>());
                
                    // A water idle effect is parented to the ship at its origin and turned -90
                    // degrees about X.
                    GameObject waterEffect = GameObject.Instantiate(IslandManager.Instance.ShipWaterIdleEffect);
                    waterEffect.transform.parent = unit.transform;
                    waterEffect.transform.localPosition = Vector3.zero;
                    waterEffect.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);

                    // For ships with OrderRepair status, ShowDefenceUnitTimer is called once for
                    // each matching entry in the repair queue's list of repaired units.
                    if (uData.status == UnitStatus.OrderRepair)
                    {
                        List<RepairQueueBuilder.QueueUnitData> repairedUnits = RepairQueueBuilder.Instance.GetRepairedUnits();
                        foreach (RepairQueueBuilder.QueueUnitData unitData in repairedUnits)
                        {
                            if (uData.id == unitData.uData.id)
                            {
                                RepairQueueBuilder.Instance.ShowDefenceUnitTimer();
                            }
                        }
                    }
                }
            }
            if (!cameraEnabled)
            {
                m_Camera.enabled = false;
            }
        }

        /// <summary>
        /// Builds one scene object from unit data at the centre of its map cell. A ship with
        /// currentHealth above 0 becomes a live ship turned 220 degrees about Y; a ship at 0 or
        /// below becomes wreckage built from the prefab's debris prefab. Both kinds get a
        /// BattlePlayer, a health bar and the idle animation, and are then disabled.
        /// </summary>
        protected Ship AddUnitToScene(UnitData uData)
        {
            Vector3 newUnitPos = MapManager.Instance.GetPositionByCellIndex(uData.MapPosition);
            Ship unit = null;
            GameObject unitPrefab = PrefabsLibrary.Instance.GetShipPrefab(uData.shipType);
            {
                if (uData.currentHealth > 0)
                {
                    GameObject newUnit = GameObject.Instantiate(unitPrefab, newUnitPos, Quaternion.Euler(0f, 220f, 0f));

                    // GetUpgrade(...).Value is the value of the upgrade at the stored level; Init
                    // receives both the raw upgrade level and this value.
                    int sailLevel = ShipUpgrater.GetUpgrade(uData.shipType, melritec.unity.pirates.Battle.BattleObjects.Ships.UpgradeTypes.Sail, uData.sailUpgradeLvl).Value;
                    // Support and Phoenix ships are set up as Support with a heal-power upgrade;
                    // every other type is set up as ShootShip with gunpowder and cannon upgrades.
                    if (uData.shipType != ShipTypes.Support && uData.shipType != ShipTypes.Phoenix)
                    {
                        int powderLevel = ShipUpgrater.GetUpgrade(uData.shipType, melritec.unity.pirates.Battle.BattleObjects.Ships.UpgradeTypes.GunPowder, uData.powderUpgradeLvl).Value;
                        int cannonsLevel = ShipUpgrater.GetUpgrade(uData.shipType, melritec.unity.pirates.Battle.BattleObjects.Ships.UpgradeTypes.Cannons, uData.cannonsUpgradeLvl).Value;
                        ShootShip shootShip = newUnit.GetComponent<ShootShip>();
                        shootShip.Init(uData.id, ObjectTypes.Ship, uData.MapPosition, uData.level, uData.health, uData.currentHealth, 0, true, uData.unitName, uData.shipType, uData.experience, 
                                        uData.bodyUpgradeLvl, uData.sailUpgradeLvl, sailLevel, uData.cannonsUpgradeLvl, uData.powderUpgradeLvl, powderLevel, cannonsLevel,
                                        uData.sailColor, uData.sailDecal, uData.sailDecalColor);
                        unit = shootShip;
                    }
                    else
                    {
                        int healLevel = ShipUpgrater.GetUpgrade(uData.shipType, UpgradeTypes.HealPower, uData.healPowerUpgradeLvl).Value;
                        Support supportShip = newUnit.GetComponent<Support>();
                        supportShip.Init(uData.id, uData.MapPosition, uData.level, uData.health, uData.currentHealth, 0, true, uData.unitName, uData.shipType, uData.experience,
                                         uData.bodyUpgradeLvl, uData.sailUpgradeLvl, sailLevel, uData.healPowerUpgradeLvl, healLevel, uData.sailColor, uData.sailDecal, uData.sailDecalColor);
                        unit = supportShip;
                    }
                }
                else
                {
                    // The Ship and ShipAnimationManager are read from the prefab asset without
                    // instantiating the ship; only the debris object is created.
                    Ship ship = unitPrefab.GetComponent<Ship>();
                    ShipAnimationManager shipAnimMngr = unitPrefab.GetComponent<ShipAnimationManager>();
                    GameObject debrisObj = GameObject.Instantiate(shipAnimMngr.DebrisPrefab, newUnitPos, Quaternion.identity);
                    // The wreck gets a sphere collider of radius 1.2 plus its own debris animation
                    // manager, which takes the prefab's PlacePrefab.
                    SphereCollider coll = debrisObj.AddComponent<SphereCollider>();
                    coll.radius = 1.2f;
                    Island.ShipDebris debris = debrisObj.AddComponent<ShipDebris>();
                    debris.AnimManager = debrisObj.AddComponent<ShipDebrisAnimationManager>();
                    debris.AnimManager.PlacePrefab = shipAnimMngr.PlacePrefab;
                    debris.HealthBatPrefab = ship.HealthBatPrefab;
                    debris.Init(uData.id, uData.MapPosition, uData.shipType, uData.unitName, uData.level);
                    unit = debris;
                }
                // The owner is the local player's character with every numeric stat except level
                // and experience set to 0 and an empty string.
                BattlePlayer battlePlayer = new BattlePlayer(GameSettings.Instance.Player.PlayerCharacter.ID, GameSettings.Instance.Player.PlayerCharacter.characterName, GameSettings.Instance.Player.PlayerCharacter.level,
                                                                GameSettings.Instance.Player.PlayerCharacter.experience, 0, 0, 0, 0, 0, 0, 0, string.Empty, 0, 0);
                // Adds a passive skill with value 0 for each ShipTypes value 0 through 11.
                for (int i = 0; i < 12; i++)
                {
                    battlePlayer.AddPassiveSkill((ShipTypes)i, 0f);
                }
                unit.SetPlayer(battlePlayer);
                unit.InitHealthBarController();
                unit.GetAnimationManager().Idle();
                // Disabling the component stops Unity from calling its Update and related
                // callbacks, so the scene object only displays.
                unit.enabled = false;
            }
            return unit;
        }

        /// <summary>
        /// After the base call, if the ship's MapPosition still differs from the target cell, the
        /// range hexes and placement grid are redrawn around the ship's current transform position.
        /// </summary>
        protected override void SetUnitMapPosition(Ship unit, Point mapPoint)
        {
            base.SetUnitMapPosition(unit, mapPoint);

            if (unit.MapPosition != mapPoint)
            {
                ShowUnitAttackMoveRange(unit);
                ShowPlacementGrid();
            }
        }

        /// <summary>
        /// Drops the selection only in GUI-less mode; otherwise the base failure handling is all
        /// that runs.
        /// </summary>
        protected override void GetUnitFail()
        {
            base.GetUnitFail();

            if (m_SelectUnitWithoutGUI)
            {
                ClearSelectedUnit();
            }
        }

        /// <summary>
        /// A failed drop hides the info window and forgets the press. In GUI-less mode it also
        /// returns the ship to where it was picked up, then redraws the ranges around its position.
        /// </summary>
        protected override void SetUnitFail(Ship u)
        {
            ObjectInfoController.Instance.HideWindow();
            m_ClickPos = Vector3.zero;
            base.SetUnitFail(u);
            if (m_SelectUnitWithoutGUI)
            {
                ReturnUnitToPickedPos(u);
            }
            ShowUnitAttackMoveRange(u);
            ShowPlacementGrid();
        }

        /// <summary>
        /// Every press hides the info window, records the pointer and restarts the info timer
        /// before the early returns. After that, pressing a different ship clears the current
        /// selection. When neither the selection window nor a GUI-less selection is open, the press
        /// selects the ship; otherwise the base class handles it, for example when dragging the
        /// already selected ship.
        /// </summary>
        protected override void GetUnit(Ship u)
        {
            ObjectInfoController.Instance.HideWindow();
            m_ClickPos = Input.mousePosition;
            StartShowParamsTimer();
            // Presses are ignored for placement while IslandManager reports the island is moving.
            if (IslandManager.Instance.Move)
                return;

            if (m_RequestSended)
                return;
            if (m_SelectUnitWithoutGUI && m_PlacedUnit != null && m_PlacedUnit != u)
            {
                ClearSelectedUnit();
            }
            if (!UIDefenceUnitSelection.isShowing && !m_SelectUnitWithoutGUI)
            {
                SelectUnitWithoutGUI(u);
            }
            else 
            {
                base.GetUnit(u);
            }
        }

        /// <summary>
        /// A drop on the ship's own cell sends nothing. A drop on another cell runs the base move,
        /// then blocks UI buttons and island input and sends the request; PlaceDefenceShipRecived
        /// lifts the block.
        /// </summary>
        protected override void SetUnit(Ship u, Point mapPoint)
        {
            if (m_RequestSended)
                return;
            StopShowParamsTimer();
            ObjectInfoController.Instance.HideWindow();
            m_ClickPos = Vector3.zero;
            if (u.MapPosition != mapPoint)
            {
                base.SetUnit(u, mapPoint);
                m_RequestSended = true;
                IslandUIManager.Instance.DisableUIButtonColliders = true;
                IslandManager.Instance.DisableInput = true;
                GameSettings.Instance.Player.RequestPlaceDefenceShip(PlaceDefenceShipRecived, u.ID, mapPoint);
            }
        }

        /// <summary>
        /// Selects a ship without the selection window and builds its menu. The choose-unit button
        /// always comes first. A ship under repair gets one speed-up button, which opens the repair
        /// queue if the ship's status is OrderRepair and the crystal speed-up window otherwise, and
        /// the method returns there. A damaged ship gets either a queue button or a repair button,
        /// plus repair-all when another defence ship is damaged.
        /// </summary>
        private void SelectUnitWithoutGUI(Ship u)
        {
            if (IslandUIManager.Instance.DisableInputAndAllUI)
            {
                return; 
            }
            if (IslandManager.Instance.SelectedBuilding != null)
            {
               IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            }

            ShowUnitAttackMoveRange(u);
            ShowPlacementGrid();
            // Element 8 of the selection hex prefabs is instantiated at the ship and parented to
            // it, so it moves with the ship.
            m_ArrowsInstance = GameObject.Instantiate(m_HexController.selectionHexPrefab[8], u.transform.position, Quaternion.identity);
            m_ArrowsInstance.transform.parent = u.transform;
            m_PlacedUnit = u;
            UnitName.gameObject.SetActive(true);
            UnitLevel.gameObject.SetActive(true);
            UnitName.text = LocalizationManager.GetText(u.ShipName);
            UnitLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("Level"), u.Level);
            m_SelectUnitWithoutGUI = true;
            AddMainMenuItem(ShowDefenceUnitPlacerMenuHandler, IslandBuilding.MenuIconTypes.ChooseUnitScreen);
            // The indexer requires u.ID to be in m_DefenceUnits, which holds only ships made by
            // the last LoadUnits.
            if (m_DefenceUnits[u.ID].IsReparing)
            {
                if (GameSettings.Instance.Player.GetUnit(u.ID).status == UnitStatus.OrderRepair)
                {
                    AddMainMenuItem(ShowRepairQueue, IslandBuilding.MenuIconTypes.SpeedUpBuilding);
                }
                else
                {
                    AddMainMenuItem(SpeedUpReparingHandler, IslandBuilding.MenuIconTypes.SpeedUpBuilding); 
                }
                SetMainMenuPosition();
                return;
            }
            // && binds tighter than ||, so this means damaged, or both health values at 0. An
            // undamaged ship keeps only the choose-unit button, and SetMainMenuPosition is not
            // called, leaving that button at x = 0.
            if (u.CurrentHealth < u.Health || u.CurrentHealth == 0 && u.Health == 0)
            {
                
                if (RepairQueueBuilder.Instance.IsInQueue(u.ID))
                {
                    AddMainMenuItem(ShowRepairQueue, IslandBuilding.MenuIconTypes.RepairShip);
                    SetMainMenuPosition();
                }
                else
                {
                    AddMainMenuItem(RepairShipMenuHanlder, IslandBuilding.MenuIconTypes.RepairShip);
                    if (RepairAll())
                    {
                        AddMainMenuItem(RepairAllShipsMenuHanlder, IslandBuilding.MenuIconTypes.RepairAllBuildings);
                    }
                    SetMainMenuPosition();
                }
            } 
        }

        /// <summary>
        /// Clears the grid, then collects cells within MoveRadius and within ShootRadius of the
        /// ship's current cell. Cells found in both lists are moved to metMovePoints and
        /// overwritten with Point.Unspecified in both arrays, so the arrays keep their length. For
        /// example, move {A,B,C} and shoot {B,C,D} become move [A,U,U], shoot [U,U,D] and both
        /// [B,C], each drawn as its own hex type.
        /// </summary>
        private void ShowUnitAttackMoveRange(Ship u)
        {
            ClearPlacementGrid();
            Point[] moveCellIndexes = MapManager.Instance.GetCellNeighborsIndexes(
                MapManager.Instance.GetCellIndexByPosition(u.transform.position), u.MoveRadius);         
            ShootShip shootShip = null;
            int range =  0;
            // The cast throws InvalidCastException for ships that are not ShootShip, such as
            // Support or wrecks; the empty catch leaves the shoot radius at 0.
            try
            {
               shootShip = (ShootShip)u;
            }
            catch{}
            if (shootShip != null)
            {
                range = shootShip.ShootRadius;
            }
            Point[] shootCellIndexes = MapManager.Instance.GetCellNeighborsIndexes(
                MapManager.Instance.GetCellIndexByPosition(u.transform.position), range);
            List<Point> metMovePoints = new List<Point>();
            for (int i = 0; i < moveCellIndexes.Length; i++)
            {
                for (int j = 0; j < shootCellIndexes.Length; ++j)
                {
                    if (moveCellIndexes[i] == shootCellIndexes[j])
                    {
                        metMovePoints.Add(moveCellIndexes[i]);
                        moveCellIndexes[i] = Point.Unspecified;
                        shootCellIndexes[j] = Point.Unspecified;
                    }
                }
            }
            // Because entries are overwritten rather than removed, these length checks only skip
            // arrays that came back empty.
            if (moveCellIndexes.Length > 0)
            {
                IslandManager.Instance.HexGridController.ShowSelectionHexGridAttackRange(HexType.Move, moveCellIndexes);
            }
            if (shootCellIndexes.Length > 0)
            {
                IslandManager.Instance.HexGridController.ShowSelectionHexGridAttackRange(HexType.Shoot, shootCellIndexes);
            }
            if (metMovePoints.Count > 0)
            {
                IslandManager.Instance.HexGridController.ShowSelectionHexGridAttackRange(HexType.MoveShoot, metMovePoints.ToArray());
            }
        }

        public void ClearSelectedUnit()
        {
            // While a placement request is pending, the selection, arrows and menu stay as they
            // are.
            if (m_RequestSended)
            {
                return;
            }
            m_SelectUnitWithoutGUI = false;
            m_PlacedUnit = null;
            Destroy(m_ArrowsInstance);
            UnitName.gameObject.SetActive(false);
            UnitLevel.gameObject.SetActive(false);
            ClearPlacementGrid();
            ClearMenu();
        }

        /// <summary>
        /// Handles the server's placement reply: stores the new cell in the player's UnitData and
        /// finds the scene ship by ID. It then redraws the ranges, plays the placed animation and
        /// sound, re-enables UI and input, and raises OnDefenceShipPlaced. m_RequestSended is
        /// cleared last, so subscribers still see the request as pending.
        /// </summary>
        private void PlaceDefenceShipRecived(SFSObject data)
        {
            int shipId = data.GetInt("shipId");
            Point newPoint = new Point(data.GetInt("pointX"), data.GetInt("pointY"));
            PlayerData player = GameSettings.Instance.Player;
            UnitData uData = player.GetUnit(shipId);
            uData.MapPosition = newPoint;
            
            Ship shipInScene = null;
            
            foreach (Ship s in m_PlacedUnits)
            {
                if (s.ID == uData.id)
                {
                    shipInScene = s;
                    break;
                }
            }
            ShowUnitAttackMoveRange(shipInScene);
            ShowPlacementGrid();
            shipInScene.GetShipAnimManager().PlayPlaced();
            AudioManager.Instance.Play(AudioManager.Instance.ShipWaterPlaceSound);
            IslandUIManager.Instance.DisableUIButtonColliders = false;
            IslandManager.Instance.DisableInput = false;
            if (OnDefenceShipPlaced != null)
            {
                OnDefenceShipPlaced(shipInScene);
            }
            m_RequestSended = false;
        }

        /// <summary>
        /// Selection hexes are drawn through InputManager's hex manager rather than the base
        /// class's route.
        /// </summary>
        protected override void ShowSelectionHexGrid(HexType type, Point[] cellsArray)
        {
            InputManager.Instance.HexManager.ShowSelectionHexGrid(type, cellsArray);
        }

        protected override void ZoomAfterShowPlacementTiles()
        {
            // Ship manager input is enabled only in the callback, after the zoom to
            // m_ZoomAfterShowPlacementTiles has run.
            CameraManager.Instance.ZoomCameraToValue(m_ZoomAfterShowPlacementTiles, () => 
            { 
                UIShipManager.Instance.EnableInput = true;
            }); 
        }

        /// <summary>
        /// Creates the Timer component and subscribes the handler only once; later calls
        /// re-initialise it with m_ShowUnitInfoSeconds and restart the countdown.
        /// </summary>
        void StartShowParamsTimer()
        {
            if (m_ShowParamsTimer == null)
            {
                m_ShowParamsTimer = gameObject.AddComponent<Timer>();
                m_ShowParamsTimer.OnTotalTimeElapsed += timer_OnTotalTimeElapsed;
            }
            m_ShowParamsTimer.Init(m_ShowUnitInfoSeconds);
            m_ShowParamsTimer.StartCountdown();
        }

        void StopShowParamsTimer()
        {
            if (m_ShowParamsTimer != null)
            {
                m_ShowParamsTimer.StopCountdown();
            }
        }

        void timer_OnTotalTimeElapsed(Timer sender)
        {
            StopShowParamsTimer();
            if (m_PlacedUnit != null)
            {
                // The info window opens only if the pointer has moved less than 10 pixels since
                // the press (squared distance below 100). A move of (6, 8) gives 36 + 64 = 100, so
                // no window opens.
                if ((Input.mousePosition - m_ClickPos).sqrMagnitude < 100)
                {
                    // The pointer is converted to world space with the window root's camera, then
                    // into the root's local space, and offset by (200, 0, 200) for the window
                    // position.
                    Vector3 pos = IslandWindowsManager.Instance.InstantiateRoot.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
                    Vector3 pos1 = IslandWindowsManager.Instance.InstantiateRoot.transform.InverseTransformPoint(pos);
                    ObjectInfoController.Instance.ShowObjectInfo(IslandWindowsManager.Instance.InstantiateRoot, 
                                                                m_PlacedUnit, 
                                                                pos1 + new Vector3(200, 0, 200));
                }
            }
        }

        /// <summary>
        /// Creates a 160x160 menu button under MenuMarentObj at x = count * 170, leaving a 10-unit
        /// gap between buttons, and registers the callback. On screens with an aspect ratio below
        /// 1.4, such as 4:3 (1.33), the building menu's grandparent is scaled to 0.8; nothing here
        /// scales it back.
        /// </summary>
        private void AddMainMenuItem(UIButtonClick.MouseUpClickHeadler del, IslandBuilding.MenuIconTypes type)
        {
            UIButtonClick menu = GameObject.Instantiate(PrefabsLibrary.Instance.GetBuildingMenu((int)type));
            menu.transform.parent = MenuMarentObj.transform;
            menu.transform.localPosition = new Vector3(m_menuList.Count * 170, 0f, 0f);
            menu.transform.localRotation = Quaternion.identity;
            menu.transform.localScale = Vector3.one;
            UISprite btnSprite = menu.GetComponent<UISprite>();
            btnSprite.SetDimensions(160, 160);
            menu.AddCallback(del);
            m_menuList.Add(menu.gameObject);
            float ratio = (float)Screen.width / (float)Screen.height;
            if (ratio < 1.4f)
            {
                IslandManager.Instance.BuildingMenuParent.transform.parent.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
        }

        /// <summary>
        /// Centres the buttons around x = 0 with 170-unit spacing: three buttons go to -170, 0 and
        /// 170, and a single button goes to 0.
        /// </summary>
        private void SetMainMenuPosition()
        {
            float step = -85 * (m_menuList.Count - 1);
            for (int i = 0; i < m_menuList.Count; ++i)
            {
                m_menuList[i].transform.localPosition = new Vector3(step,
                                                                    m_menuList[i].transform.localPosition.y,
                                                                    m_menuList[i].transform.localPosition.z);
                step += 170;
            }
        }

        private void ClearMenu()
        {
            foreach (GameObject menu in m_menuList)
            {
                Destroy(menu);
            }
            m_menuList.Clear();
        }

        /// <summary>
        /// True when some other defence ship, other than the selected one, has currentHealth below
        /// health; m_PlacedUnit must be set.
        /// </summary>
        private bool RepairAll()
        {
            foreach (UnitData data in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (data.isDefence && (data.id != m_PlacedUnit.ID) && (data.currentHealth < data.health))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The three public calls below act only on ship IDs present in m_DefenceUnits and do
        /// nothing for others.
        /// </summary>
        public void RepairShip(int leftTime, int totalTime, int shipId)
        {
            if (m_DefenceUnits.ContainsKey(shipId))
            {
                m_DefenceUnits[shipId].ShowProgressBar(leftTime, totalTime);
            }
        }

        public void FinishRepairing(int id)
        {
            if (m_DefenceUnits.ContainsKey(id))
            {
                m_DefenceUnits[id].FinishRepairing();
            }
        }

        public void ShowRepairingAnimation(int id)
        {
            if (m_DefenceUnits.ContainsKey(id))
            {
                m_DefenceUnits[id].ShowRepairAnimation();
            }
        }

        // Repairing
        private void SpeedUpReparingHandler(object sender)
        {
            m_IsWnd = true;
            int crCost = Mathf.Max(CurrencyConverter.ConvertTimeToCrystals((int)ShipUpgrater.Instance.RepairTimeLeft.TotalSeconds), 1);
            InformationWindowOkClose wnd = IslandWindowsManager.Instance.ShowRepairStructureWindow
                                                        (LocalizationManager.GetText("FinishConfirmTitle"),
                                                        LocalizationManager.GetText("FinishConfirmText"),
                                                        crCost > 1 ? crCost.ToString() : LocalizationManager.GetText("FreeTitle"),
                                                        ResourceTypes.Crystals,
                                                        SpeedUpOkHandler,
                                                        SpeedUpCloseHandler);
            if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < crCost)
            {
                wnd.ButtonOkText.color = Color.red;
            }
        }

        private void ShowRepairQueue(object sender)
        {
            IslandWindowsManager.Instance.ShowRepairQueueInformationWindow();
        }

        private void SpeedUpOkHandler(object sender)
        {
            // The reply goes to OnFinishRepairingUnitRecived, which acts on the ship ID returned
            // by the server.
            GameSettings.Instance.Player.RequestFinishRepairingShip(OnFinishRepairingUnitRecived, m_PlacedUnit.ID);    
        }

        private void SpeedUpCloseHandler(object sender)
        {
            m_IsWnd = false;
            IslandWindowsManager.Instance.HideAllWindows();
        }

        /// <summary>
        /// On success, crystals are set from the reply and the amount spent is logged as old minus
        /// new. The repair is then completed from the reply data, windows are closed, the selection
        /// is cleared and the finish animation plays. A reply with NoResources closes the top
        /// window and opens the no-resources window instead.
        /// </summary>
        private void OnFinishRepairingUnitRecived(SFSObject data)
        {
            if (!data.ContainsKey("NoResources"))
            {
                int prevValue = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                int id = data.GetInt("shipId");
                UnitData uData = GameSettings.Instance.Player.GetUnit(id);
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                    string.Format(AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipRepairSpeedUp), uData.shipType.ToString()),
                    (prevValue - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(),
                    uData.level.ToString());          
                IslandUIManager.Instance.UpdateUIResources();
                ShipUpgrater.Instance.RepairComplete(data);
                IslandWindowsManager.Instance.HideAllWindows();
                ClearSelectedUnit();
                m_IsWnd = false;
                if (m_DefenceUnits.ContainsKey(id))
                {
                    m_DefenceUnits[id].FinishRepairing();
                }
                
            }
            else
            {               
                m_IsWnd = false;
                IslandWindowsManager.Instance.HideWindowOnTop();
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
        }

        private void ShowDefenceUnitPlacerMenuHandler(object sender)
        {
            // Ignored while a placement request is pending; otherwise it drops the GUI-less
            // selection before opening the defence unit selection window under window manager
            // control.
            if (m_RequestSended)
            {
                return;
            }
            ClearSelectedUnit();
            if (ChatManager.Instance != null)
            {
                ChatManager.Instance.HideWhenShowDropDownWindow();
            }
            IslandWindowsManager.Instance.AddWindowToControl(IslandUIManager.Instance.DefenceUnitsSelection);
            IslandUIManager.Instance.DefenceUnitsSelection.gameObject.SetActive(true);
        }

        /// <summary>
        /// Single-ship repair window. Cost = (step/100 * level * base + base) * (1 - current/max
        /// health), minus the economy percent. With a step of 10, level 5, base 100 and health 50
        /// of 200, that is 150 * 0.75 = 112.5, which RoundToInt turns into 112. A 0.1 economy value
        /// then subtracts 11, giving 101 gold.
        /// </summary>
        private void RepairShipMenuHanlder(object sender)
        {
           if (Shipyard.Instance.DisableActionWhenOcupied())
            {
                return;
            }
            m_IsWnd = true;
            ShipBuilder.ShipParams shipParams = ShipBuilder.GetShipParam(GameSettings.Instance.Player.PlayerUnits[m_PlacedUnit.ID].shipType);
            UnitData data = GameSettings.Instance.Player.GetUnit(m_PlacedUnit.ID)  ;
            int healthDif = data.health - data.currentHealth;
            float repairGoldPercent = (float)(shipParams.repairGoldPercentStep) / 100f;
            m_ShipRepairTime = Mathf.RoundToInt(healthDif / shipParams.RepairHealthPerSecond);
            m_ShipRepairCost = Mathf.RoundToInt((repairGoldPercent * m_PlacedUnit.Level * shipParams.RepairGoldBase + shipParams.RepairGoldBase) * (1f - (float)data.currentHealth / (float)data.health));
            m_ShipRepairCost = m_ShipRepairCost - Mathf.RoundToInt(m_ShipRepairCost * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy));
            InformationWindowOkClose wnd = IslandWindowsManager.Instance.ShowRepairStructureWindow(LocalizationManager.GetText("RepairShipInfoTitle"),
                                                                            string.Format(LocalizationManager.GetText("RepairShipInfoDescription"), Utils.TimeToStringDays(m_ShipRepairTime)),
                                                                            m_ShipRepairCost.ToString(),
                                                                            ResourceTypes.Gold,
                                                                            RepairShipOkHandler,
                                                                            RepairShipCloseHandler);
            if (GameSettings.Instance.Player.PlayerResources.Gold < m_ShipRepairCost)
            {
                wnd.ButtonOkText.color = Color.red;
            }
        }

        private void RepairShipOkHandler(object sender)
        {
            // When gold is short, the gold price is converted to crystals (at least 1). If the
            // player has enough crystals, a confirm window offers a crystal purchase; otherwise
            // the no-resources window opens.
            if (GameSettings.Instance.Player.PlayerResources.Gold < m_ShipRepairCost)
            {
                int crystals = Mathf.Max(CurrencyConverter.ConvertGoldToCrystals(m_ShipRepairCost), 1);
                if (GameSettings.Instance.Player.PlayerResources.CrystalMoney >= crystals)
                {
                    RepairShipShowBuyForCrystalWnd(crystals);
                }
                else
                {
                    IslandWindowsManager.Instance.HideWindowOnTop();
                    IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                    m_IsWnd = false;
                }
            }
            else
            {
                GameSettings.Instance.Player.RequestRepairShip(RepairShipReceived, m_PlacedUnit.ID, ResourceTypes.Gold);
            }
        }

        private void RepairShipShowBuyForCrystalWnd(int crystalCost)
        {
            IslandWindowsManager.Instance.ShowConfirmScreen(LocalizationManager.GetText("CrystalTitle"),
                                                           LocalizationManager.GetText("CrystalDescritionGold"),
                                                           crystalCost.ToString(),
                                                           ResourceTypes.Crystals,
                                                           RepairShipForCrystalsOKHandler,
                                                           RepairShipForCrystalsCloseHandler);
        }

        /// <summary>
        /// The currency in the reply decides the branch. On success, the repair timer starts, gold
        /// is updated, and for crystal payment crystals and two analytics events are updated as
        /// well; then a local notification is scheduled for the end of the repair and the selection
        /// is cleared. On NoResources, currency 0 opens the crystal offer at the server's price,
        /// Crystals opens the no-resources window, and any other value does nothing.
        /// </summary>
        private void RepairShipReceived(SFSObject data)
        {
            ResourceTypes currency = (ResourceTypes)data.GetInt("currency");
            if (!data.ContainsKey("NoResources"))
            {
                int shipId = data.GetInt("shipId");
                int seconds = data.GetInt("leftSeconds");
                ShipUpgrater.Instance.Repair(seconds, shipId);
                int prevValue = GameSettings.Instance.Player.PlayerResources.Gold;
                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                if (currency == ResourceTypes.Crystals)
                {
                    int prevCrystalValue = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                        AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipRepairBuyGold),
                        GameSettings.Instance.Player.PlayerUnits[shipId].shipType.ToString(),
                        (prevCrystalValue - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                    // The gold counted as purchased is the repair price minus the gold the player
                    // held before the reply.
                    Analytics.TrackCurrencyAccrualAnalytics(m_ShipRepairCost - prevValue, "gold", Analytics.AccuralTypes.Purchased);
                }
                IslandUIManager.Instance.UpdateUIResources();
                IslandWindowsManager.Instance.HideAllWindows();
                m_IsWnd = false;
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.EndShipReparing, string.Empty, string.Empty, seconds, shipId);
                ClearSelectedUnit();
            }
            else if ((int)currency == 0)
            {
                RepairShipShowBuyForCrystalWnd(data.GetInt("crystalsCost"));
            }
            else if (currency == ResourceTypes.Crystals)
            {
                IslandWindowsManager.Instance.HideWindowOnTop();
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                m_IsWnd = false;
            }
        }

        public void ShipRepairingFinished()
        {
            // The reply goes to RepairingShipReceived, which either completes the repair or
            // restarts the progress bar.
            GameSettings.Instance.Player.RequestRepairingShip(RepairingShipReceived);
        }

        /// <summary>
        /// The reply has three shapes. With repairComplete, the status is parsed from its name by
        /// Enum.Parse, which throws on an unknown name, and the repair is finished. With
        /// leftSeconds, the bar restarts with the remaining time as both left and total, so it
        /// starts from the beginning. Anything else logs an error and finishes the repair.
        /// m_DefenceUnits must hold the returned shipId.
        /// </summary>
        private void RepairingShipReceived(SFSObject data)
        {
            if (data.ContainsKey("repairComplete"))
            {
                int id = data.GetInt("shipId");
                UnitData ship = GameSettings.Instance.Player.GetUnit(id);
                ship.status = (UnitStatus)Enum.Parse(typeof(UnitStatus), data.GetUtfString("status"));                 
                m_DefenceUnits[id].FinishRepairing();
            }
            else if (data.ContainsKey("leftSeconds"))
            {
                m_DefenceUnits[data.GetInt("shipId")].ShowProgressBar(data.GetInt("leftSeconds"), data.GetInt("leftSeconds"));
            }
            else
            {
                Debug.LogError("Repairing ship: Unhandled event");
                m_DefenceUnits[data.GetInt("shipId")].FinishRepairing();
            }
        }

        private void RepairShipForCrystalsOKHandler(object sender)
        {
            // Same request as the gold path but paid in crystals; RepairShipReceived handles both
            // replies.
            GameSettings.Instance.Player.RequestRepairShip(RepairShipReceived, m_PlacedUnit.ID, ResourceTypes.Crystals);
        }

        private void RepairShipForCrystalsCloseHandler(object sender)
        {
            // Closing the crystal offer closes every window, while the gold repair window's close
            // below removes only the top one.
            m_IsWnd = false;
            IslandWindowsManager.Instance.HideAllWindows();
        }

        private void RepairShipCloseHandler(object sender)
        {
            m_IsWnd = false;
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Prices a repair of all damaged defence ships not already in Repair or OrderRepair. The
        /// variable ships adds up each ship's gold cost with the single-repair formula, and
        /// totalRepairTime adds up their repair times. After the economy discount, the player's
        /// gold is subtracted and the result floored at 0, so only the shortfall is bought. With a
        /// cost of 300 and 250 gold held, 50 gold is converted to crystals and added to the
        /// converted repair time; the total is at least 1 crystal.
        /// </summary>
        private void RepairAllShipsMenuHanlder(object sender)
        {
            if (Shipyard.Instance.DisableActionWhenOcupied())
            {
                return;
            }
            m_IsWnd = true;
            int ships = 0;
            int totalRepairTime = 0;
            foreach (UnitData data in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (data.isDefence && data.status != UnitStatus.Repair && data.status != UnitStatus.OrderRepair)
                {
                    int healthDif = data.health - data.currentHealth;
                    if (healthDif > 0)
                    {
                        ShipBuilder.ShipParams shipParams = ShipBuilder.GetShipParam(data.shipType);
                        float repairGoldPercent = (float)(shipParams.repairGoldPercentStep) / 100f;
                        totalRepairTime += Mathf.RoundToInt(healthDif / shipParams.RepairHealthPerSecond);
                        ships += Mathf.RoundToInt((repairGoldPercent * data.level * shipParams.RepairGoldBase + shipParams.RepairGoldBase) * (1f - (float)data.currentHealth / (float)data.health));
                    }
                }
            }
            ships = Mathf.Max(ships - Mathf.RoundToInt(ships * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy)) -
                              GameSettings.Instance.Player.PlayerResources.Gold, 0);
            // From here m_ShipRepairCost holds crystals, not gold, and RepairAllShipsOKHandler
            // compares it with the player's crystals.
            m_ShipRepairCost = Mathf.Max((ships > 0 ? CurrencyConverter.ConvertGoldToCrystals(ships) : 0) + CurrencyConverter.ConvertTimeToCrystals(totalRepairTime), 1);
            InformationWindowOkClose wnd = IslandWindowsManager.Instance.ShowRepairStructureWindow(LocalizationManager.GetText("ConfirmRepairAllTitle"),
                                                                                                   string.Format(LocalizationManager.GetText("ConfirmRepairAllText"), m_ShipRepairCost),
                                                                                                   m_ShipRepairCost.ToString(),
                                                                                                   ResourceTypes.Crystals,
                                                                                                   RepairAllShipsOKHandler,
                                                                                                   RepaiAllShipsCloseHandler);
            if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_ShipRepairCost)
            {
                wnd.ButtonOkText.color = Color.red;
            }
        }

        private void RepairAllShipsOKHandler(object sender)
        {
            // Crystals are checked locally before sending the request; a shortfall opens the
            // no-resources window without contacting the server.
            if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_ShipRepairCost)
            {
                m_IsWnd = false;
                IslandWindowsManager.Instance.HideWindowOnTop();              
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
            else
            {
                GameSettings.Instance.Player.RequestRepairAllShips(RepairAllShipsReceived, true);
                ClearSelectedUnit();
            }
        }

        private void RepaiAllShipsCloseHandler(object sender)
        {
            m_IsWnd = false;
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Plays the finish effect for each defence ship that is in the scene, is not in
        /// OrderRepair and has currentHealth different from health. No health values are changed.
        /// </summary>
        public void RepairAllShipsPlayAnimation()
        {
            foreach (UnitData uData in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (uData.isDefence 
                    && uData.status != UnitStatus.OrderRepair 
                    && m_DefenceUnits.ContainsKey(uData.id) 
                    && uData.currentHealth != uData.health)
                {
                    m_DefenceUnits[uData.id].FinishRepairing();
                }
            }
        }

        /// <summary>
        /// On success, each eligible defence ship has its effect played and its currentHealth set
        /// to its max locally. Crystals and gold are taken from the reply, and the crystals spent
        /// are logged. LoadUnits then rebuilds every ship from the updated data, so a wreck whose
        /// health is now above 0 comes back as a live ship.
        /// </summary>
        private void RepairAllShipsReceived(SFSObject data)
        {
            if (!data.ContainsKey("NoResources"))
            {
                foreach (UnitData uData in GameSettings.Instance.Player.PlayerUnits.Values)
                {
                    if (uData.isDefence && uData.status != UnitStatus.Repair && uData.status != UnitStatus.OrderRepair)
                    {
                        if (m_DefenceUnits.ContainsKey(uData.id) && uData.currentHealth != uData.health)
                        {
                            m_DefenceUnits[uData.id].FinishRepairing();
                        }
                        uData.currentHealth = uData.health;
                    }
                }
                int prevValue = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                IslandUIManager.Instance.UpdateUIResources();
                 Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                    AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.ShipRepairAll),
                    (prevValue - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                LoadUnits();
                m_IsWnd = false;
                IslandWindowsManager.Instance.HideAllWindows();
            }
            else
            {
                m_IsWnd = false;
                IslandWindowsManager.Instance.HideWindowOnTop();
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
        }
        /// <summary>
        /// Constant -4 supplied to the base SceneUnitPlacer through this override.
        /// </summary>
        protected override float Offset()
        {
            return -4f;
        }
    }
} //eof namespace
