/*
 * Drives one structure on the island hex map: placing and moving it, selecting it with a row of
 * menu buttons, timing its construction, upgrade and repair, and applying the server's replies to
 * those requests. A new building first shows a place menu. OnApplyBuilding sends a build request,
 * and BuildStrucutreReceived registers the result in GameSettings and IslandManager before
 * ApplyBuilding starts a Timer. When the countdown ends, a completion request goes out, and
 * ConstructionStructureReceived calls BuidingComplete, which for an upgrade swaps this object for
 * the next-level prefab. While a building is selected its footprint cells are switched from Hill
 * to Build (or None for water) so it can be moved onto its own cells, and they return to Hill when
 * it is unselected. Methods with the ShowIsland suffix are a parallel path that goes through
 * PlayerIslandManager and touches neither map tiles nor server requests.
 */
using melritec.unity;
using melritec.unity.iTweens;
using melritec.unity.localnotifications;
using melritec.unity.pirates.audio;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.ui.hero;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.world;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.analytics;
using melritec.unity.pirates.timer;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    /// <summary>
    /// Many members are virtual so that derived structure types can supply their own info
    /// parameters, debris, repair cost and time, pirates and constructing/moving hooks; the base
    /// versions are empty or return null/0.
    /// </summary>
    public class IslandBuilding : MonoBehaviour
    {
        /// <summary>
        /// Two blocking conditions for an upgrade; an upgrade is possible only when both are false.
        /// </summary>
        public class BuildingUpgradeState
        {
            public bool RequireResources;
            public bool RequirePort;

            public BuildingUpgradeState(bool requireResources, bool requirePort)
            {
                RequireResources = requireResources;
                RequirePort = requirePort;
            }

            /// <summary>
            /// Example: RequireResources false and RequirePort true gives false; both false gives
            /// true.
            /// </summary>
            public bool CanUpgrade
            {
                get { return !RequireResources && !RequirePort; }
            }
        }

        /// <summary>
        /// The integer value of each member is passed to PrefabsLibrary.GetBuildingMenu to pick the
        /// button prefab and to TutorialManager.IsIconTypeShow, so reordering or inserting members
        /// changes which index those calls receive.
        /// </summary>
        public enum MenuIconTypes
        {
            InfoBuildingButton,
            UpgradeButton,
            ShipShopButton,
            ManageShipsButton,
            CancelButton,
            SpeedUpButton,
            ChooseUnitScreen,
            CollectRum,
            CollectGold,
            SpeedUpBuilding,
            SellBuilding,
            CollectGoldFromFactory,
            CollectRumFromFactory,
            HeroMenu,
            LabMenu,
            RepairShip,
            RepairBuilding,
            RepairAllBuildings,
            GuildInfo,
            GuildReinforcementRequest,
            RepairQueue,
            Contribute         
        }

        /// <summary>
        /// Static, so a single flag is shared by every building instance.
        /// </summary>
        public static bool CanCollectResources = true;

        #region PROPERTIES
        /// <summary>
        /// Raised at the end of SelectBuilding, after the menu has been built;
        /// SelectBuildingOnShowIsland does not raise it.
        /// </summary>
        public System.Action OnBuildingSselected;
        /// <summary>
        /// Hex cell of the building's anchor; written by OnAwake, PlaceBuildingOnPosition,
        /// SetBuilding, SetNewBuilding and PlaceStructureReceived.
        /// </summary>
        public Point MapPosition;
        public StructureClass CurBuildingClass;
        public StructureTypes CurBuildingType;
        public bool IsStaticBuilding = false;
        public bool IsResouceBuilding = false;
        public bool BuildingOnWater = false;
        public bool BuildingOnBeach = false;
        /// <summary>
        /// Local height under LabelParent for the place menu, the progress bar, the level/name
        /// labels and the repair animation.
        /// </summary>
        public float DeltaPosition = 2.2f;
        /// <summary>
        /// Cast to int to index selectionHexPrefab for the marker drawn on the anchor cell.
        /// </summary>
        public HexType ArrowType = HexType.ArrowsRight;
        /// <summary>
        /// Cell offsets from the anchor that make up the rest of the footprint; a valid spot needs
        /// Delta.Count + 1 cells of the right type.
        /// </summary>
        public List<UnpassablePoints> Delta = new List<UnpassablePoints>();
        /// <summary>
        /// CalculateStates returns at once when this list is empty.
        /// </summary>
        public List<GameObject> StateList = new List<GameObject>();
        public List<GameObject> BuilderPositions = new List<GameObject>();
        /// <summary>
        /// Parent of the world-space labels, menus and bars; UpdateUI turns this object's parent
        /// toward the camera.
        /// </summary>
        public UIPanel LabelParent;
        public GameObject ConstructionComplete;
        /// <summary>
        /// When null, ShowCanUpgrade returns at once and no can-upgrade indicator appears.
        /// </summary>
        public GameObject CanUpgradeParent;
        /// <summary>
        /// Empty disables scaffolding entirely; otherwise it is the prefab name under the
        /// building's Scaffolding resource folder.
        /// </summary>
        public string ScaffoldingName;
        /// <summary>
        /// Last committed anchor cell; a rejected move snaps the building back here.
        /// </summary>
        private Point m_prevSetPoint = Point.Unspecified;
        /// <summary>
        /// Set only on the first PlaceBuildingOnPosition call and compared against afterwards to
        /// decide whether saved coordinates are written.
        /// </summary>
        private Point m_lastPoint = Point.Unspecified;
        private BuildingApplyMenu m_buildingPlaceMenu;
        private ColorChanger m_Changer;
        private MeshRenderer m_meshRenderer;
        /// <summary>
        /// Blocks a new selection pulse until the scale coroutine has finished restoring the size.
        /// </summary>
        private bool m_canScale = true;
        /// <summary>
        /// Debounce for menu actions that send a request or open a confirm screen; it is set true
        /// again by OnConfirmClose, by SelectBuilding, by a successful build reply and by the
        /// not-enough-resources branches.
        /// </summary>
        private bool m_CanClickOnMenuIcon = true;
        private GameObject m_Scaffolding;
        private GameObject m_FireWork;
        private GameObject m_CanUpgrade;
        /// <summary>
        /// Mesh scale captured before the selection pulse so the coroutine can return to it.
        /// </summary>
        private Vector3 m_prevSize;
        /// <summary>
        /// Cells the building occupies or is being tested against; rebuilt from
        /// GetBuildingPointsList whenever the anchor changes.
        /// </summary>
        private List<Point> m_pointsOfBuilding = new List<Point>();
        /// <summary>
        /// Hex marker objects for the footprint and arrows; ClearSelfSelection destroys and empties
        /// them.
        /// </summary>
        private List<GameObject> m_seletcionHex = new List<GameObject>();
        protected Point m_prevPoint = Point.Unspecified;
        /// <summary>
        /// World-space labels above the building, destroyed on unselect; m_nameUIList below holds
        /// the labels in the menu parent, destroyed by ClearUI.
        /// </summary>
        protected List<UILabel> m_nameList = new List<UILabel>();
        protected List<UILabel> m_nameUIList = new List<UILabel>();
        /// <summary>
        /// Menu button objects; while this is non-empty CreateMainMenu returns without building a
        /// new menu.
        /// </summary>
        protected List<GameObject> m_menuList = new List<GameObject>();
        protected List<Vector3> m_Bounds = new List<Vector3>();
        /// <summary>
        /// Height passed to GetPositionByCellIndex for land buildings; water and beach buildings
        /// use the call without a height.
        /// </summary>
        protected float m_PlaceHeight = 1.75f;
        private bool m_buildingIsNew = false;
        private bool m_buildingIsSelected = false;
        private bool m_buildingIsSelectedOnIsland = false;
        private bool m_isPrevGrade = false;
        private bool m_buildingIsLoaded = false;
        protected bool m_buildingIsUpgrading = false;
        protected bool m_buildingIsConstructing = false;
        protected bool m_buildingIsShowingRepairingAnimation = false;
        protected bool m_buildingIsRepairing = false;
        protected bool m_buildingIsDamaged = false;
        /// <summary>
        /// When false, no upgrade button is added and CanUpgradeStructure returns false.
        /// </summary>
        protected bool m_NextGrade = false;
        private bool m_justUpgraded = false;
        protected int m_CurLevel;
        protected int m_BuildTime = 0;
        protected int m_BuildCost = 0;
        protected int m_UpgradeCost = 0;
        protected int m_UpgradeTime = 0;
        /// <summary>
        /// Port level required for an upgrade; CanUpgradeStructure fails while it is above
        /// Port.Instance.CurLevel.
        /// </summary>
        protected int m_PortLvl;
        protected int m_structureID;
        protected int m_StoredResourceCount = 0;
        protected int m_CurHealth = 0;
        /// <summary>
        /// Filled by RepairAllBuildingsHandler and read later by
        /// RepairAllBuildingsInfoWindowOKHandler and RepairAllBuildingsReceived, so the handler
        /// must run before those.
        /// </summary>
        private int m_TotalRepairTime = 0;
        private int m_TotalRepairCost = 0;
        protected ResourceTypes m_ResourceType;
        /// <summary>
        /// Seconds given to the current countdown; OnSecondElapsed measures progress against it.
        /// </summary>
        private float m_totalTime;
        /// <summary>
        /// Button size for the own-island menu; the show-island menu uses 160 x 160 instead.
        /// </summary>
        private Vector2 m_MENU_BUTTON_SIZE = new Vector2(146, 146);
        /// <summary>
        /// Null until StartTimer creates a bar, and destroyed again when construction, cancellation
        /// or repair ends.
        /// </summary>
        public BuildingProgressBar ProgressBar
        {
            get
            {
                return m_progressBar;
            }
        }

        public BuildingApplyMenu BuildingPlaceMenu
        {
            get
            {
                return m_buildingPlaceMenu;
            }
        }

        public Point PrevSetPoint
        {
            get { return m_prevSetPoint; }
            set { m_prevSetPoint = value; }
        }

        public ResourceTypes CurResourceType
        {
            get { return m_ResourceType; }
            set { m_ResourceType = value; }
        }

        public MeshRenderer BuildingMeshRenderer
        {
            get { return m_meshRenderer; }
        }

        public GameObject BuildingScaffilding
        {
            get { return m_Scaffolding; }
            set { m_Scaffolding = value; }
        }

        public bool BuildingIsLoaded
        {
            get { return m_buildingIsLoaded; }
            set { m_buildingIsLoaded = value; }
        }

        public bool BuildingIsUpgrading
        {
            get { return m_buildingIsUpgrading; }
            set { m_buildingIsUpgrading = value; }
        }

        public bool BuildingIsDamaged
        {
            get { return m_buildingIsDamaged; }
            set { m_buildingIsDamaged = value; }
        }

        public bool BuildingIsRepairing
        {
            get { return m_buildingIsRepairing; }
            set { m_buildingIsRepairing = value; }
        }

        public bool IsPrevGrade
        {
            get { return m_isPrevGrade; }
            set { m_isPrevGrade = value; }
        }

        public bool BuildingIsNew
        {
            get { return m_buildingIsNew; }
            set { m_buildingIsNew = value; }
        }

        public bool Selected
        {
            get { return m_buildingIsSelected; }
            set { m_buildingIsSelected = value; }
        }

        public bool SelectedOnIsland
        {
            get { return m_buildingIsSelectedOnIsland; }
            set { m_buildingIsSelectedOnIsland = value; }
        }

        public bool BuildingIsConstructing
        {
            get { return m_buildingIsConstructing; }
            set { m_buildingIsConstructing = value; }
        }

        public bool BuildingIsShowingRepairingAnimation
        {
            get { return m_buildingIsShowingRepairingAnimation; }
            set { m_buildingIsShowingRepairingAnimation = value; }
        }

        public bool JustUpraged
        {
            get { return m_justUpgraded; }
            set { m_justUpgraded = value; }
        }

        public bool NextGrade
        {
            get { return m_NextGrade; }
            set { m_NextGrade = value; }
        }

        public int CurLevel
        {
            get { return m_CurLevel; }
            set { m_CurLevel = value; }
        }

        public int BuildTime
        {
            get { return m_BuildTime; }
            set { m_BuildTime = value; }
        }

        public int BuildCost
        {
            get { return m_BuildCost; }
            set { m_BuildCost = value; }
        }

        public int UpgradeCost
        {
            get { return m_UpgradeCost; }
            set { m_UpgradeCost = value; }
        }

        public int UpgradeTime
        {
            get { return m_UpgradeTime; }
            set { m_UpgradeTime = value; }
        }

        public int PortLvl
        {
            get { return m_PortLvl; }
            set { m_PortLvl = value; }
        }

        public int CurID
        {
            get { return m_structureID; }
            set { m_structureID = value; }
        }

        public int StoredResourceCount
        {
            get { return m_StoredResourceCount; }
            set { m_StoredResourceCount = value; }
        }

        /// <summary>
        /// May be null until StartTimer has fetched the Timer component.
        /// </summary>
        public Timer StructureTimer
        {
            get { return m_timer; }
        }

        /// <summary>
        /// Set from outside by BuidingComplete so a replacement object inherits the footprint of
        /// the one it replaces.
        /// </summary>
        public List<Point> PointBuilding
        {
            get { return m_pointsOfBuilding; }
            set { m_pointsOfBuilding = value; }
        }

        public List<GameObject> MenuList
        {
            get { return m_menuList; }
        }
        #endregion PROPERTIES

        #region PROPERTIES_PROTECTED
        /// <summary>
        /// A new bar is instantiated on every StartTimer call through CreateProgressBar.
        /// </summary>
        protected BuildingProgressBar m_progressBar;
        /// <summary>
        /// StartTimer stops and destroys this timer before a construction countdown starts.
        /// </summary>
        protected Timer m_ResourceCollectionTimer;
        /// <summary>
        /// Fetched lazily from this GameObject's Timer component on the first StartTimer.
        /// </summary>
        protected Timer m_timer;
        /// <summary>
        /// Local position of the mesh child when awoken; its x and z place labels, the place menu
        /// and the progress bar over the model.
        /// </summary>
        protected Vector3 m_modelPosition;
        protected UILabel m_buildingName;
        protected UILabel m_buildingLevel;
        /// <summary>
        /// Debris object from ShowDebris, kept so RepairComplete can destroy it.
        /// </summary>
        protected GameObject m_RepairingDebris;
        protected HealthBarController m_RepairingHealthBar;
        /// <summary>
        /// Invoked from Unity's OnDestroy; BuidingComplete subscribes OnDestroyHandler when a
        /// BuilderHut is upgraded.
        /// </summary>
        private System.Action OnDestroyEvent;
        /// <summary>
        /// Currency picked by RepairAllBuildingsHandler; the OK handler branches on it.
        /// </summary>
        private ResourceTypes repairRes;
        #endregion PROPERTIES_PROTECTED

        #region PUBLIC
        /// <summary>
        /// Called explicitly rather than by Unity, for example by BuidingComplete right after
        /// instantiating the upgraded prefab. It must run before selection, labels or bars, which
        /// all use m_meshRenderer, m_Changer and m_modelPosition, and it needs a MeshRenderer in
        /// the children or the next line throws.
        /// </summary>
        public virtual void OnAwake()
        {
            m_meshRenderer = this.GetComponentInChildren<MeshRenderer>();
            m_modelPosition = m_meshRenderer.gameObject.transform.localPosition;
            m_Changer = m_meshRenderer.gameObject.AddComponent<ColorChanger>();
            MapPosition = MapManager.Instance.GetCellIndexByPosition(transform.position);
        }

        /// <summary>
        /// Same setup for the show-island view, without reading MapPosition from MapManager.
        /// </summary>
        public virtual void OnAwakeOnShowIsland()
        {
            m_meshRenderer = this.GetComponentInChildren<MeshRenderer>();
            m_modelPosition = m_meshRenderer.gameObject.transform.localPosition;
            m_Changer = m_meshRenderer.gameObject.AddComponent<ColorChanger>();
        }

        /// <summary>
        /// Unity calls this once before the first frame. It snaps the building onto the centre of
        /// its cell, raising land buildings by m_PlaceHeight. A new building gets its place menu
        /// and an immediate footprint check. IsPrevGrade and BuildingIsLoaded are then cleared, so
        /// they only hold between instantiation and this call.
        /// </summary>
        protected virtual void Start()
        {
            Point p = MapManager.Instance.GetCellIndexByPosition(transform.position);
            if (!BuildingOnWater && !BuildingOnBeach)
            {
                transform.position = MapManager.Instance.GetPositionByCellIndex(p, m_PlaceHeight);
            }
            else
            {
                transform.position = MapManager.Instance.GetPositionByCellIndex(p);
            }

            if (BuildingIsNew)
            {
                ShowBuildingPlaceMenu();
                CheckPositionOnMoveBuilding();
            }

            if (IsPrevGrade)
            {
                IsPrevGrade = false;
            }

            if (BuildingIsLoaded)
            {
                BuildingIsLoaded = false;
            }
        }

        /// <summary>
        /// Order matters: the footprint is freed for moving, arrows drawn, the sound decided
        /// against the previous selection, the selection registered, labels created, pending
        /// ClearUI handlers from earlier unselects flushed, and only then is the menu rebuilt and
        /// shown.
        /// </summary>
        public virtual void SelectBuilding()
        {
            if (gameObject.activeSelf && m_canScale)
            {
                ScaleOnSelect();
            }

            // Movable land buildings mark their cells Build so that moving onto their own cells
            // passes placement checks; water or static buildings take the else branch, where water
            // cells on the unit-placement list go back to UnitPlacement and the rest become None.
            if (!BuildingOnWater && !IsStaticBuilding)
            {
                SetTileType(ObstacleType.Build);
            }
            else
            {
                SetTileType(ObstacleType.None, true);
            }
            ShowArrows(MapManager.Instance.GetCellIndexByPosition(transform.position));

            // Compared by CurID, so selecting the building that is already selected plays no
            // sound; with no current selection the sound always plays.
            if (IslandManager.Instance.SelectedBuilding != null)
            {
                if (IslandManager.Instance.SelectedBuilding.CurID != CurID)
                {
                    PlaySelectSound();
                }
            }
            else if (IslandManager.Instance.SelectedBuilding == null)
            {
                PlaySelectSound();
            }

            IslandManager.Instance.SelectedBuilding = this;

            ShowInfoOnBuilding();
            Selected = true;
            SelectedOnIsland = true;
            m_CanClickOnMenuIcon = true;

            // OnUnselect holds ClearUI delegates queued by UnselectBuilding; running them here
            // destroys the old buttons and labels and empties m_menuList, which lets
            // CreateMainMenu build a fresh menu even when the same building is reselected.
            if (MainBuildingMenuManager.Instance.OnUnselect != null)
            {
                MainBuildingMenuManager.Instance.OnUnselect();
                MainBuildingMenuManager.Instance.OnUnselect = null;
            }

            CreateMainMenu();
            MainBuildingMenuManager.Instance.ShowMenu();
            // Starts the colour effect on the mesh; UnselectBuilding and
            // UnselectBuildingOnShowIsland stop it.
            m_Changer.Change(new Color(0.5f, 0.5f, 0.5f), 0.75f, false, true);

            if (OnBuildingSselected != null)
            {
                OnBuildingSselected();
            }
        }

        /// <summary>
        /// Show-island selection: no tile changes, arrows, Selected flag or OnBuildingSselected,
        /// and the selection lives in PlayerIslandManager.
        /// </summary>
        public virtual void SelectBuildingOnShowIsland()
        {
            if (gameObject.activeSelf && m_canScale)
            {
                ScaleOnSelect();
            }

            if (PlayerIslandManager.Instance.SelectedBuilding != null)
            {
                if (PlayerIslandManager.Instance.SelectedBuilding.CurID != CurID)
                {
                    PlaySelectSound();
                }
            }
            else if (PlayerIslandManager.Instance.SelectedBuilding == null)
            {
                PlaySelectSound();
            }

            PlayerIslandManager.Instance.SelectedBuilding = this;

            ShowInfoOnBuilding();
            SelectedOnIsland = true;

            if (MainBuildingMenuManager.Instance.OnUnselect != null)
            {
                MainBuildingMenuManager.Instance.OnUnselect();
                MainBuildingMenuManager.Instance.OnUnselect = null;
            }

            CreateMainMenuShowIsland();
            MainBuildingMenuManager.Instance.ShowMenu();
            m_Changer.Change(new Color(0.5f, 0.5f, 0.5f), 0.75f, false, true);
        }

        /// <summary>
        /// Only the tile-marking part of SelectBuilding, with the same branches.
        /// </summary>
        public void SelectNewBuilding()
        {
            if (!BuildingOnWater && !IsStaticBuilding)
            {
                SetTileType(ObstacleType.Build);
            }
            else
            {
                SetTileType(ObstacleType.None, true);
            }
        }

        /// <summary>
        /// Clears IslandManager's selection whatever building it held, returns the footprint to
        /// Hill and hides the menu. The buttons themselves are not destroyed here; ClearUI is
        /// queued on OnUnselect and runs on the next SelectBuilding.
        /// </summary>
        public virtual void UnselectBuilding()
        {
            Selected = false;
            SelectedOnIsland = false;
            IslandManager.Instance.SelectedBuilding = null;

            ClearSelection();

            foreach (UILabel label in m_nameList)
            {
                GameObject.Destroy(label.gameObject);
            }
            m_nameList.Clear();

            SetTileType(ObstacleType.Hill);

            if (m_Changer != null)
            {
                m_Changer.StopChange();
            }

            // Subscribed with +=, so several buildings' ClearUI calls can pile up and all run on
            // the next selection.
            MainBuildingMenuManager.Instance.OnUnselect += ClearUI;
            MainBuildingMenuManager.Instance.HideMenu();
        }

        public void UnselectBuildingOnShowIsland()
        {
            SelectedOnIsland = false;
            PlayerIslandManager.Instance.SelectedBuilding = null;

            foreach (UILabel label in m_nameList)
            {
                GameObject.Destroy(label.gameObject);
            }
            m_nameList.Clear();

            if (m_Changer != null)
            {
                m_Changer.StopChange();
            }

            MainBuildingMenuManager.Instance.OnUnselect += ClearUI;
            MainBuildingMenuManager.Instance.HideMenu();
        }

        /// <summary>
        /// Virtual so a structure type can play its own selection sound.
        /// </summary>
        protected virtual void PlaySelectSound()
        {
            AudioManager.Instance.Play(AudioManager.Instance.BuildingSelectSound);
        }

        /// <summary>
        /// Pulses the mesh: grows to 110% of its current scale over 0.3 s, e.g. (1,1,1) to
        /// (1.1,1.1,1.1), and the coroutine brings it back. m_canScale stays false until the
        /// coroutine ends, so repeated clicks cannot stack pulses.
        /// </summary>
        private void ScaleOnSelect()
        {
            m_canScale = false;
            m_prevSize = m_meshRenderer.transform.localScale;
            iTween.ScaleTo(m_meshRenderer.gameObject, iTween.Hash("scale", 
                new Vector3(m_meshRenderer.transform.localScale.x * 1.1f, 
                            m_meshRenderer.transform.localScale.y * 1.1f, 
                            m_meshRenderer.transform.localScale.z * 1.1f), "time", 
                0.3f, 
                "easetype", 
                iTween.EaseType.easeInOutCubic));
            StartCoroutine(scale());
        }

        /// <summary>
        /// Waits 0.2 s into the grow tween, tweens back to m_prevSize over 0.3 s, then waits 0.3 s
        /// more before allowing another pulse, about 0.5 s in all.
        /// </summary>
        private IEnumerator scale()
        {
            yield return new WaitForSeconds(0.2f);
            iTween.ScaleTo(m_meshRenderer.gameObject, iTween.Hash("scale", m_prevSize, "time", 0.3f, "easetype", iTween.EaseType.easeInOutCubic));
            yield return new WaitForSeconds(0.3f);
            m_canScale = true;
        }

        /// <summary>
        /// Builds the labels and buttons above the menu parent, picking buttons by state priority:
        /// upgrading (info, cancel, speed up), then constructing (speed up repair only while
        /// repairing, otherwise cancel and speed up), then damaged (info, repair, and repair-all
        /// when another building of the type qualifies), then idle (info, plus upgrade when
        /// NextGrade).
        /// </summary>
        protected virtual void CreateMainMenu()
        {
            if (m_menuList.Count > 0)
            {
                return;
            }

            UILabel label = (UILabel)Instantiate(PrefabsLibrary.Instance.NameLabel);
            label.transform.parent = IslandManager.Instance.BuildingMenuParent.transform;
            label.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            label.transform.localPosition = new Vector3(0f, 100f, 0f);
            label.transform.localScale = Vector3.one;
            label.fontSize = 40;

            // Non-decorations show "Level N" at y 100 and the name at y 150 in a second label;
            // decorations get only the name, larger, at y 125.
            if (CurBuildingClass != StructureClass.Decorations)
            {
                label.text = LocalizationManager.GetText("Level") + " " + CurLevel.ToString();
            }
            else
            {
                label.transform.localPosition = new Vector3(label.transform.localPosition.x, 125f, label.transform.localPosition.z);
                // The localisation key joins the class and type names, e.g.
                // StructureClass.Decorations with type X gives "Decorations" followed by X's enum
                // name.
                label.text = LocalizationManager.GetText(CurBuildingClass.ToString() + CurBuildingType.ToString());
                label.fontSize = 60;
            }

            m_nameUIList.Add(label);

            if (CurBuildingClass != StructureClass.Decorations)
            {
                label = (UILabel)Instantiate(PrefabsLibrary.Instance.NameLabel);
                label.transform.parent = IslandManager.Instance.BuildingMenuParent.transform;
                label.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                label.transform.localPosition = new Vector3(0f, 150f, 0f);
                label.transform.localScale = Vector3.one;
                label.fontSize = 60;
                label.text = LocalizationManager.GetText(CurBuildingClass.ToString() + CurBuildingType.ToString());
                m_nameUIList.Add(label);
            }
            // Checked before constructing because UpgradeBuilding sets both flags, and an upgrade
            // needs the info button that plain construction lacks.
            if (m_buildingIsUpgrading)
            {
                AddMainMenuItem(ClickBuildingInfo, MenuIconTypes.InfoBuildingButton);
                AddMainMenuItem(ShowCancellConstructionStructureScreen, MenuIconTypes.CancelButton);
                AddMainMenuItem(OnFinishConstructionStructure, MenuIconTypes.SpeedUpBuilding);
                SetMainMenuPosition();
                return;
            }

            if (BuildingIsConstructing)
            {
                // Returns without SetMainMenuPosition, so the lone button keeps the x of 0 that
                // AddMainMenuItem gave it.
                if (m_buildingIsConstructing && m_buildingIsRepairing)
                {
                    AddMainMenuItem(OnSpeedUpRepairingStructure, MenuIconTypes.SpeedUpBuilding);
                    return;
                }

                if (!m_buildingIsUpgrading)
                {
                    AddMainMenuItem(ShowCancellConstructionStructureScreen, MenuIconTypes.CancelButton);
                }
                
                AddMainMenuItem(OnFinishConstructionStructure, MenuIconTypes.SpeedUpBuilding);
                SetMainMenuPosition();
                return;
            }
            
            // The damaged and idle branches also skip SetMainMenuPosition, so their buttons stay
            // at x 0, 170, 340 from AddMainMenuItem rather than being centred.
            if (m_buildingIsDamaged)
            {
                AddMainMenuItem(ClickBuildingInfo, MenuIconTypes.InfoBuildingButton);
                AddMainMenuItem(RepairBuildingHandler, MenuIconTypes.RepairBuilding);

                // RepairAll is true only when some other building of the same type is damaged and
                // not already repairing.
                if (RepairAll())
                {
                    AddMainMenuItem(RepairAllBuildingsHandler, MenuIconTypes.RepairAllBuildings);
                }

                return;
            }

            AddMainMenuItem(ClickBuildingInfo, MenuIconTypes.InfoBuildingButton);
            if (NextGrade)
            {
                AddMainMenuItem(ClickUpgradeInfo, MenuIconTypes.UpgradeButton);
            }
        }

        /// <summary>
        /// Same label layout as CreateMainMenu, parented under PlayerIslandManager, with only the
        /// info button.
        /// </summary>
        private void CreateMainMenuShowIsland()
        {
            if (m_menuList.Count > 0)
            {
                return;
            }

            UILabel label = (UILabel)Instantiate(PrefabsLibrary.Instance.NameLabel);
            label.transform.parent = PlayerIslandManager.Instance.BuildingMenuParent.transform;
            label.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            label.transform.localPosition = new Vector3(0f, 100f, 0f);
            label.transform.localScale = Vector3.one;
            label.fontSize = 40;

            if (CurBuildingClass != StructureClass.Decorations)
            {
                label.text = LocalizationManager.GetText("Level") + " " + CurLevel.ToString();
            }
            else
            {
                label.transform.localPosition = new Vector3(label.transform.localPosition.x, 125f, label.transform.localPosition.z);
                label.text = LocalizationManager.GetText(CurBuildingClass.ToString() + CurBuildingType.ToString());
                label.fontSize = 60;
            }

            m_nameUIList.Add(label);

            if (CurBuildingClass != StructureClass.Decorations)
            {
                label = (UILabel)Instantiate(PrefabsLibrary.Instance.NameLabel);
                label.transform.parent = PlayerIslandManager.Instance.BuildingMenuParent.transform;
                label.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                label.transform.localPosition = new Vector3(0f, 150f, 0f);
                label.transform.localScale = Vector3.one;
                label.fontSize = 60;
                label.text = LocalizationManager.GetText(CurBuildingClass.ToString() + CurBuildingType.ToString());
                m_nameUIList.Add(label);
            }

            AddMainMenuItemOnShowIsland(ClickBuildingInfoOnShowIsland, MenuIconTypes.InfoBuildingButton);
        }

        /// <summary>
        /// Creates labels under LabelParent tilted 45 degrees about x at the model's x/z and
        /// DeltaPosition height. The level label moves up 1.1 world units when a progress bar
        /// exists so the two do not overlap, and the name label sits 0.65 above the level label.
        /// Decorations show only their name, raised 0.5. UpdateUI then turns the group toward the
        /// camera.
        /// </summary>
        private void ShowInfoOnBuilding()
        {
            Vector3 pos = m_modelPosition;
            m_buildingLevel = (UILabel)Instantiate(PrefabsLibrary.Instance.NameLabelOnBuilding);
            m_buildingLevel.transform.parent = LabelParent.transform;
            m_buildingLevel.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
            m_buildingLevel.transform.localPosition = new Vector3(pos.x, DeltaPosition, pos.z);
            if (m_progressBar != null)
            {
                m_buildingLevel.transform.Translate(new Vector3(0, 1.1f,0), Space.World);
            }
            m_buildingLevel.fontSize = 250;
            if (CurBuildingClass != StructureClass.Decorations)
            {
                m_buildingLevel.text = LocalizationManager.GetText("Level") + " " + CurLevel.ToString();
            }
            else
            {
                m_buildingLevel.text = LocalizationManager.GetText(CurBuildingClass.ToString() + CurBuildingType.ToString());
                m_buildingLevel.transform.Translate(new Vector3(0, 0.5f, 0), Space.World);
            }

            m_nameList.Add(m_buildingLevel);

            if (CurBuildingClass != StructureClass.Decorations)
            {
                m_buildingName = (UILabel)Instantiate(PrefabsLibrary.Instance.NameLabelOnBuilding);
                m_buildingName.transform.parent = LabelParent.transform;
                m_buildingName.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
                m_buildingName.transform.localPosition = m_buildingLevel.transform.localPosition;
                m_buildingName.transform.Translate(new Vector3(0, 0.65f, 0), Space.World);
                m_buildingName.fontSize = 250;
                m_buildingName.text = LocalizationManager.GetText(CurBuildingClass.ToString() + CurBuildingType.ToString());
                m_nameList.Add(m_buildingName);
            }

            if (m_buildingName != null)
            {
                m_buildingName.gameObject.transform.localScale = Vector3.one;
            }

            if (m_buildingLevel != null)
            {
                m_buildingLevel.gameObject.transform.localScale = Vector3.one;
            }

            UpdateUI();
        }

        /// <summary>
        /// OK sends the build request through OnApplyBuilding and Cancel discards the building
        /// through EraseNewBuilding; UpdatePlaceMenuState toggles OK as the spot becomes valid or
        /// invalid.
        /// </summary>
        private void ShowBuildingPlaceMenu()
        {
            m_buildingPlaceMenu = (BuildingApplyMenu)Instantiate(IslandManager.Instance.NewMenu);
            m_buildingPlaceMenu.transform.parent = LabelParent.transform;
            Vector3 height = m_modelPosition;
            m_buildingPlaceMenu.transform.localPosition = new Vector3(height.x, DeltaPosition, height.z);
            m_buildingPlaceMenu.transform.localScale = new Vector3(1f, 1f, 1f);
            UpdateUI();

            m_buildingPlaceMenu.OK.AddCallback(OnApplyBuilding);
            m_buildingPlaceMenu.Cancel.AddCallback(EraseNewBuilding);
        }
        #endregion PUBLIC

        #region PROTECTED
        /// <summary>
        /// Each button is placed at count x 170 before it is added, so 0, 170, 340, and sized to
        /// m_MENU_BUTTON_SIZE. On screens narrower than 1.4:1 (4:3 is about 1.33, 16:9 about 1.78)
        /// the menu's grandparent is shrunk to 0.8. While a tutorial runs, disallowed icons are
        /// dimmed and made unclickable instead of omitted, so positions stay the same.
        /// </summary>
        protected void AddMainMenuItem(UIButtonClick.MouseUpClickHeadler del, MenuIconTypes type)
        {
            UIButtonClick button = (UIButtonClick)Instantiate(PrefabsLibrary.Instance.GetBuildingMenu((int)type));
            button.transform.parent = IslandManager.Instance.BuildingMenuParent.transform;
            button.transform.localPosition = new Vector3(m_menuList.Count * 170, 0f, 0f);
            button.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            button.transform.localScale = Vector3.one;
            UISprite sprite = button.GetComponent<UISprite>();
            sprite.SetDimensions((int)m_MENU_BUTTON_SIZE.x, (int)m_MENU_BUTTON_SIZE.y);
            button.AddCallback(del);
            m_menuList.Add(button.gameObject);
            float screenRatio = (float)Screen.width / (float)Screen.height;
            if (screenRatio < 1.4f)
            {
                IslandManager.Instance.BuildingMenuParent.transform.parent.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }

            if (TutorialManager.Instance != null && !TutorialManager.Instance.IsIconTypeShow(type))
            {
                HideBuildingMenuButton(sprite);
            }
        }

        /// <summary>
        /// Show-island variant: 160 x 160 buttons under PlayerIslandManager and no tutorial
        /// filtering.
        /// </summary>
        private void AddMainMenuItemOnShowIsland(UIButtonClick.MouseUpClickHeadler del, MenuIconTypes type)
        {
            UIButtonClick button = (UIButtonClick)Instantiate(PrefabsLibrary.Instance.GetBuildingMenu((int)type));
            button.transform.parent = PlayerIslandManager.Instance.BuildingMenuParent.transform;
            button.transform.localPosition = new Vector3(m_menuList.Count * 170, 0f, 0f);
            button.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            button.transform.localScale = Vector3.one;
            UISprite sprite = button.GetComponent<UISprite>();
            sprite.SetDimensions(160, 160);
            button.AddCallback(del);
            m_menuList.Add(button.gameObject);
            float screenRatio = (float)Screen.width / (float)Screen.height;
            if (screenRatio < 1.4f)
            {
                PlayerIslandManager.Instance.BuildingMenuParent.transform.parent.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
        }

        /// <summary>
        /// Centres the row on x 0 with 170 between buttons, starting at -85 x (n - 1); for n = 3
        /// the buttons land at -170, 0 and 170, and for n = 1 at 0.
        /// </summary>
        protected void SetMainMenuPosition()
        {
            float left = -(85 * (m_menuList.Count - 1));

            for (int i = 0; i < m_menuList.Count; i++)
            {
                m_menuList[i].transform.localPosition = new Vector3(left, m_menuList[i].transform.localPosition.y, m_menuList[i].transform.localPosition.z);
                left += 170;
            }
        }

        private void DestroyPlaceMenu()
        {
            if (m_buildingPlaceMenu != null)
            {
                Destroy(m_buildingPlaceMenu.gameObject);
            }
        }

        public void UpdateUI()
        {
            UpdateRotation(LabelParent.transform.parent.gameObject);
        }

        /// <summary>
        /// Requires the place menu to exist, so only valid for a new building; it toggles only the
        /// OK button.
        /// </summary>
        public void UpdatePlaceMenuState(bool state)
        {
            m_buildingPlaceMenu.OK.gameObject.SetActive(state);
        }

        /// <summary>
        /// Projects camera forward and object forward onto the horizontal plane and rotates the
        /// object about its own position on the up axis by the angle between them. Vector3.Angle is
        /// unsigned (0 to 180), so the sign comes from the cross product's y. Example: forward
        /// (0,0,1) and camera (1,0,0) give 90 degrees and cross y = 1, so it turns +90 about up and
        /// ends facing (1,0,0).
        /// </summary>
        protected virtual void UpdateRotation(GameObject obj)
        {
            Vector3 targetDir = Camera.main.transform.forward;
            Vector3 forward = obj.transform.forward;
            targetDir.y = 0f;
            forward.y = 0f;
            float angle = Vector3.Angle(forward, targetDir);
            Vector3 cross = Vector3.Cross(forward, targetDir);
            Vector3 pivot = Vector3.up;
            if (cross.y < 0f)
            {
                pivot *= -1f;
            }

            obj.transform.RotateAround(obj.transform.position, pivot, angle);
        }

        /// <summary>
        /// The sprite needs a Collider; disabling it is what stops clicks, the alpha only shows the
        /// state.
        /// </summary>
        protected void HideBuildingMenuButton(UISprite sprite)
        {
            sprite.alpha = 0.5f;
            sprite.GetComponent<Collider>().enabled = false;
        }

        /// <summary>
        /// Scans every building in the scene for another one of the same type that is damaged and
        /// not yet repairing, stopping at the first match.
        /// </summary>
        private bool RepairAll()
        {
            foreach (IslandBuilding building in IslandManager.Instance.BuildingsInScene.Values)
            {
                if (building.CurBuildingType == CurBuildingType && building.BuildingIsDamaged && !building.BuildingIsRepairing && building.CurID != this.CurID)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion PROTECTED

        #region PRIVATE
        /// <summary>
        /// Destroys the menu buttons and menu labels and empties both lists, which is what lets
        /// CreateMainMenu build a menu again.
        /// </summary>
        private void ClearUI()
        {
            foreach (GameObject obj in m_menuList)
            {
                Destroy(obj);
            }

            m_menuList.Clear();

            foreach (UILabel lbl in m_nameUIList)
            {
                Destroy(lbl.gameObject);
            }

            m_nameUIList.Clear();
        }

        /// <summary>
        /// Runs after the server accepts a build. PlaceBuildingOnPosition is called while
        /// BuildingIsNew is still true, so it neither writes saved coordinates nor marks tiles;
        /// UnselectBuilding then sets the footprint to Hill. With buildTime 0 the building is
        /// flagged as constructing and the completion request is sent at once instead of starting a
        /// timer.
        /// </summary>
        protected virtual void ApplyBuilding(int buildTime)
        {
            m_prevSetPoint = MapManager.Instance.GetCellIndexByPosition(transform.position);
            PlaceBuildingOnPosition(m_prevSetPoint);
            UnselectBuilding();
            DestroyPlaceMenu();
            BuildingIsNew = false;
            IslandManager.Instance.BuildingToMove = null;
            IslandManager.Instance.Added = null;
            IslandManager.Instance.NewMovedBuilding = null;
            ShowScaffolding();

            if (buildTime > 0)
            {
                StartTimer(buildTime, buildTime, 0, timer_OnTotalTimeElapsed);
            }
            else
            {
                if (CurBuildingType == StructureTypes.Buoy)
                {
                    Buoy.CanBuildBuoy = true;
                }

                BuildingIsConstructing = true;
                timer_OnTotalTimeElapsed(null);                
            }

            // During an upgrade the building is already counted, so the structure count rises only
            // for new construction.
            if (!m_buildingIsUpgrading)
            {
                AddToBuildingCount();
            }
            
            StartConstructing();
        }

        /// <summary>
        /// Restores a finished building from saved data: commits the cell and footprint, marks
        /// tiles Hill (BuildingIsNew is false here), clears the pending move and records
        /// achievement progress, with no timer and no count change.
        /// </summary>
        public void ApplyBuildingLoadFromSave()
        {
            m_prevSetPoint = MapManager.Instance.GetCellIndexByPosition(transform.position);
            m_pointsOfBuilding = GetBuildingPointsList(m_prevSetPoint);
            PlaceBuildingOnPosition(m_prevSetPoint);
            DestroyPlaceMenu();
            BuildingIsNew = false;
            IslandManager.Instance.BuildingToMove = null;
            IslandManager.Instance.Added = null;
            OnApplyBuildingCompleteFromSave();
            CalculateAchivements(this);          
        }

        public virtual void OnUpgradeFinished()
        {
        }

        /// <summary>
        /// Restores a building that was still under construction; the StartConstructing hook is
        /// skipped while the repairing animation is playing.
        /// </summary>
        public virtual void ApplyConstructingBuildingLoadFromSave()
        {
            m_prevSetPoint = MapManager.Instance.GetCellIndexByPosition(transform.position);
            m_pointsOfBuilding = GetBuildingPointsList(m_prevSetPoint);
            PlaceBuildingOnPosition(m_prevSetPoint);
            DestroyPlaceMenu();
            BuildingIsNew = false;
            IslandManager.Instance.BuildingToMove = null;
            IslandManager.Instance.Added = null;

            if (!m_buildingIsShowingRepairingAnimation)
            {
                StartConstructing();
            }
        }

        /// <summary>
        /// Reverts to the finished state after the server cancels an upgrade: stops the countdown
        /// and its handlers, clears both flags, lowers scaffolding, removes the bar and
        /// re-evaluates the upgrade indicator.
        /// </summary>
        protected virtual void ApplyBuildingWhenCancellUpgrade()
        {
            ResetTimer();
            m_buildingIsUpgrading = false;
            m_buildingIsConstructing = false;
            HideScaffolding();

            if (m_progressBar != null)
            {
                Destroy(m_progressBar.gameObject);
            }

            UnselectBuilding();
            FinishConstructing();
            ShowCanUpgradeState();
        }

        /// <summary>
        /// leftTime is the remaining seconds and the countdown length, totalTime the full duration,
        /// and startBarValueInTime the seconds already elapsed, used only by the progress bar. A
        /// running resource collection timer is stopped and destroyed first. Handlers are added
        /// with += on each call, so ResetTimer should clear events before a timer is started again.
        /// Example: UpgradeBuilding goes through SetTimer(UpgradeTime, UpgradeTime, 0), giving an
        /// offset of 0 and the one-argument bar start.
        /// </summary>
        protected void StartTimer(int leftTime, float totalTime, float startBarValueInTime, Timer.TimeElapsedHandler OnTotalTimeElapsed, bool isUnderConstruction = true)
        {
            // Passing false leaves BuildingIsConstructing as it was.
            if (isUnderConstruction)
            {
                BuildingIsConstructing = true;
            }

            m_totalTime = leftTime;

            if (m_ResourceCollectionTimer != null)
            {
                m_ResourceCollectionTimer.StopCountdown();
                Destroy(m_ResourceCollectionTimer);
            }

            if (m_timer == null)
            {
                m_timer = GetComponent<Timer>();
            }

            m_timer.Init(leftTime);
            m_timer.StartCountdown();
            m_timer.OnStep += OnSecondElapsed;
            m_timer.OnTotalTimeElapsed += OnTotalTimeElapsed.Invoke;
            CreateProgressBar();
            m_progressBar.SetStartPosition(startBarValueInTime);
            if (startBarValueInTime != 0)
            {
                m_progressBar.StartTimer(leftTime, totalTime);
            }
            else
            {
                m_progressBar.StartTimer(leftTime);
            }
        }

        /// <summary>
        /// Feeds the bar m_totalTime minus the timer's CurTime, together with m_totalTime; e.g. 60
        /// and a CurTime of 45 give 15 of 60.
        /// </summary>
        protected void OnSecondElapsed(Timer sender)
        {
            m_progressBar.UpdateTimer(m_totalTime - m_timer.CurTime, m_totalTime);
        }

        /// <summary>
        /// The completion request is sent straight away unless the repairing animation is playing;
        /// in that case it waits for StructureRepairingManager to raise
        /// OnEndConstructionWhenRepairing.
        /// </summary>
        private void timer_OnTotalTimeElapsed(Timer sender)
        {
            if (!BuildingIsShowingRepairingAnimation)
            {
                OnConstarctionStructureComplete();
            }
            else
            {
                GetComponent<StructureRepairingManager>().OnEndConstructionWhenRepairing += OnConstarctionStructureComplete;
            }
        }

        /// <summary>
        /// Entry point that raises scaffolding and starts a construction countdown whose end sends
        /// the completion request.
        /// </summary>
        public void SetTimer(int leftTime, int totalTime, float startPositionInTime)
        {
            ShowScaffolding();
            StartTimer(leftTime, totalTime, startPositionInTime, timer_OnTotalTimeElapsed);
        }

        /// <summary>
        /// Restarts the existing timer and bar with a new remaining time without adding event
        /// handlers again; m_timer and m_progressBar must already exist.
        /// </summary>
        public void UpdateBuildTimer(int leftTime, int totalTime, float startPositionInTime)
        {
            m_totalTime = leftTime;
            m_timer.Init(leftTime);
            m_timer.StartCountdown();
            UpdateUI();
            m_progressBar.ResetStartPosition(startPositionInTime);

            if (startPositionInTime != 0)
            {
                m_progressBar.StartTimer(leftTime, totalTime);
            }
            else
            {
                m_progressBar.StartTimer(leftTime);
            }
        }

        /// <summary>
        /// Stopping the countdown and dropping its handlers keeps a finished or cancelled timer
        /// from calling back into this building.
        /// </summary>
        protected void ResetTimer()
        {
            if (m_timer != null)
            {
                m_timer.StopCountdown();
                m_timer.ResetEvents();
            }
        }

        /// <summary>
        /// Keeps the prefab's x tilt but zeroes y and z rotation before UpdateUI turns the group
        /// toward the camera.
        /// </summary>
        protected void CreateProgressBar()
        {
            m_progressBar = (BuildingProgressBar)Instantiate(IslandManager.Instance.BuildingProgress);
            m_progressBar.transform.parent = LabelParent.transform;
            Vector3 deltaHeight = m_modelPosition;
            m_progressBar.transform.localPosition = new Vector3(deltaHeight.x, DeltaPosition, deltaHeight.z);
            m_progressBar.transform.localRotation = Quaternion.Euler(m_progressBar.transform.localEulerAngles.x, 0f, 0f);
            m_progressBar.transform.localScale = new Vector3(1f, 1f, 1f);
            UpdateUI();
        }

        public virtual void OnApplyBuildingComplete()
        {
            BuildingIsConstructing = false;
            ShowCanUpgradeState();
        }

        public virtual void OnApplyBuildingCompleteFromSave()
        {
            BuildingIsConstructing = false;
        }

        /// <summary>
        /// Both flags are set before UnselectBuilding and ShowCanUpgradeState so the indicator
        /// hides, since CanUpgradeStructure refuses while constructing. The local notification
        /// fires UpgradeTime + 10 seconds later, e.g. 300 becomes 310, keyed by CurID so a cancel
        /// or completion can remove it. BuildingsInScene[CurID] must already hold this building.
        /// </summary>
        public virtual void UpgradeBuilding()
        {
            BuildingIsConstructing = true;
            BuildingIsUpgrading = true;
            UnselectBuilding();
            ShowCanUpgradeState();

            if (UpgradeTime > 0)
            {
                SetTimer(UpgradeTime, UpgradeTime, 0f);

                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.EndBuildingUpgrading,
                                                    string.Empty,
                                                    LocalizationManager.GetText(string.Format("{0}{1}", IslandManager.Instance.BuildingsInScene[CurID].CurBuildingClass, CurBuildingType)),
                                                    UpgradeTime + 10,
                                                    CurID);
                StartConstructing();
            }
            else
            {
                // With no upgrade time the completion request goes out immediately, without
                // scaffolding or a bar.
                timer_OnTotalTimeElapsed(null);
                StartConstructing();
            }
        }

        /// <summary>
        /// Assumes IslandManager has a selected building, since cancel and sell are reached from
        /// this building's menu. It removes the building from the scene and saved dictionaries,
        /// lowers the structure count and frees its cells: land cells back to Build, water cells to
        /// UnitPlacement when on the unit-placement list and None otherwise.
        /// </summary>
        protected virtual void EraseBuilding()
        {
            IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            IslandManager.Instance.BuildingsInScene.Remove(CurID);
            GameSettings.Instance.Player.PlayerBuildings.Remove(CurID);
            RemoveFromBuildingCount();

            if (!BuildingOnWater)
            {
                foreach (Point p in m_pointsOfBuilding)
                {
                    MapManager.Instance.SetCellObstacleType(p, ObstacleType.Build);
                }
            }
            else
            {
                foreach (Point p in m_pointsOfBuilding)
                {
                    if (IslandManager.Instance.UnitPlacementPointList.Contains(p))
                    {
                        MapManager.Instance.SetCellObstacleType(p, ObstacleType.UnitPlacement);
                    }
                    else
                    {
                        MapManager.Instance.SetCellObstacleType(p, ObstacleType.None);
                    }
                }
            }
            FinishConstructing();
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Unity callback; raises OnDestroyEvent when something has subscribed to it.
        /// </summary>
        private void OnDestroy()
        {
            if (OnDestroyEvent != null)
            {
                OnDestroyEvent();
            }
        }

        /// <summary>
        /// Subscribed only when a BuilderHut is replaced by its upgrade, so the scene's
        /// CollapseScene is told once the old hut is gone.
        /// </summary>
        private void OnDestroyHandler()
        {
            FindObjectOfType<CollapseScene>().OnChangedPlayerScene();
        }

        /// <summary>
        /// Completes construction or an upgrade after the server confirms it. For an upgrade this
        /// object is destroyed and a prefab for the next level spawned at the same position with
        /// the same id, cell and footprint; Unity's Destroy takes effect at the end of the frame,
        /// so the rest of this method still runs and can read transform.position and CurLevel.
        /// </summary>
        public void BuidingComplete()
        {
            ResetTimer();

            if (m_buildingIsUpgrading)
            {
                int id = CurID;
                Point point = MapPosition;
                m_buildingIsUpgrading = false;

                if (IslandManager.Instance.SelectedBuilding != null)
                {
                    IslandManager.Instance.SelectedBuilding.UnselectBuilding();
                }

                // Detached first so the scaffolding survives this object's destruction and can be
                // handed to the new building, which then plays its lowering animation.
                GameObject tmp = m_Scaffolding;
                if (tmp != null)
                {
                    tmp.transform.parent = null;
                }

                List<IslandPirateController> pirates = GetPirates();

                if (CurBuildingType == StructureTypes.BuilderHut)
                {
                    OnDestroyEvent += OnDestroyHandler;
                }

                Destroy(gameObject);
                // The prefab is looked up by the current level and the new object is given
                // CurLevel + 1; OnAwake is called by hand because it is not a Unity message.
                IslandBuilding building = (IslandBuilding)Instantiate(PrefabsLibrary.Instance.GetIslandStructure(CurBuildingType, CurLevel), transform.position, Quaternion.identity);
                building.CurLevel = CurLevel + 1;
                building.CurID = id;
                IslandManager.Instance.BuildingsInScene[id] = building;
                building.OnAwake();
                building.PointBuilding = GetBuildingPointsList(point);
                building.PrevSetPoint = point;
                building.ShowFireWork();
                building.ShowHightLight();
                building.OnApplyBuildingComplete();
                AudioManager.Instance.Play(AudioManager.Instance.BuildingUpgradeFinishSound);
                building.BuildingScaffilding = tmp;
                building.SetPirates(pirates);
                HideScaffolding();
                CalculateAchivements(building);
                return;
            }

            HideScaffolding();
            if (m_progressBar != null)
            {
                Destroy(m_progressBar.gameObject);
            }

            // A plain build that finishes while another building is waiting to be moved commits
            // that move and re-enables its collider.
            if (IslandManager.Instance.BuildingToMove != null)
            {
                IslandManager.Instance.BuildingToMove.SetBuilding();
                IslandManager.Instance.BuildingToMove.GetComponent<BoxCollider>().enabled = true;
                IslandManager.Instance.BuildingToMove = null;
            }

            ShowFireWork();
            ShowHightLight();

            if (IslandManager.Instance.SelectedBuilding != null)
            {
                IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            }

            AudioManager.Instance.Play(AudioManager.Instance.BuildingBuildFinishSound);
            OnApplyBuildingComplete();
        }

        /// <summary>
        /// Restores a building from save and plays the same completion effects as a live finish.
        /// </summary>
        public void BuidingCompleteLoadFromSave()
        {
            ApplyBuildingLoadFromSave();
            ShowFireWork();
            ShowHightLight();
        }

        /// <summary>
        /// Cancels an unconfirmed placement: clears markers and the move state, removes the id from
        /// the scene dictionary and destroys the object. The structure count is untouched because
        /// only ApplyBuilding increments it.
        /// </summary>
        public void EraseNewBuilding(object sender)
        {
            ClearSelection();
            ClearRadiusSelection();
            IslandManager.Instance.BuildingToMove = null;
            IslandManager.Instance.Move = false;
            IslandManager.Instance.NewMovedBuilding = null;
            IslandManager.Instance.BuildingsInScene.Remove(CurID);
            Destroy(this.gameObject);
        }

        /// <summary>
        /// PossibleStructureCount is indexed by the integer value of the structure type.
        /// </summary>
        public void AddToBuildingCount()
        {
            IslandManager.Instance.PossibleStructureCount[(int)CurBuildingType].CurCount++;
        }

        public void RemoveFromBuildingCount()
        {
            IslandManager.Instance.PossibleStructureCount[(int)CurBuildingType].CurCount--;
        }

        protected virtual void DestroyBuilding(IslandBuilding obj)
        {
            Destroy(obj.gameObject);
        }

        public void ShowCanUpgradeState()
        {
            ShowCanUpgrade(CanUpgradeStructure());
        }

        /// <summary>
        /// The indicator is instantiated once and then only toggled; a random start time within the
        /// animation clip keeps indicators on different buildings out of step.
        /// </summary>
        private void ShowCanUpgrade(bool state)
        {
            if (CanUpgradeParent == null)
            {
                return;
            }

            if (state)
            {
                if (m_CanUpgrade == null)
                {
                    m_CanUpgrade = Instantiate(IslandUIManager.Instance.CanUpgradeStructurePrefab);
                    m_CanUpgrade.transform.parent = CanUpgradeParent.transform;
                    m_CanUpgrade.transform.localScale = Vector3.one;
                    m_CanUpgrade.transform.localPosition = Vector3.zero;
                    m_CanUpgrade.GetComponent<Animation>()[m_CanUpgrade.GetComponent<Animation>().clip.name].time = UnityEngine.Random.Range(0, m_CanUpgrade.GetComponent<Animation>().clip.length);
                }
                else
                {
                    m_CanUpgrade.gameObject.SetActive(true);
                }
            }
            else
            {
                if (m_CanUpgrade != null)
                {
                    m_CanUpgrade.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Any active tutorial, construction in progress, port level above the current port,
        /// missing next grade or damage blocks the indicator. Otherwise the upgrade cost is
        /// compared with the balance of CurResourceType; e.g. Gold, UpgradeCost 500 and 499 gold
        /// gives false, 500 gold gives true. Resource types without a case leave the result true.
        /// </summary>
        private bool CanUpgradeStructure()
        {
            if (TutorialManager.Instance != null)
            {
                return false;
            }

            if (m_buildingIsConstructing)
            {
                return false;
            }

            if (PortLvl > Port.Instance.CurLevel)
            {
                return false;
            }

            if (!NextGrade)
            {
                return false;
            }

            if (BuildingIsDamaged)
            {
                return false;
            }

            bool state = true;

            switch (CurResourceType)
            {
                case ResourceTypes.Gold:
                    if (UpgradeCost > GameSettings.Instance.Player.PlayerResources.Gold)
                    {
                        state = false;
                    }

                    break;

                case ResourceTypes.Crystals:
                    if (UpgradeCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                    {
                        state = false;
                    }

                    break;

                case ResourceTypes.Rum:
                    if (UpgradeCost > GameSettings.Instance.Player.PlayerResources.Rum)
                    {
                        state = false;
                    }

                    break;
            }

            return state;
        }

        /// <summary>
        /// Counts footprint cells of the type this building needs: None or UnitPlacement on water,
        /// Hill on the beach, Build on land. The count must equal Delta.Count + 1, so a footprint
        /// clipped at the map edge always fails; e.g. three offsets need four cells, but only three
        /// exist if one offset leaves the map.
        /// </summary>
        public bool CheckPointsToPlace(List<Point> pointList)
        {
            int points = 0;
            if (BuildingOnWater)
            {
                for (int i = 0; i < pointList.Count; i++)
                {
                    if (MapManager.Instance.GetCellObstacleType(pointList[i]) == ObstacleType.None || MapManager.Instance.GetCellObstacleType(pointList[i]) == ObstacleType.UnitPlacement)
                    {
                        points++;
                    }
                }
            }
            else if (BuildingOnBeach)
            {
                for (int i = 0; i < pointList.Count; i++)
                {
                    if (MapManager.Instance.GetCellObstacleType(pointList[i]) == ObstacleType.Hill)
                    {
                        points++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < pointList.Count; i++)
                {
                    if (MapManager.Instance.GetCellObstacleType(pointList[i]) == ObstacleType.Build)
                    {
                        points++;
                    }
                }
            }

            if (points == Delta.Count + 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Commits a move after the player drops the building. If the cell changed and every
        /// footprint cell is free, RequestPlaceStructure is sent and PlaceStructureReceived
        /// finishes the move; otherwise the building snaps back to m_prevSetPoint and is
        /// reselected. Dropping on the same cell just reselects. Land and beach buildings both
        /// count Build cells here.
        /// </summary>
        public void SetBuilding()
        {
            MapPosition = MapManager.Instance.GetCellIndexByPosition(transform.position);

            if (MapPosition != m_prevSetPoint)
            {
                m_pointsOfBuilding = GetBuildingPointsList(MapPosition);
                int pointOfBuilding = 0;

                if (!BuildingOnWater)
                {
                    for (int i = 0; i < m_pointsOfBuilding.Count; i++)
                    {
                        if (MapManager.Instance.GetCellObstacleType(m_pointsOfBuilding[i]) == ObstacleType.Build)
                        {
                            pointOfBuilding++;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_pointsOfBuilding.Count; i++)
                    {
                        if (MapManager.Instance.GetCellObstacleType(m_pointsOfBuilding[i]) == ObstacleType.None || MapManager.Instance.GetCellObstacleType(m_pointsOfBuilding[i]) == ObstacleType.UnitPlacement)
                        {
                            pointOfBuilding++;
                        }
                    }
                }

                if (pointOfBuilding == Delta.Count + 1)
                {
                    OnConstructionMove(MapPosition);
                }
                else
                {
                    PlaceBuildingOnPosition(m_prevSetPoint);
                    IslandManager.Instance.ShowBuildingPlaceEffect();
                    SelectBuilding();
                    FinishMoving();
                }
            }
            else
            {
                IslandManager.Instance.ShowBuildingPlaceEffect();
                IslandManager.Instance.Move = false;
                SelectBuilding();
                FinishMoving();
            }

            if (!BuildingOnWater)
            {
                AudioManager.Instance.Play(AudioManager.Instance.BuildingIslandPlaceSound);
            }
            else
            {
                AudioManager.Instance.Play(AudioManager.Instance.BuildingWaterPlaceSound);
            }
        }

        /// <summary>
        /// Marks the footprint Hill on the given map, skipping cells outside that map's size.
        /// </summary>
        public void SetToMap(MapManager mapManager)
        {
            List<Point> pList = GetBuildingPointsList(MapPosition);

            for (int i = 0; i < pList.Count; i++)
            {
                if (pList[i].X >= 0 && pList[i].Y >= 0 && pList[i].X < mapManager.MapSizeX && pList[i].Y < mapManager.MapSizeY)
                {
                    mapManager.SetCellObstacleType(pList[i], ObstacleType.Hill);
                }
            }
        }

        /// <summary>
        /// Used while a new building is dragged. When the spot is invalid the building snaps back;
        /// PlaceBuildingOnPosition then sets MapPosition to m_prevSetPoint, so the markers redraw
        /// there and m_prevSetPoint keeps its value. The comparison is against the footprint's own
        /// length, not Delta.Count + 1.
        /// </summary>
        public void SetNewBuilding()
        {
            MapPosition = MapManager.Instance.GetCellIndexByPosition(transform.position);

            if (MapPosition != m_prevSetPoint)
            {
                m_pointsOfBuilding = GetBuildingPointsList(MapPosition);
                int pointOfBuilding = 0;

                if (!BuildingOnWater)
                {
                    for (int i = 0; i < m_pointsOfBuilding.Count; i++)
                    {
                        if (MapManager.Instance.GetCellObstacleType(m_pointsOfBuilding[i]) == ObstacleType.Build)
                        {
                            pointOfBuilding++;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_pointsOfBuilding.Count; i++)
                    {
                        if (MapManager.Instance.GetCellObstacleType(m_pointsOfBuilding[i]) == ObstacleType.None || MapManager.Instance.GetCellObstacleType(m_pointsOfBuilding[i]) == ObstacleType.UnitPlacement)
                        {
                            pointOfBuilding++;
                        }
                    }
                }

                if (pointOfBuilding != m_pointsOfBuilding.Count)
                {
                    PlaceBuildingOnPosition(m_prevSetPoint);
                    IslandManager.Instance.ShowBuildingPlaceEffect();
                }

                SelfSelection(MapPosition);
                m_prevSetPoint = MapPosition;
            }
            
            if (!BuildingOnWater)
            {
                AudioManager.Instance.Play(AudioManager.Instance.BuildingIslandPlaceSound);
            }
            else
            {
                AudioManager.Instance.Play(AudioManager.Instance.BuildingWaterPlaceSound);
            }
        }

        /// <summary>
        /// Called as the building is dragged: records the current cell and redraws the footprint
        /// markers and the OK button state for it.
        /// </summary>
        public virtual void CheckPositionOnMoveBuilding()
        {
            Point newPoint = MapManager.Instance.GetCellIndexByPosition(transform.position);

            if (m_prevPoint == Point.Unspecified)
            {
                m_prevPoint = newPoint;
            }
            else
            {
                if (newPoint != m_prevPoint)
                {
                    m_prevPoint = newPoint;
                }
            }

            SelfSelection(newPoint);
        }

        /// <summary>
        /// Snaps the building to cell p and recomputes its footprint. Saved coordinates in
        /// PlayerBuildings are written only for a building that is not new and whose cell differs
        /// from the one recorded on the first call. For a building that is not new the footprint is
        /// marked Hill and move mode ends; a new building leaves tiles alone until the server
        /// accepts it.
        /// </summary>
        protected virtual void PlaceBuildingOnPosition(Point p)
        {
            if (!BuildingOnWater && !BuildingOnBeach)
            {
                transform.position = MapManager.Instance.GetPositionByCellIndex(p, m_PlaceHeight);
            }
            else
            {
                transform.position = MapManager.Instance.GetPositionByCellIndex(p);
            }

            MapPosition = p;

            if (m_lastPoint == Point.Unspecified)
            {
                m_lastPoint = MapPosition;
            }
            else
            {
                if (m_lastPoint != MapPosition && !BuildingIsNew)
                {
                    GameSettings.Instance.Player.PlayerBuildings[CurID].PointX = MapPosition.X;
                    GameSettings.Instance.Player.PlayerBuildings[CurID].PointY = MapPosition.Y;
                }
            }

            m_pointsOfBuilding = GetBuildingPointsList(p);

            if (!BuildingIsNew)
            {
                SetTileType(ObstacleType.Hill);
                IslandManager.Instance.Move = false;
            }
        }

        /// <summary>
        /// Land buildings set every footprint cell to the given type. Water buildings do the same
        /// unless onWaterBuilding is true, in which case cells on the unit-placement list go back
        /// to UnitPlacement.
        /// </summary>
        private void SetTileType(ObstacleType type, bool onWaterBuilding = false)
        {
            foreach (Point p in m_pointsOfBuilding)
            {
                if (!BuildingOnWater)
                {
                    MapManager.Instance.SetCellObstacleType(p, type);
                }
                else
                {
                    if (onWaterBuilding)
                    {
                        if (IslandManager.Instance.UnitPlacementPointList.Contains(p))
                        {
                            MapManager.Instance.SetCellObstacleType(p, ObstacleType.UnitPlacement);
                        }
                        else
                        {
                            MapManager.Instance.SetCellObstacleType(p, type);
                        }
                    }
                    else
                    {
                        MapManager.Instance.SetCellObstacleType(p, type);
                    }
                }
            }
        }
        #endregion PRIVATE

        #region BUILDING_POINTS
        /// <summary>
        /// The anchor comes first and is not range-checked. Each offset is added to the anchor, and
        /// when the anchor column is odd and the target column even, Y gains 1 to follow the hex
        /// offset rows. Example: anchor (3,4) with offset (1,0) gives (4,5), while anchor (2,4)
        /// with the same offset gives (3,4). Cells outside the map are dropped, so the list can be
        /// shorter than Delta.Count + 1.
        /// </summary>
        public List<Point> GetBuildingPointsList(Point point)
        {
            Point newP = Point.Unspecified;
            List<Point> plist = new List<Point>();
            plist.Add(point);
            for (int i = 0; i < Delta.Count; i++)
            {
                newP = new Point(plist[0].X + Delta[i].X, plist[0].Y + Delta[i].Y);

                if (plist[0].X % 2 != 0 && newP.X % 2 == 0)
                {
                    newP.Y = newP.Y + 1;
                }

                if (newP.X >= 0 && newP.X < MapManager.Instance.MapSizeX && newP.Y >= 0 && newP.Y < MapManager.Instance.MapSizeY)
                {
                    plist.Add(newP);
                }
            }

            return plist;
        }
        #endregion BUILDING_POINTS

        #region SELECTION
        /// <summary>
        /// Static buildings get no marker; the marker joins m_seletcionHex so ClearSelfSelection
        /// removes it.
        /// </summary>
        public void ShowArrows(Point p)
        {
            if (!IsStaticBuilding)
            {
                Vector3 pos = Vector3.one;
                if (BuildingOnWater)
                {
                    pos = MapManager.Instance.GetPositionByCellIndex(p);
                }
                else
                {
                    pos = MapManager.Instance.GetPositionByCellIndex(p, m_PlaceHeight);
                }
                m_seletcionHex.Add(Instantiate(InputManager.Instance.HexManager.selectionHexPrefab[(int)ArrowType], pos, Quaternion.identity));
            }
        }

        public virtual void ShowGrid()
        {
            ShowSelection(MapManager.Instance.GetCellIndexByPosition(transform.position));
        }

        /// <summary>
        /// The grid appears for a selected movable building, or for a new building when no other
        /// new building has claimed NewMovedBuilding. Water buildings show None and UnitPlacement
        /// cells at ObjectsHeight; land buildings show Build cells at m_PlaceHeight.
        /// </summary>
        protected virtual void ShowSelection(Point p)
        {
            if (m_seletcionHex.Count > 0)
            {
                ClearSelfSelection();
            }

            if ((Selected && !IsStaticBuilding) || (BuildingIsNew && IslandManager.Instance.NewMovedBuilding == null))
            {
                if (BuildingIsNew)
                {
                    IslandManager.Instance.NewMovedBuilding = this;
                }

                MapManager.Instance.ClearGrid();

                if (BuildingOnWater)
                {
                    MapManager.Instance.ShowGrid(MapManager.Instance.ObjectsHeight, ObstacleType.None, ObstacleType.UnitPlacement);
                }
                else
                {
                    MapManager.Instance.ShowGrid(m_PlaceHeight, ObstacleType.Build);
                }
            }
        }

        /// <summary>
        /// Recomputes the footprint at p and redraws markers: a valid spot uses HexType.Select and
        /// enables OK on a new building's place menu, an invalid one uses HexType.CanAttack and
        /// disables OK. Static buildings update only the OK button.
        /// </summary>
        public virtual void SelfSelection(Point p)
        {
            ClearSelfSelection();
            m_pointsOfBuilding = GetBuildingPointsList(p);
            bool canPlace = CheckPointsToPlace(m_pointsOfBuilding);

            if (canPlace)
            {
                if (BuildingIsNew)
                {
                    UpdatePlaceMenuState(true);
                }

                if (!IsStaticBuilding)
                {
                    if (BuildingOnWater)
                    {
                        ShowSelfSelection(p, HexType.Select, true);
                    }
                    else
                    {
                        ShowSelfSelection(p, HexType.Select);
                    }
                }
            }
            else
            {
                if (BuildingIsNew)
                {
                    UpdatePlaceMenuState(false);
                }

                if (!IsStaticBuilding)
                {
                    if (BuildingOnWater)
                    {
                        ShowSelfSelection(p, HexType.CanAttack, true);
                    }
                    else
                    {
                        ShowSelfSelection(p, HexType.CanAttack);
                    }
                }
            }
        }

        /// <summary>
        /// One marker per footprint cell at the height for land or water, plus the ArrowType marker
        /// on the anchor p.
        /// </summary>
        private void ShowSelfSelection(Point p, HexType type, bool onWaterBuilding = false)
        {
            Vector3 pos = Vector3.zero;
            foreach (Point point in m_pointsOfBuilding)
            {
                if (BuildingOnWater)
                {
                    pos = MapManager.Instance.GetPositionByCellIndex(point);
                }
                else
                {
                    pos = MapManager.Instance.GetPositionByCellIndex(point, m_PlaceHeight);
                }

                m_seletcionHex.Add(Instantiate(InputManager.Instance.HexManager.selectionHexPrefab[(int)type], pos, Quaternion.identity));
            }

            if (BuildingOnWater)
            {
                pos = MapManager.Instance.GetPositionByCellIndex(p);
            }
            else
            {
                pos = MapManager.Instance.GetPositionByCellIndex(p, m_PlaceHeight);
            }

            m_seletcionHex.Add(Instantiate(InputManager.Instance.HexManager.selectionHexPrefab[(int)ArrowType], pos, Quaternion.identity));
        }

        public void ClearSelection()
        {
            ClearSelfSelection();
            MapManager.Instance.ClearGrid();
        }

        protected virtual void ClearRadiusSelection()
        {

        }

        private void ClearSelfSelection()
        {
            foreach (GameObject hex in m_seletcionHex)
            {
                Destroy(hex);
            }

            m_seletcionHex.Clear();
        }
        #endregion SELECTION

        #region STAT_EFFECTS
        /// <summary>
        /// Created at most once per instance and parented to the building, so it is destroyed along
        /// with it.
        /// </summary>
        public void ShowFireWork()
        {
            if (m_FireWork == null)
            {
                m_FireWork = Instantiate(PrefabsLibrary.Instance.ConstructionCompleteEffect, BuildingMeshRenderer.transform.position, Quaternion.identity) as GameObject;
                m_FireWork.transform.parent = gameObject.transform;
            }
        }

        /// <summary>
        /// A new effect object is created on every call, turned to match the mesh's yaw.
        /// </summary>
        public void ShowHightLight()
        {
            if (IsStaticBuilding || ConstructionComplete == null)
                return;

            GameObject tmp = Instantiate(ConstructionComplete, BuildingMeshRenderer.transform.position, Quaternion.identity) as GameObject;
            tmp.transform.parent = gameObject.transform;
            tmp.transform.localEulerAngles = new Vector3(0, BuildingMeshRenderer.gameObject.transform.localEulerAngles.y, 0);
        }

        /// <summary>
        /// Loads the prefab from the building's resource folder under Scaffolding/ScaffoldingName
        /// only when none exists. It is reparented and realigned on every call because
        /// BuidingComplete passes a detached scaffold to the replacement building.
        /// </summary>
        public void ShowScaffolding()
        {
            if (ScaffoldingName.Equals(string.Empty))
            {
                return;
            }

            if (m_Scaffolding == null)
            {
                m_Scaffolding = Instantiate(Resources.Load(string.Format("{0}/Scaffolding/{1}", PrefabsLibrary.GetBuildingHomePath(CurBuildingClass, CurBuildingType.ToString()), ScaffoldingName)), BuildingMeshRenderer.transform.position, Quaternion.identity) as GameObject;
            }

            m_Scaffolding.transform.parent = gameObject.transform;
            m_Scaffolding.transform.position = BuildingMeshRenderer.transform.position;
            m_Scaffolding.transform.localEulerAngles = new Vector3(0, BuildingMeshRenderer.gameObject.transform.localEulerAngles.y, 0);
            m_Scaffolding.GetComponent<Animation>().Play("Scaffolding up");
        }

        /// <summary>
        /// Reads the mesh renderer again because this path can run without OnAwake having been
        /// called.
        /// </summary>
        public void ShowScaffoldingOnAttack()
        {
            m_meshRenderer = this.GetComponentInChildren<MeshRenderer>();
            ShowScaffolding();
            ShowRepairAnimationOnAttack();
        }

        /// <summary>
        /// If no scaffolding exists one is created just so the "Scaffolding down" animation can
        /// play.
        /// </summary>
        public void HideScaffolding()
        {
            if (ScaffoldingName.Equals(string.Empty))
            {
                return;
            }

            if (m_Scaffolding == null)
            {
                m_Scaffolding = Instantiate(Resources.Load(string.Format("{0}/Scaffolding/{1}", PrefabsLibrary.GetBuildingHomePath(CurBuildingClass, CurBuildingType.ToString()), ScaffoldingName)), BuildingMeshRenderer.transform.position, Quaternion.identity) as GameObject;
                m_Scaffolding.transform.parent = gameObject.transform;
                m_Scaffolding.transform.localEulerAngles = new Vector3(0, BuildingMeshRenderer.gameObject.transform.localEulerAngles.y, 0);
            }

            m_Scaffolding.GetComponent<Animation>().Play("Scaffolding down");
        }

        /// <summary>
        /// The animation object is not stored, so nothing in this class removes it later.
        /// </summary>
        private void ShowRepairAnimationOnAttack()
        {
            GameObject anim = Instantiate(PrefabsLibrary.Instance.BuildingRepairingAnimationPrefab);
            anim.transform.parent = LabelParent.transform;
            anim.transform.localPosition = new Vector3(0f, DeltaPosition, 0f);
            anim.transform.localScale = new Vector3(300f, 300f, 300f);
            anim.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }

        /// <summary>
        /// Returns null here; ShowDamagedStatus and ShowRepairingEffect use the result, so a type
        /// that can reach zero health needs an override that returns an object.
        /// </summary>
        public virtual GameObject ShowDebris()
        {
            return null;
        }

        /// <summary>
        /// Marks the building damaged and adds a health bar; at zero or less health it swaps the
        /// model for debris parented to the building.
        /// </summary>
        public void ShowDamagedStatus(int curHealth, int health)
        {
            m_buildingIsDamaged = true;
            m_CurHealth = curHealth;
            GameObject healthBar = Instantiate(IslandManager.Instance.StructureHealthBarPrefab);
            m_RepairingHealthBar = healthBar.GetComponent<HealthBarController>();
            m_RepairingHealthBar.InitHealthBar(LabelParent.gameObject);
            m_RepairingHealthBar.SetHealth(curHealth, health);

            if (curHealth <= 0)
            {
                m_RepairingDebris = ShowDebris();
                m_RepairingDebris.transform.parent = transform;
                m_meshRenderer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Flags repairing and constructing so the menu offers only the repair speed-up, then
        /// counts down leftTime; curTime is the elapsed offset for the bar. When the countdown
        /// ends, StructureRepairTotalTimeElapsed asks the server for repair status.
        /// </summary>
        public virtual void RepairBuilding(int leftTime, int totalTime, int curTime)
        {
            BuildingIsRepairing = true;
            BuildingIsConstructing = true;
            UnselectBuilding();

            if (leftTime > 0)
            {
                StartTimer(leftTime, totalTime, curTime, StructureRepairTotalTimeElapsed);
            }
            else
            {
                Debug.LogError("Call repair function");
            }
        }

        /// <summary>
        /// Writes the new health into saved data under id, tears down the timer, bar, health bar
        /// and debris, shows the model again and clears all repair and damage flags. Callers find
        /// the building by that same id in BuildingsInScene.
        /// </summary>
        public virtual void RepairComplete(int id, int currentHealth)
        {
            GameSettings.Instance.Player.PlayerBuildings[id].CurrentHealth = currentHealth;
            ResetTimer();

            if (m_progressBar != null)
            {
                Destroy(m_progressBar.gameObject);
            }

            if (m_RepairingHealthBar != null)
            {
                Destroy(m_RepairingHealthBar.gameObject);
            }

            if (m_RepairingDebris != null)
            {
                Destroy(m_RepairingDebris);
            }

            if ((m_meshRenderer.gameObject.activeSelf == false))
            {
                m_meshRenderer.gameObject.SetActive(true);
            }

            BuildingIsRepairing = false;
            BuildingIsConstructing = false;
            m_buildingIsDamaged = false;
            UnselectBuilding();
            ShowFireWork();
            ShowHightLight();
            AudioManager.Instance.Play(AudioManager.Instance.BuildingUpgradeFinishSound);
      
        }

        /// <summary>
        /// Base structures cost nothing to repair; RepairAllBuildingsHandler sums this across
        /// buildings of one type.
        /// </summary>
        public virtual int GetRepairCost()
        {
            return 0;
        }

        /// <summary>
        /// Base value 0; when the summed time across buildings stays 0, repair-all is priced in
        /// gold instead of crystals.
        /// </summary>
        public virtual int GetRepairTime(int healthFromData = -1)
        {
            return 0;
        }

        /// <summary>
        /// Hides the model behind debris, a health bar and scaffolding, and hands control to a new
        /// StructureRepairingManager, which calls EndRepairingAnimation back when done.
        /// </summary>
        public void ShowRepairingEffect(StructureRepairingManager.RepairingDelegateWhenConstruction onRepairingEndWhenConstruction, BuildingData buildingData)
        {
            GameObject deb = ShowDebris();
            m_meshRenderer.gameObject.SetActive(false);
            GameObject healthBar = Instantiate(IslandManager.Instance.StructureHealthBarPrefab);
            HealthBarController hb = healthBar.GetComponent<HealthBarController>();
            hb.InitHealthBar(LabelParent.gameObject);
            ShowScaffolding();
            gameObject.AddComponent<StructureRepairingManager>().InitRepair(deb, hb, 10, 100, EndRepairingAnimation, onRepairingEndWhenConstruction, this, buildingData);
        }

        /// <summary>
        /// Undoes ShowRepairingEffect; clearing the flag lets timer_OnTotalTimeElapsed send
        /// completion requests directly again.
        /// </summary>
        private void EndRepairingAnimation()
        {
            m_meshRenderer.gameObject.SetActive(true);
            BuildingIsShowingRepairingAnimation = false;
            HideScaffolding();
        }

        #endregion STAT_EFFECTS

        #region MENU_ITEM_EVENTS
        protected virtual BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade window = IslandWindowsManager.Instance.ShowBuildingUpgradeWindow() as BuildingUpgrade;

            return window;
        }

        /// <summary>
        /// Null makes ShowBuildingInfo use the window's plain form.
        /// </summary>
        protected virtual BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            return null;
        }

        protected virtual BuildingInfo.InfoParams GetInfoParamsOnShowIsland(BuildingInfo info)
        {
            return GetInfoParams(info);
        }

        protected virtual void ShowBuildingInfo()
        {
            BuildingInfo info = IslandWindowsManager.Instance.ShowBuildingInfoWindow(IslandUIManager.Instance.cam.gameObject) as BuildingInfo;
            BuildingInfo.InfoParams params_i = GetInfoParams(info);
            ShowBuildingInfo(info, params_i);
        }

        private void ShowBuildingInfoOnShowIsland()
        {
            BuildingInfo info = IslandWindowsManager.Instance.ShowBuildingInfoWindow(PlayerIslandManager.Instance.UICamera.gameObject) as BuildingInfo;
            BuildingInfo.InfoParams params_i = GetInfoParamsOnShowIsland(info);
            ShowBuildingInfo(info, params_i);
        }

        /// <summary>
        /// With parameters, the window gets the info type and current and maximum values; without,
        /// only the building.
        /// </summary>
        protected void ShowBuildingInfo(BuildingInfo wnd, BuildingInfo.InfoParams params_)
        {
            if (params_ != null)
            {
                wnd.ShowBuildingInfo(this, params_.InfoType, params_.Info, params_.InfoMax);
            }
            else
            {
                wnd.ShowBuildingInfo(this);
            }

            wnd.Show();
        }

        /// <summary>
        /// Derived types may return null from ShowUpgradeInfo, in which case nothing is shown.
        /// </summary>
        private void ClickUpgradeInfo(object sender)
        {
            BuildingUpgrade upgradeInfo = ShowUpgradeInfo(sender);

            if (upgradeInfo != null)
            {
                upgradeInfo.Show();
            }
        }

        private void ClickBuildingInfo(object sender)
        {
            ShowBuildingInfo();
        }

        private void ClickBuildingInfoOnShowIsland(object sender)
        {
            ShowBuildingInfoOnShowIsland();
        }

        public virtual void UpdateCollectResourceButton()
        {

        }

        public virtual void GetResourceState()
        {

        }

        protected virtual void CalculateStates()
        {
            if (StateList.Count == 0)
            {
                return;
            }
        }

        /// <summary>
        /// The confirm screen carries CancelConstructionStructureReceived as the callback for the
        /// server's reply.
        /// </summary>
        private void ShowCancellConstructionStructureScreen(object sender)
        {
            IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
            confirm.CancelConstruction(CancelConstructionStructureReceived, CurID);
            confirm.Show();
        }

        protected void ShowSellConstructionScreen(object sender)
        {
            IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
            confirm.SellConstruction(SellStructureReceived, CurID);
            confirm.Show();
        }

        /// <summary>
        /// Re-enables menu actions once a confirm screen is closed, cancelled or disabled.
        /// </summary>
        private void OnConfirmClose(object sender)
        {
            m_CanClickOnMenuIcon = true;
        }
        #endregion MENU_ITEM_EVENTS

        #region
        /// <summary>
        /// Only PiratePort, Villa, RumFactory and Shipyard report achievement progress, each with
        /// the building's level; other types are ignored.
        /// </summary>
        private void CalculateAchivements(IslandBuilding building)
        {
            switch (building.CurBuildingType)
            {
                case StructureTypes.PiratePort:
                    AchivementData.SetProgressToAchivement(AchivementTypes.Progressive, building.CurLevel);
                    break;
                case StructureTypes.Villa:
                    AchivementData.SetProgressToAchivement(AchivementTypes.Entrepreneur, building.CurLevel);
                    break;
                case StructureTypes.RumFactory:
                    AchivementData.SetProgressToAchivement(AchivementTypes.Manufacturer, building.CurLevel);
                    break;
                case StructureTypes.Shipyard:
                    AchivementData.SetProgressToAchivement(AchivementTypes.Researcher, building.CurLevel);
                    break;
            }
        }

        /// <summary>
        /// Empty hooks below are overridden per structure type; the base class calls them at the
        /// matching points in placement, construction, moving and upgrade.
        /// </summary>
        public virtual void CreatePirates()
        {
        }

        protected virtual void StartConstructing()
        {
        }

        protected virtual void FinishConstructing()
        {
        }

        public virtual void StartMoving()
        {
        }

        protected virtual void FinishMoving()
        {
        }

        /// <summary>
        /// Base returns null; BuidingComplete passes the result to the replacement building's
        /// SetPirates.
        /// </summary>
        protected virtual List<IslandPirateController> GetPirates()
        {
            return null;
        }

        public virtual void SetPirates(List<IslandPirateController> pirateList)
        {
        }
        #endregion

        #region SFS_EVENTS
        /// <summary>
        /// Ignored while a request is pending, or for a buoy while Buoy.CanBuildBuoy is false.
        /// Clicks stay disabled until the reply arrives, and the request carries the current cell
        /// and CurResourceType.
        /// </summary>
        private void OnApplyBuilding(object sender)
        {
            if (!m_CanClickOnMenuIcon)
            {
                return;
            }

            if (CurBuildingType == StructureTypes.Buoy && !Buoy.CanBuildBuoy)
            {
                return;
            }

            if (m_CanClickOnMenuIcon)
            {
                m_CanClickOnMenuIcon = false;
            }

            GameSettings.Instance.Player.RequestBuildStructure(BuildStrucutreReceived, CurBuildingType, MapManager.Instance.GetCellIndexByPosition(transform.position), CurResourceType);
        }

        /// <summary>
        /// The crystal price is converted from the timer's CurTime truncated to whole seconds;
        /// clicks reopen when the confirm screen closes in any way.
        /// </summary>
        private void OnFinishConstructionStructure(object sender)
        {
            if (!m_CanClickOnMenuIcon)
            {
                return;
            }

            if (m_CanClickOnMenuIcon)
            {
                m_CanClickOnMenuIcon = false;
            }

            IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
            confirm.SpeedUpConstructionStructure(CurrencyConverter.ConvertTimeToCrystals((int)m_timer.CurTime), CurID);
            confirm.OnOkPress += OnConfirmClose;
            confirm.OnCancelPress += OnConfirmClose;
            confirm.OnWindowDisabled += OnConfirmClose;
            confirm.Show();
        }

        /// <summary>
        /// The server decides whether the structure is finished; ConstructionStructureReceived
        /// applies the answer.
        /// </summary>
        private void OnConstarctionStructureComplete()
        {
            GameSettings.Instance.Player.RequestConstarctionStructure(ConstructionStructureReceived, CurID);
        }

        private void OnConstructionMove(Point p)
        {
            GameSettings.Instance.Player.RequestPlaceStructure(PlaceStructureReceived, CurID, p);       
        }

        /// <summary>
        /// The window opens even when gold is short; the OK text turns red and the shortfall is
        /// handled by the OK handler.
        /// </summary>
        private void RepairBuildingHandler(object sender)
        {
            int cost = GetRepairCost();
            InformationWindowOkClose confirm;
            confirm = IslandWindowsManager.Instance.ShowRepairStructureWindow(LocalizationManager.GetText("RepairStructureTitle"), string.Format(LocalizationManager.GetText("RepairStructureText"), LocalizationManager.GetText(CurBuildingClass.ToString() + CurBuildingType.ToString())), cost.ToString(), ResourceTypes.Gold, RepairBuildingInfoWindowOKHandler, RepairBuildingInfoWindowCloseHandler);
            if (GameSettings.Instance.Player.PlayerResources.Gold < cost)
            {
                confirm.ButtonOkText.color = Color.red;
            }
        }

        /// <summary>
        /// When gold is short the player is offered crystals instead, at least 1 even if the
        /// conversion yields 0; otherwise repair is requested with gold.
        /// </summary>
        private void RepairBuildingInfoWindowOKHandler(object sender)
        {
            int cost = GetRepairCost();
            if (GameSettings.Instance.Player.PlayerResources.Gold < cost)
            {
                IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
                confirm.RepairStructure(Mathf.Max(CurrencyConverter.ConvertGoldToCrystals(cost), 1), cost, CurID, RepairBuildingReceived);
                confirm.OnCancelPress += OnConfirmClose;
                confirm.OnWindowDisabled += OnConfirmClose;
                confirm.Show();
            }
            else
            {
                GameSettings.Instance.Player.RequestRepairStructure(RepairBuildingReceived, CurID, ResourceTypes.Gold);
            }
        }

        private void RepairBuildingInfoWindowCloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Same debounce and crystal pricing as the construction speed-up, but for the repair
        /// countdown.
        /// </summary>
        private void OnSpeedUpRepairingStructure(object sender)
        {
            if (!m_CanClickOnMenuIcon)
            {
                return;
            }

            if (m_CanClickOnMenuIcon)
            {
                m_CanClickOnMenuIcon = false;
            }

            IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
            confirm.SpeedUpRepairingStructure(CurrencyConverter.ConvertTimeToCrystals((int)m_timer.CurTime), CurID);
            confirm.OnOkPress += OnConfirmClose;
            confirm.OnCancelPress += OnConfirmClose;
            confirm.OnWindowDisabled += OnConfirmClose;
            confirm.Show();
        }

        private void StructureRepairTotalTimeElapsed(Timer sender)
        {
            GameSettings.Instance.Player.RequestRepairingStructures(RepairingStructuresReceived);
        }

        /// <summary>
        /// Sums cost and time over every building of this type in the scene, without filtering on
        /// damage. If any time remains the price is converted to crystals (gold cost plus time,
        /// each converted) and shown as free when 0; otherwise it stays in gold. Totals and
        /// currency are stored for the OK handler and the reply.
        /// </summary>
        private void RepairAllBuildingsHandler(object sender)
        {
            int cost = 0;
            m_TotalRepairTime = 0;
            m_TotalRepairCost = 0;

            foreach (IslandBuilding building in IslandManager.Instance.BuildingsInScene.Values)
            {
                if (building.CurBuildingType == CurBuildingType)
                {
                    m_TotalRepairCost += building.GetRepairCost();
                    m_TotalRepairTime += building.GetRepairTime();
                }
            }
            cost = m_TotalRepairCost;

            if (m_TotalRepairTime > 0)
            {
                m_TotalRepairCost = cost = CurrencyConverter.ConvertGoldToCrystals(m_TotalRepairCost) + CurrencyConverter.ConvertTimeToCrystals(m_TotalRepairTime);
                repairRes = ResourceTypes.Crystals;
                string repairText = (CurBuildingType == StructureTypes.Buoy) ? "RepairAllStructuresBuoys" : "RepairAllStructuresTextBombs";
                InformationWindowOkClose confirm;
                confirm = IslandWindowsManager.Instance.ShowRepairStructureWindow(LocalizationManager.GetText("RepairAllStructuresTitle"), LocalizationManager.GetText(repairText), cost > 0 ? cost.ToString() : LocalizationManager.GetText("FreeTitle"), repairRes, RepairAllBuildingsInfoWindowOKHandler, RepaiAllBuildingsInfoWindowCloseHandler);
                if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < cost)
                {
                    confirm.ButtonOkText.color = Color.red;
                }
            }
            else
            {
                repairRes = ResourceTypes.Gold;
                string repairText = (CurBuildingType == StructureTypes.Buoy) ? "RepairAllStructuresBuoys" : "RepairAllStructuresTextBombs";
                InformationWindowOkClose confirm;
                confirm = IslandWindowsManager.Instance.ShowRepairStructureWindow(LocalizationManager.GetText("RepairAllStructuresTitle"), LocalizationManager.GetText(repairText), cost.ToString(), ResourceTypes.Gold, RepairAllBuildingsInfoWindowOKHandler, RepaiAllBuildingsInfoWindowCloseHandler);
                if (GameSettings.Instance.Player.PlayerResources.Gold < cost)
                {
                    confirm.ButtonOkText.color = Color.red;
                }
            }
        }

        /// <summary>
        /// Crystals short opens the shop window; gold short offers the crystal equivalent (at least
        /// 1); otherwise the repair-all request is sent in the chosen currency.
        /// </summary>
        private void RepairAllBuildingsInfoWindowOKHandler(object sender)
        {
            if (repairRes == ResourceTypes.Crystals)
            {
                if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_TotalRepairCost)
                {
                    IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                    m_CanClickOnMenuIcon = true;
                }
                else
                {
                    GameSettings.Instance.Player.RequestRepairAllStructures(RepairAllBuildingsReceived, CurBuildingType, repairRes);
                }
            }
            else if (repairRes == ResourceTypes.Gold)
            {
                if (GameSettings.Instance.Player.PlayerResources.Gold < m_TotalRepairCost)
                {
                    IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
                    confirm.RepairAllStructures(Mathf.Max(CurrencyConverter.ConvertGoldToCrystals(m_TotalRepairCost), 1), CurBuildingType, ResourceTypes.Crystals, RepairAllBuildingsReceived);
                    confirm.OnCancelPress += OnConfirmClose;
                    confirm.OnWindowDisabled += OnConfirmClose;
                    confirm.Show();
                }
                else
                {
                    GameSettings.Instance.Player.RequestRepairAllStructures(RepairAllBuildingsReceived, CurBuildingType, repairRes);
                }
            }
        }

        private void RepaiAllBuildingsInfoWindowCloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Reply to a build request. NoBuilders offers to free a builder; NoResources offers a
        /// crystal purchase for gold or rum builds, whose reply comes back to this same method, or
        /// opens the shop for crystal builds. On success the building is registered under the
        /// server id in both dictionaries before ApplyBuilding, because the countdown's completion
        /// request and the notification rely on CurID.
        /// </summary>
        private void BuildStrucutreReceived(SFSObject data)
        {
            if (!data.ContainsKey("NoBuilders"))
            {
                ResourceTypes resourceType = (ResourceTypes)data.GetInt("currency");
                if (!data.ContainsKey("NoResources"))
                {
                    if (!data.ContainsKey("buildedStructure"))
                    {
                        Debug.LogError("Error: Cant find buildedStructure");
                        return;
                    }

                    ISFSObject buildedStructure = data.GetSFSObject("buildedStructure");
                    BuildingData buildingData = new BuildingData(buildedStructure);
                    buildingData.StructureLevel = 1;
                    GameSettings.Instance.Player.PlayerBuildings.Add(buildingData.Id, buildingData);
                    IslandManager.Instance.BuildingsInScene.Add(buildingData.Id, this);
                    CurID = buildingData.Id;
                    ApplyBuilding(buildedStructure.GetInt("leftSeconds"));
                    // Read before the balances below are overwritten so the crystal spend can be
                    // reported as old minus new.
                    int oldPremiumCurrency = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                    int curPremiumCurrency = data.GetInt("playerCrystals");

                    if (data.ContainsKey("playerGold"))
                    {
                        if (resourceType == ResourceTypes.Crystals)
                        {
                            // Measured before the new balance is applied: the gold bought with
                            // crystals is BuildCost minus the gold held, e.g. 1000 minus 700 gives
                            // 300.
                            Analytics.TrackCurrencyAccrualAnalytics(BuildCost - GameSettings.Instance.Player.PlayerResources.Gold, "gold", Analytics.AccuralTypes.Purchased);
                        }

                        GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("playerGold");
                    }

                    if (data.ContainsKey("playerCrystals"))
                    {
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = curPremiumCurrency;
                    }

                    if (data.ContainsKey("playerRum"))
                    {
                        if (resourceType == ResourceTypes.Crystals)
                        {
                            Analytics.TrackCurrencyAccrualAnalytics(BuildCost - GameSettings.Instance.Player.PlayerResources.Rum, "rum", Analytics.AccuralTypes.Purchased);
                        }

                        GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("playerRum");
                    }

                    // Fires leftSeconds + 10 after the start, keyed by the building id so
                    // completion or cancellation can remove it.
                    LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.EndBuildingConstruction,
                                                         string.Empty,
                                                         LocalizationManager.GetText(string.Format("{0}{1}", IslandManager.Instance.BuildingsInScene[CurID].CurBuildingClass, CurBuildingType)),
                                                         buildedStructure.GetInt("leftSeconds") + 10,
                                                         CurID);

                    switch (IslandManager.Instance.BuildingsInScene[buildingData.Id].CurBuildingClass)
                    {
                        case StructureClass.Decorations:
                            AchivementData.AddProgressToAchivement(AchivementTypes.Decorator);

                            if (resourceType == ResourceTypes.Crystals)
                            {
                                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                     AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BuyDecoration),
                                                     (oldPremiumCurrency - curPremiumCurrency).ToString(),
                                                     curPremiumCurrency.ToString(),
                                                     ((StructureTypes)buildingData.StructureType).ToString());
                            }

                            break;
                        case StructureClass.Buildings:
                        case StructureClass.Defence:
                            if (resourceType == ResourceTypes.Crystals)
                            {
                                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                     AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BuildingConstructionBuyResource),
                                                     (oldPremiumCurrency - curPremiumCurrency).ToString(),
                                                     curPremiumCurrency.ToString(),
                                                     ((StructureTypes)buildingData.StructureType).ToString());
                            }

                            break;
                    }

                    IslandUIManager.Instance.UpdateUIResources();
                    AudioManager.Instance.Play(AudioManager.Instance.BuildingBuildStartSound);
                    IslandManager.Instance.Move = false;
                    m_CanClickOnMenuIcon = true;

                    // After a buoy is placed, another buoy placement starts automatically while
                    // the count stays below the allowed number.
                    if (buildingData.StructureType == (int)StructureTypes.Buoy && IslandManager.Instance.PossibleStructureCount[buildingData.StructureType].CurCount < StructuresBuildData.GetBuildStructureData(StructureTypes.Buoy).AvailableCount)
                    {
                        IslandManager.Instance.AddBuilding(StructureTypes.Buoy, resourceType);
                    }
                }
                else
                {
                    if (resourceType == ResourceTypes.Gold || resourceType == ResourceTypes.Rum)
                    {
                        IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
                        confirm.BuyStructureForPremiumCurrency(data.GetInt("crystalCost"), BuildCost, resourceType, BuildStrucutreReceived, CurBuildingType, MapManager.Instance.GetCellIndexByPosition(transform.position), ResourceTypes.Crystals);
                        confirm.OnCancelPress += OnConfirmClose;
                        confirm.OnWindowDisabled += OnConfirmClose;
                        confirm.Show();
                    }
                    else if (resourceType == ResourceTypes.Crystals)
                    {
                        IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                        m_CanClickOnMenuIcon = true;
                    }
                }
            }
            else
            {
                IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
                confirm.OnOkPress += OnConfirmClose;
                confirm.OnCancelPress += OnConfirmClose;
                confirm.OnWindowDisabled += OnConfirmClose;
                confirm.ReleaseBuidler(data.GetInt("finishCost"), data.GetInt("finishStructureId"));
                confirm.Show();
            }
        }

        /// <summary>
        /// resourceBuildType is parsed by enum name. A cancelled build refunds and erases the
        /// building; a cancelled upgrade refunds and restores the finished state. Only gold and rum
        /// balances are updated here, and the matching notification is cancelled in either case.
        /// </summary>
        private void CancelConstructionStructureReceived(SFSObject data)
        {
            ResourceTypes resourceType = (ResourceTypes)Enum.Parse(typeof(ResourceTypes), data.GetUtfString("resourceBuildType"));
            if (data.GetBool("buildCancel"))
            {
                switch (resourceType)
                {
                    case ResourceTypes.Gold:
                        GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("newResourceValue");
                        break;
                    case ResourceTypes.Rum:
                        GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("newResourceValue");
                        break;
                }

                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.EndBuildingConstruction, data.GetInt("structureId"));
                EraseBuilding();
            }
            else if (data.GetBool("upgradeCancel"))
            {
                switch (resourceType)
                {
                    case ResourceTypes.Gold:
                        GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("newResourceValue");
                        break;
                    case ResourceTypes.Rum:
                        GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("newResourceValue");
                        break;
                }

                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.EndBuildingUpgrading, data.GetInt("structureId"));
                ApplyBuildingWhenCancellUpgrade();
            }

            IslandUIManager.Instance.UpdateUIResources();
        }

        /// <summary>
        /// The building is erased before the new balance is applied; replies without sellSuccessful
        /// change nothing.
        /// </summary>
        private void SellStructureReceived(SFSObject data)
        {
            if (data.ContainsKey("sellSuccessful"))
            {
                ResourceTypes resourceType = (ResourceTypes)Enum.Parse(typeof(ResourceTypes), data.GetUtfString("resourceType"));
                EraseBuilding();
                switch (resourceType)
                {
                    case ResourceTypes.Gold:
                        GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("recourceCount");
                        AudioManager.Instance.Play(AudioManager.Instance.AddGoldSound);
                        break;
                    case ResourceTypes.Rum:
                        GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("recourceCount");
                        AudioManager.Instance.Play(AudioManager.Instance.AddRumSound);
                        break;
                    case ResourceTypes.Crystals:
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("recourceCount");
                        break;
                }

                IslandUIManager.Instance.UpdateUIResources();
            }
        }

        /// <summary>
        /// buildComplete and upgradeComplete both finish through BuidingComplete, the latter first
        /// storing the new level. Any other reply means time remains: the timer restarts with
        /// leftSeconds and the bar offset becomes BuildTime minus leftSeconds, e.g. 600 - 120 =
        /// 480.
        /// </summary>
        private void ConstructionStructureReceived(SFSObject data)
        {
            if (data.ContainsKey("buildComplete"))
            {
                if (CurBuildingType == StructureTypes.Buoy)
                {
                    Buoy.CanBuildBuoy = true;
                }

                BuidingComplete();
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.EndBuildingConstruction, data.GetInt("id"));
            }
            else if (data.ContainsKey("upgradeComplete"))
            {
                GameSettings.Instance.Player.PlayerBuildings[data.GetInt("id")].StructureLevel = data.GetInt("level");
                BuidingComplete();
                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.EndBuildingUpgrading, data.GetInt("id"));
            }
            else
            {
                m_timer.ResetCountdown();
                UpdateBuildTimer(data.GetInt("leftSeconds"), BuildTime, BuildTime - data.GetInt("leftSeconds"));
                Log.Info("Set timer " + data.GetInt("leftSeconds"));
            }
        }

        /// <summary>
        /// Takes the cell from the server reply, commits it as the new fallback position, places
        /// the building there and reselects it.
        /// </summary>
        private void PlaceStructureReceived(SFSObject data)
        {
                MapPosition = new Point(data.GetInt("pointX"), data.GetInt("pointY"));
                m_prevSetPoint = MapPosition;
                PlaceBuildingOnPosition(MapPosition);
                IslandManager.Instance.ShowBuildingPlaceEffect();
                SelectBuilding();
                FinishMoving();
        }

        /// <summary>
        /// For each completed entry the building is restored to the Health value stored in saved
        /// data; incomplete entries are only logged.
        /// </summary>
        private void RepairingStructuresReceived(SFSObject data)
        {
            ISFSArray repairingStructures = data.GetSFSArray("repairingData");
            if (repairingStructures != null)
            {
                foreach (SFSObject obj in repairingStructures)
                {
                    int id = obj.GetInt("structureId");

                    if (obj.ContainsKey("repairComplete"))
                    {
                        IslandManager.Instance.BuildingsInScene[id].RepairComplete(id, GameSettings.Instance.Player.PlayerBuildings[id].Health);
                    }
                    else
                    {
                        Debug.LogWarning("REPAIR NOT COMPLETE");
                    }
                }
            }
        }

        /// <summary>
        /// Same NoBuilders/NoResources scheme as the build reply. Without leftSeconds the repair is
        /// instant and completes at once; otherwise a countdown starts with leftSeconds as both
        /// remaining and total. Balances are updated from the gold and crystals keys after the
        /// analytics read the old gold.
        /// </summary>
        private void RepairBuildingReceived(SFSObject data)
        {
            if (!data.ContainsKey("NoBuilders"))
            {
                ResourceTypes resourceType = (ResourceTypes)data.GetInt("currency");
                if (!data.ContainsKey("NoResources"))
                {
                    int cost = GetRepairCost();
                    if (!data.ContainsKey("leftSeconds"))
                    {
                        RepairComplete(data.GetInt("structureId"), data.GetInt("currentHealth"));
                        IslandWindowsManager.Instance.HideAllWindows();

                        if (data.ContainsKey("gold"))
                        {
                            if (data.ContainsKey("crystals"))
                            {
                                Analytics.TrackCurrencyAccrualAnalytics(cost - GameSettings.Instance.Player.PlayerResources.Gold, "gold", Analytics.AccuralTypes.Purchased);
                            }

                            GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                        }

                        if (data.ContainsKey("crystals"))
                        {
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                        }

                        IslandUIManager.Instance.UpdateUIResources();
                    }
                    else
                    {
                        int time = data.GetInt("leftSeconds");
                        RepairBuilding(time, time, 0);
                        IslandWindowsManager.Instance.HideAllWindows();

                        if (data.ContainsKey("gold"))
                        {
                            if (data.ContainsKey("crystals"))
                            {
                                Analytics.TrackCurrencyAccrualAnalytics(cost - GameSettings.Instance.Player.PlayerResources.Gold, "gold", Analytics.AccuralTypes.Purchased);
                            }

                            GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                        }

                        if (data.ContainsKey("crystals"))
                        {
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                        }

                        IslandUIManager.Instance.UpdateUIResources();
                    }
                }
                else
                {
                    if (resourceType == ResourceTypes.Gold)
                    {
                        IslandWindowsManager.Instance.DisableAllWindows();

                        // Clears the stored confirm instance before ShowConfirmScreen so a fresh
                        // confirm screen is created over the disabled windows.
                        if (IslandConfirm.Instance != null)
                        {
                            IslandConfirm.Instance = null;
                        }
                        
                        IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
                        confirm.RepairStructure(data.GetInt("crystalsCost"), GetRepairCost(), CurID, RepairBuildingReceived);
                        confirm.OnCancelPress += OnConfirmClose;
                        confirm.OnWindowDisabled += OnConfirmClose;
                        confirm.Show();
                    }
                    else
                    {
                        IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                        m_CanClickOnMenuIcon = true;
                    }
                }
            }
            else
            {
                IslandWindowsManager.Instance.DisableAllWindows();

                if (IslandConfirm.Instance != null)
                {
                    IslandConfirm.Instance = null;
                }

                IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
                confirm.OnOkPress += OnConfirmClose;
                confirm.OnCancelPress += OnConfirmClose;
                confirm.OnWindowDisabled += OnConfirmClose;
                confirm.ReleaseBuidler(data.GetInt("finishCost"), data.GetInt("finishStructureId"));
                confirm.Show();
            }
        }

        /// <summary>
        /// repairedStructures maps building ids, as strings, to new health values; each listed
        /// building is completed with its value. The analytics read m_TotalRepairCost from the
        /// earlier RepairAllBuildingsHandler call.
        /// </summary>
        private void RepairAllBuildingsReceived(SFSObject data)
        {
            if (!data.ContainsKey("NoBuilders"))
            {
                if (!data.ContainsKey("NoResources"))
                {
                    ISFSObject repairedStructures = data.GetSFSObject("repairedStructures");
                    string[] keys = repairedStructures.GetKeys();

                    foreach (string key in keys)
                    {
                        int curKey = int.Parse(key);
                        IslandManager.Instance.BuildingsInScene[curKey].RepairComplete(curKey, repairedStructures.GetInt(key));
                    }

                    IslandWindowsManager.Instance.HideAllWindows();

                    if (IslandManager.Instance.SelectedBuilding != null)
                    {
                        IslandManager.Instance.SelectedBuilding.UnselectBuilding();
                    }
                    
                    ResourceTypes resourceType = (ResourceTypes)data.GetInt("currency");

                    if (resourceType == ResourceTypes.Crystals)
                    {
                        Analytics.TrackCurrencyAccrualAnalytics(m_TotalRepairCost - GameSettings.Instance.Player.PlayerResources.Gold, "gold", Analytics.AccuralTypes.Purchased);
                    }

                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                    GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                    IslandUIManager.Instance.UpdateUIResources();
                }
                else
                {
                    IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                    m_CanClickOnMenuIcon = true;
                }
            }
            else
            {
                IslandWindowsManager.Instance.DisableAllWindows();

                if (IslandConfirm.Instance != null)
                {
                    IslandConfirm.Instance = null;
                }

                IslandConfirm confirm = IslandUIManager.Instance.ShowConfirmScreen();
                confirm.OnOkPress += OnConfirmClose;
                confirm.OnCancelPress += OnConfirmClose;
                confirm.OnWindowDisabled += OnConfirmClose;
                confirm.ReleaseBuidler(data.GetInt("finishCost"), data.GetInt("finishStructureId"));
                confirm.Show();
            }
        }
        #endregion

        #region DATA
        /// <summary>
        /// Static parser for the upgrade tables of every structure type, called with the server's
        /// data object. Each required array that is missing throws a UnityException, stopping the
        /// tables that follow from being set. bombsData is optional and is split by defenseType
        /// into small and big bomb lists, and towerData is handed to all three tower types.
        /// </summary>
        public static void SetStructuresUpgradesData(ISFSObject data)
        {
            ISFSArray piratePortContainer = data.GetSFSArray("piratePortData");
            if (piratePortContainer == null)
            {
                throw new UnityException("Error getting piratePortData");
            }

            Port.SetPiratePortUpgradesData(piratePortContainer);

            ISFSArray shipyardContainer = data.GetSFSArray("shipyardData");
            if (shipyardContainer == null)
            {
                throw new UnityException("Error getting shipyardData");
            }

            Shipyard.SetShipyardUpgradesData(shipyardContainer);

            ISFSArray shipyardShipsContainer = data.GetSFSArray("shipyardShipsData");
            if (shipyardShipsContainer == null)
            {
                throw new UnityException("Error getting shipyardShipsData");
            }

            Shipyard.SetShipyardShipsUpgradesData(shipyardShipsContainer);

            ISFSArray bHutContainer = data.GetSFSArray("builderHutData");
            if (bHutContainer == null)
            {
                throw new UnityException("Error getting builderHutData");
            }

            Builder.SetBuilderHutUpgradesData(bHutContainer);

            ISFSArray heroHomeContainer = data.GetSFSArray("heroHouseData");
            if (heroHomeContainer == null)
            {
                throw new UnityException("Error getting heroHouseData");
            }

            HeroHome.SetHeroHomeUpgradesData(heroHomeContainer);

            ISFSArray villaContainer = data.GetSFSArray("villaData");
            if (villaContainer == null)
            {
                throw new UnityException("Error getting villaData");
            }

            Villa.SetVillaUpgradesData(villaContainer);

            ISFSArray rumFactoryContainer = data.GetSFSArray("rumFactoryData");
            if (rumFactoryContainer == null)
            {
                throw new UnityException("Error getting rumFactoryData");
            }

            RumFactory.SetRumFactoryUpgradesData(rumFactoryContainer);

            ISFSArray warehouseContainer = data.GetSFSArray("warehouseData");
            if (warehouseContainer == null)
            {
                throw new UnityException("Error getting warehouseData");
            }

            Warehouse.SetWarehouseUpgradesData(warehouseContainer);

            ISFSArray labContainer = data.GetSFSArray("laboratoryData");
            if (labContainer == null)
            {
                throw new UnityException("Error getting laboratoryData");
            }

            Laboratory.SetLaboratoryhUpgradesData(labContainer);

            ISFSArray pirateStashContainer = data.GetSFSArray("pirateStashData");
            if (pirateStashContainer == null)
            {
                throw new UnityException("Error getting pirateStashData");
            }

            PirateStash.SetPirateStashUpgradesData(pirateStashContainer);

            ISFSArray tavernContainer = data.GetSFSArray("guildData");
            if (tavernContainer == null)
            {
                throw new UnityException("Error getting guildData");
            }

            Tavern.SetTavernUpgradesData(tavernContainer);

            ISFSArray buoyContainer = data.GetSFSArray("buoyData");
            if (buoyContainer == null)
            {
                throw new UnityException("Error getting buoyData");
            }

            Buoy.SetBuoyUpgradesData(buoyContainer);

            ISFSArray dockContainer = data.GetSFSArray("dockData");
            if (dockContainer == null)
            {
                throw new UnityException("Error getting dockData");
            }

            Dock.SetDockUpgradesData(dockContainer);

            ISFSArray guildBonusesContainer = data.GetSFSArray("guildBonusesData");
            if (guildBonusesContainer == null)
            {
                throw new UnityException("Error getting guildBonuses");
            }

            GuildBonusStructures.SetGuildBonusUpgradesData(guildBonusesContainer);

            ISFSArray defenseContainer = data.GetSFSArray("bombsData");
            if (defenseContainer != null)
            {
                List<ISFSObject> smallBombsData = new List<ISFSObject>();
                List<ISFSObject> bigBombsData = new List<ISFSObject>();

                foreach (SFSObject defData in defenseContainer)
                {
                    StructureTypes type = (StructureTypes)Enum.Parse(typeof(StructureTypes), defData.GetUtfString("defenseType"));
                    switch (type)
                    {
                        case StructureTypes.BigBomb:
                            bigBombsData.Add(defData);
                            break;
                        case StructureTypes.SmallBomb:
                            smallBombsData.Add(defData);
                            break;
                    }
                }

                SmallBomb.SetSmallBombUpgradesData(smallBombsData);
                IslandBigBomb.SetBigBombUpgradesData(bigBombsData);
            }

            ISFSArray guildData = data.GetSFSArray("towerData");
            if (guildData == null)
            {
                throw new UnityException("Error getting towerData");
            }

            CannonTower.SetCannonTowerUpgradesData(guildData);
            MortarTower.SetMortarTowerUpgradesData(guildData);
            MagicTower.SetMagicTowerUpgradesData(guildData);
        }
        #endregion

    }
}
