/*
 * Shows the player's ships as a row of cells in a UI panel and lets the user drag a ship from a
 * cell into the battle scene, or from the scene back into a cell. Start records the panel's
 * starting x, subscribes to the SceneUnitPlacer events, builds one cell per eligible unit and
 * fills the cells in sorted order. Update polls the mouse each frame: a press on a cell picks up
 * that unit, and holding the button either scrolls the panel or moves the selected ship. The
 * placer's success or failure callbacks then move the unit between the cells and the scene.
 * Selection state lives in m_SelectedUnit, m_SelectedUnitInCell and m_SelectionType.
 * m_UnitScenePlacer and m_Cam must be set before Start runs, because SetupHandlers and the mouse
 * code use them without a null check.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.island;
using System.Collections.Generic;
using UnityEngine;
namespace melritec.unity.pirates.ui.shipManager
{
    public abstract class UIShipManager : BaseWindow
    {
        /// <summary>
        /// Set in Awake, so if several managers wake, the last one wins.
        /// </summary>
        public static UIShipManager Instance;

        public GameObject UIUnitPrefab;
        public GameObject UICellPrefab;
        public GameObject UnitPositionAnchor;
        public UIPanel AllUnitsPanel;
        public UIPanel MainPanel;
        public UIAnchor[] Anchors;

        /// <summary>
        /// Raised on every left-button release while input is enabled; the defence tooltip
        /// subscribes to it for a single release.
        /// </summary>
        public delegate void MouseUpHandler();
        public event MouseUpHandler OnMouseUp;

        protected bool m_MouseIsDown = false;
        protected Camera m_Cam;
        protected List<UIShipManagerCell> m_Cells = new List<UIShipManagerCell>();
        /// <summary>
        /// Upper limit on how many ships can be placed at once; GetCellsCount lowers
        /// m_CurUnitAvailable to the smaller of this and the player's unit count.
        /// </summary>
        protected int m_MaxUnitAvailable = 5;
        protected int m_UnitCount;
        /// <summary>
        /// Remaining placements: AddUnitToScene lowers it and RemoveUnitFromScene raises it. At
        /// zero, CanPickUnit refuses any pickup.
        /// </summary>
        protected int m_CurUnitAvailable;
        /// <summary>
        /// True when the cells plus the slide margin are wider than the visible panel; only then
        /// can the panel be dragged sideways.
        /// </summary>
        protected bool m_MutchThenScreenWidth;

        protected SceneUnitPlacer m_UnitScenePlacer;
        /// <summary>
        /// Offset from the cursor to the dragged ship, kept so the ship does not jump to the cursor
        /// when picked up.
        /// </summary>
        protected Vector3 m_ClickDeltaUnit;
        /// <summary>
        /// Offset from the cursor to the anchor, refreshed on each press and each time the cursor
        /// enters the panel, so that scrolling follows the cursor without a jump.
        /// </summary>
        protected Vector3 m_ClickDeltaAnchor;

        protected Ship m_SelectedUnit;
        /// <summary>
        /// Anchor x at Start. It is also the maximum bound, so the row can only slide left of its
        /// start.
        /// </summary>
        float m_InitialPanelBoundX;
        float m_MinPanelBoundX;
        float m_MaxPanelBoundX;
        protected UIShipManagerCell m_SelectedUnitInCell;
        Ray m_Ray;
        RaycastHit m_HitInfo;
        /// <summary>
        /// Records whether the current selection came from a cell or from the scene; PlaceSceneUnit
        /// and PlaceSceneUnitFail branch on it.
        /// </summary>
        EventType m_SelectionType;
        bool m_MouseAtPanel = false;
        /// <summary>
        /// Set while a cell-to-cell tween is running; it blocks both pickups and panel scrolling
        /// until EndCellUnitsMove clears it.
        /// </summary>
        bool m_isCellsUnitsMove = false;
        protected bool m_EnableInput = true;
        /// <summary>
        /// Scale of a dragged ship while it is over the panel or has no placing point. Over the
        /// scene it goes back to Vector3.one.
        /// </summary>
        Vector3 m_GUIScale = new Vector3(0.2f, 0.2f, 0.2f);
        Quaternion m_SceneUnitRotation = Quaternion.Euler(0, 220, 0);
        bool m_CanMovePanelUnits = true;
        protected bool m_SelectHitUnit;
        bool m_CanShipSelect = true;
        protected Quaternion m_GUIUnitRotation = Quaternion.Euler(20, 220, 0);
        protected bool m_CanShowToolTip = true;

        public bool CanShipSelect
        {
            get
            {
                return m_CanShipSelect;
            }
            set
            {
                m_CanShipSelect = value;
            }
        }
        public bool EnableInput
        {
            get { return m_EnableInput; }
            set
            {
                m_EnableInput = value;
            }
        }

        public bool CanPanelUnitsMove
        {
            get { return m_CanMovePanelUnits; }
            set
            {
                m_CanMovePanelUnits = value;
            }
        }
        public bool SelectHitUnit
        {
            set { m_SelectHitUnit = value; }
        }
        public List<UIShipManagerCell> CellsList
        {
            get { return m_Cells; }
        }
        public float InitialAnchorXPos
        {
            get { return m_InitialPanelBoundX; }
        }

        public float MinAnchorXPos
        {
            get { return m_MinPanelBoundX; }
        }

        /// <summary>
        /// Virtual so that subclasses can react to press state changes. UnselectSceneUnit writes
        /// the field directly and so bypasses any override.
        /// </summary>
        protected virtual bool mMouseIsDown
        {
            get { return m_MouseIsDown; }
            set { m_MouseIsDown = value; }
        }

        protected virtual void Awake()
        {
            Instance = this;
        }

        protected virtual void Start()
        {
            // Checked for null here, but GetUnitPanelWidth later reads IslandUIManager.Instance
            // without a check.
            if (IslandUIManager.Instance != null)
            {
                IslandUIManager.Instance.EnableResourcesUI = true;
            }

            // Must be read before ShowUnits, because ShowAllCells derives both scroll bounds from
            // this value.
            m_InitialPanelBoundX = UnitPositionAnchor.transform.position.x;
            m_CurUnitAvailable = m_MaxUnitAvailable;
            SetupHandlers();
            ShowUnits();
        }

        protected virtual void Update()
        {
            if (!m_EnableInput)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                OnMouseButtonDown();
            }

            // Runs only after a press on a cell, or after the placer selects a scene ship, since
            // only those paths set the press flag.
            if (m_MouseIsDown)
            {
                var worldMouse = m_Cam.ScreenToWorldPoint(Input.mousePosition);
                var mouseInPanel = MouseInPanelUnitView(worldMouse);
                // Acts only when the cursor crosses the panel edge. On entry the anchor offset is
                // recaptured so scrolling starts from the cursor's current point. While over the
                // panel, the placer is told not to select scene units.
                if (mouseInPanel != m_MouseAtPanel)
                {
                    m_MouseAtPanel = mouseInPanel;
                    if (mouseInPanel)
                    {
                        m_ClickDeltaAnchor = UnitPositionAnchor.transform.position -
                                             new Vector3(worldMouse.x, worldMouse.y, UnitPositionAnchor.transform.position.z);
                    }
                    if (m_UnitScenePlacer != null)
                    {
                        m_UnitScenePlacer.CanUnitSelect = !mouseInPanel;
                    }
                }

                // The ship keeps its GUI look while over the panel, or while the placer has no map
                // point for it. Otherwise it takes the scene rotation and full scale.
                if (mouseInPanel ||
                    (m_UnitScenePlacer != null && m_UnitScenePlacer.PlacingPoint == Point.Unspecified)
                )
                {
                    if (mouseInPanel && m_MutchThenScreenWidth && !m_isCellsUnitsMove && m_CanMovePanelUnits)
                    {
                        SetPositionAnchor(new Vector3(worldMouse.x + m_ClickDeltaAnchor.x, UnitPositionAnchor.transform.position.y, UnitPositionAnchor.transform.position.z));
                    }
                    if (m_SelectedUnit != null)
                    {
                        m_SelectedUnit.transform.rotation = m_GUIUnitRotation;
                        m_SelectedUnit.transform.localScale = m_GUIScale;
                        m_SelectedUnit.transform.position = worldMouse + m_ClickDeltaUnit;
                    }
                }
                else
                {
                    if (m_SelectedUnit != null)
                    {
                        m_SelectedUnit.transform.rotation = m_SceneUnitRotation;
                        m_SelectedUnit.transform.localScale = Vector3.one;
                    }
                }
            }
            // Checked after the drag code, so a press and release in the same frame still run one
            // drag step.
            if (Input.GetMouseButtonUp(0))
            {
                OnMouseButtonUp();
            }
        }

        protected virtual void OnMouseButtonDown()
        {
            var worldMouse = m_Cam.ScreenToWorldPoint(Input.mousePosition);
            if (MouseInPanelUnitView(worldMouse))
            {
                OnMouseDownClick(worldMouse);
            }
        }

        protected virtual void OnMouseButtonUp()
        {
            mMouseIsDown = false;
            if (OnMouseUp != null)
            {
                OnMouseUp();
            }
        }

        /// <summary>
        /// Both handlers below must subscribe and unsubscribe the same four methods, or a stale
        /// manager keeps receiving placer events.
        /// </summary>
        protected virtual void SetupHandlers()
        {
            m_UnitScenePlacer.OnSelectFromScene += SelectSceneUnit;
            m_UnitScenePlacer.OnUnSelectFromScene += UnselectSceneUnit;
            m_UnitScenePlacer.OnUnitPlace += PlaceSceneUnit;
            m_UnitScenePlacer.OnUnitPlaceFail += PlaceSceneUnitFail;
        }

        protected virtual void ReleaseHandlers()
        {
            m_UnitScenePlacer.OnSelectFromScene -= SelectSceneUnit;
            m_UnitScenePlacer.OnUnSelectFromScene -= UnselectSceneUnit;
            m_UnitScenePlacer.OnUnitPlace -= PlaceSceneUnit;
            m_UnitScenePlacer.OnUnitPlaceFail -= PlaceSceneUnitFail;
        }

        protected virtual void ShowUnits()
        {
            ShowAllCells();
            ShowAvailableUnits(0);
        }
        /// <summary>
        /// Gives the panel width in UI root units. For example, an aspect of 16/9 with a
        /// manualHeight of 720 gives 1280.
        /// </summary>
        protected virtual float GetUnitPanelWidth()
        {
            return m_Cam.aspect * IslandUIManager.Instance.ParentRoot.manualHeight;
        }

        protected virtual float GetSlideOffset()
        {
            return 50f;
        }

        protected virtual float GeUnitCellOffset(float cellSize)
        {
            return cellSize * 0.05f;
        }
        /// <summary>
        /// Besides returning the number of cells, this sets m_CurUnitAvailable. With 3 owned units,
        /// the value set in Start (5) becomes min(5, 3) = 3. The count covers units whose status is
        /// Available, Repair or Upgrade.
        /// </summary>
        protected virtual int GetCellsCount()
        {
            m_CurUnitAvailable = Mathf.Min(m_MaxUnitAvailable, GameSettings.Instance.Player.PlayerUnits.Count);
            int hospitaledUnitsCount = 0;
            foreach (var unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (unit.status == UnitStatus.Available || unit.status == UnitStatus.Repair || unit.status == UnitStatus.Upgrade)
                {
                    ++hospitaledUnitsCount;
                }
            }
            return hospitaledUnitsCount;
        }

        /// <summary>
        /// Destroys each cell's unit object before the cell itself, then resets the list and the
        /// unit counter so ShowUnits can rebuild from scratch.
        /// </summary>
        protected void DestroyAllCells()
        {
            for (int i = 0; i < m_Cells.Count; ++i)
            {
                if (m_Cells[i].UnitInCell != null)
                {
                    Destroy(m_Cells[i].UnitInCell.gameObject);
                }
                Destroy(m_Cells[i].gameObject);
            }
            m_Cells.Clear();
            m_UnitCount = 0;
        }

        /// <summary>
        /// Cells are placed left to right under the anchor, cellSize plus 5% apart. Example:
        /// cellSize 100, offset 5, 4 cells gives content = 105*4 - 5 = 415. With slide margin 50
        /// and panel width 400, 465 &gt; 400, so the row scrolls. The minimum bound is then initial
        /// - (415 - 400 + 50) * lossyScale.x = initial - 65 * scale.
        /// </summary>
        protected void ShowAllCells()
        {
            var cellSize = UICellPrefab.GetComponent<UIShipManagerCell>().BoxCollider.size.x;
            var unitsTotalWidth = GetUnitPanelWidth();
            var cellsCount = GetCellsCount();
            var offset = GeUnitCellOffset(cellSize);
            var curContentWidth = (cellSize + offset) * cellsCount - offset;
            var slideOffset = GetSlideOffset();
            m_MutchThenScreenWidth = curContentWidth + slideOffset > unitsTotalWidth;
            m_MaxPanelBoundX = m_InitialPanelBoundX;
            m_MinPanelBoundX = m_InitialPanelBoundX - (curContentWidth - unitsTotalWidth + slideOffset) * UnitPositionAnchor.transform.lossyScale.x;
            Vector3 unitPos = Vector3.zero;
            for (int i = 0; i < cellsCount; ++i)
            {
                var cell = NGUITools.AddChild(UnitPositionAnchor, UICellPrefab);
                var cellComponent = cell.GetComponent<UIShipManagerCell>();
                // Index equals the position in m_Cells. AddToCell and RemoveFromCell rely on this
                // when they mix list positions with Index.
                cellComponent.Index = i;
                m_Cells.Add(cellComponent);
                cell.transform.localPosition = unitPos;
                unitPos.x += cellSize + offset;
            }
        }

        /// <summary>
        /// Fills consecutive cells from index with units in the sorted manager's order, skipping
        /// units whose status disqualifies them. Returns the next unused cell index.
        /// </summary>
        protected virtual int ShowAvailableUnits(int index)
        {
            // A count mismatch means the sorted list is out of step with the player's units, so it
            // is rebuilt before iterating.
            if (GameSettings.Instance.Player.SortedUnitsManager.SortedUnitsCount != GameSettings.Instance.Player.PlayerUnits.Count)
            {
                GameSettings.Instance.Player.SortedUnitsManager.ResolveMatch();
            }
            try
            {
                foreach (int unitId in GameSettings.Instance.Player.SortedUnitsManager)
                {
                    // Looking up an id that PlayerUnits lacks raises KeyNotFoundException, which
                    // the handler below catches.
                    UnitData ud = GameSettings.Instance.Player.PlayerUnits[unitId];
                    if (ud.status == UnitStatus.Available || ud.status == UnitStatus.Repair || ud.status == UnitStatus.Upgrade)
                    {
                        AddToCell(CreateUIUnit(ud.id, ud.shipType), m_Cells[index++]);
                    }
                }
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                // Recovery path: rebuild the sorted list, destroy every UI unit already placed,
                // then start again from cell 0.
                GameSettings.Instance.Player.SortedUnitsManager.ResolveMatch();
                foreach (var cell in m_Cells)
                {
                    if (cell.UnitInCell != null)
                    {
                        Destroy(cell.UnitInCell.gameObject);
                        cell.UnitInCell = null;
                    }
                }
                return ShowAvailableUnits(0);
            }
            return index;
        }

        /// <summary>
        /// If the target cell is occupied, the nearest empty cell by index distance is found and
        /// the units between are shifted one step toward it. Shifting starts at the empty end so
        /// that no unit is overwritten. Example: target 1, empty 3, dir = 2: cell 2 moves to 3,
        /// then cell 1 moves to 2. Target 3, empty 1, dir = -2: cell 2 moves to 1, then cell 3
        /// moves to 2.
        /// </summary>
        protected virtual void AddToCell(UIShipManagerUnit unit, UIShipManagerCell cell)
        {
            if (cell.UnitInCell != null)
            {
                int nearestCellDistance = int.MaxValue;
                int nearestCellIndex = -1;
                for (int i = 0; i < m_Cells.Count; ++i)
                {
                    var cellDistance = Mathf.Abs(m_Cells[i].Index - cell.Index);
                    if (m_Cells[i].UnitInCell == null && cellDistance < nearestCellDistance)
                    {
                        nearestCellDistance = cellDistance;
                        nearestCellIndex = i;
                    }
                }
                int dir = nearestCellIndex - cell.Index;
                for (int j = 0; j < Mathf.Abs(dir); ++j)
                {
                    if (dir > 0)
                    {
                        MoveCellUnit(m_Cells[nearestCellIndex - j - 1], m_Cells[nearestCellIndex - j]);
                    }
                    else
                    {
                        MoveCellUnit(m_Cells[nearestCellIndex + j + 1], m_Cells[nearestCellIndex + j]);
                    }
                }
                // A unit inserted into an occupied slot starts at half size and tweens up to full
                // size over 0.5 s.
                unit.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                unit.gameObject.AddComponent<TransformChanger>().Scale(Vector3.one, 0.5f, true, null);
            }
            unit.transform.localPosition = cell.transform.localPosition;
            cell.UnitInCell = unit;
            cell.UnitName.text = LocalizationManager.GetText(unit.UnitName);
            cell.UnitLevel.text = LocalizationManager.GetText("Level") + " " + unit.UnitLevel.ToString();
            // Counts each insertion; RemoveFromCell decrements the counter.
            ++m_UnitCount;
        }

        /// <summary>
        /// Destroys the cell's unit, then pulls each following unit one cell left until it meets an
        /// empty cell or the end, and clears that last cell. Example: units in 0..2 of 4 cells,
        /// remove 0: 1 moves to 0, 2 moves to 1, cell 3 is empty, so cell 2 is cleared.
        /// </summary>
        protected void RemoveFromCell(UIShipManagerCell cell)
        {
            Destroy(cell.UnitInCell.gameObject);
            for (int i = cell.Index; i < m_Cells.Count; ++i)
            {
                if (i < m_Cells.Count - 1 && m_Cells[i + 1].UnitInCell != null)
                {
                    MoveCellUnit(m_Cells[i + 1], m_Cells[i]);
                }
                else
                {
                    ClearCell(m_Cells[i]);
                    break;
                }
            }
            --m_UnitCount;
        }

        /// <summary>
        /// Reassigns the unit reference and copies the labels at once, while the visible object
        /// tweens to the target's world position over 0.5 s. An empty source simply copies null and
        /// empty labels.
        /// </summary>
        protected virtual void MoveCellUnit(UIShipManagerCell from, UIShipManagerCell to)
        {
            if (from.UnitInCell != null)
            {
                from.UnitInCell.gameObject.AddComponent<TransformChanger>().
                    Move(to.transform.position, 0.5f, true, EndCellUnitsMove);
                m_isCellsUnitsMove = true;
            }
            to.UnitInCell = from.UnitInCell;
            to.UnitName.text = from.UnitName.text;
            to.UnitLevel.text = from.UnitLevel.text;
        }

        protected virtual void ClearCell(UIShipManagerCell cell)
        {
            cell.UnitName.text = string.Empty;
            cell.UnitLevel.text = string.Empty;
            cell.UnitInCell = null;
        }

        /// <summary>
        /// Completion callback for the cell tweens; it lifts the block on pickups and scrolling.
        /// </summary>
        void EndCellUnitsMove(object sender)
        {
            m_isCellsUnitsMove = false;
        }

        /// <summary>
        /// Linear search by world distance; it returns null only when there are no cells.
        /// </summary>
        UIShipManagerCell GetClosestCell(Vector3 pos)
        {
            float distance = float.MaxValue;
            UIShipManagerCell cell = null;
            foreach (var c in m_Cells)
            {
                var newDistance = Vector3.Distance(pos, c.transform.position);
                if (newDistance < distance)
                {
                    cell = c;
                    distance = newDistance;
                }
            }
            return cell;
        }

        /// <summary>
        /// Builds the icon by ship type, then copies the name and level from the player's data for
        /// the given id.
        /// </summary>
        protected UIShipManagerUnit CreateUIUnit(int unitId, ShipTypes shipType)
        {
            UIShipManagerUnit u = CreateUIUnit(shipType);
            u.UnitID = unitId;
            UnitData ud = GameSettings.Instance.Player.PlayerUnits[unitId];
            if (ud != null)
            {
                u.UnitName = ud.unitName;
                u.UnitLevel = ud.level;
            }
            return u;
        }
        /// <summary>
        /// Parented to the anchor, so the icon scrolls with the row. The sprite name is the ship
        /// type's enum name.
        /// </summary>
        protected UIShipManagerUnit CreateUIUnit(ShipTypes shipType, bool typeInsteadOfName = false)
        {
            GameObject go = NGUITools.AddChild(UnitPositionAnchor, UIUnitPrefab);
            var uiUnit = go.GetComponent<UIShipManagerUnit>();
            uiUnit.ShipType = shipType;
            uiUnit.UnitIcon.spriteName = shipType.ToString();
            if (typeInsteadOfName)
            {
                uiUnit.UnitName = shipType.ToString();
            }
            return uiUnit;
        }

        /// <summary>
        /// A 2D raycast with a zero direction tests only the point under the cursor. Any press on a
        /// cell starts a press, which enables panel scrolling even when no unit is picked up.
        /// </summary>
        void OnMouseDownClick(Vector3 mousePos)
        {
            RaycastHit2D hit2d = Physics2D.Raycast(mousePos, Vector2.zero);
            if(hit2d.collider != null)
            {
                UIShipManagerCell cell = hit2d.collider.GetComponent<UIShipManagerCell>();
                if (cell != null)
                {
                    m_ClickDeltaAnchor = UnitPositionAnchor.transform.position -
                        new Vector3(hit2d.point.x, hit2d.point.y, UnitPositionAnchor.transform.position.z);
                    mMouseIsDown = true;
                    if (cell.UnitInCell != null && !m_isCellsUnitsMove && CanPickUnit(cell))
                    {
                        // The z term makes the offset's z equal to 1, and y is lowered by 0.2, so
                        // the dragged ship sits slightly below the cursor.
                        m_ClickDeltaUnit = cell.transform.position -
                            new Vector3(hit2d.point.x, hit2d.point.y, cell.transform.position.z - 1);
                        m_ClickDeltaUnit.y -= 0.2f;
                        PickupUnitInCell(cell);
                    }
                    else if (m_CurUnitAvailable == 0 && cell.UnitInCell != null && m_CanShowToolTip)
                    {
                        m_CanShowToolTip = false;
                        OnMouseUp += ShowDefenceToolTip;
                    }
                }
            }
        }

        protected virtual bool CanPickUnit(UIShipManagerCell cell)
        {
            return m_CurUnitAvailable > 0;
        }

        /// <summary>
        /// The base version only unsubscribes itself, so the handler runs on one release.
        /// </summary>
        protected virtual void ShowDefenceToolTip()
        {
            OnMouseUp -= ShowDefenceToolTip;
        }

        /// <summary>
        /// Only one ship can be held at a time. The cell's icon is hidden, not destroyed, so
        /// ClearSelection can show it again if placement fails.
        /// </summary>
        protected virtual void PickupUnitInCell(UIShipManagerCell cell)
        {
            if (m_SelectedUnit != null)
            {
                return;
            }
            m_SelectedUnit = CreateShip(cell);
            cell.UnitInCell.gameObject.SetActive(false);
            m_SelectedUnitInCell = cell;
            m_SelectionType = EventType.SelectUnitFromCell;
            m_UnitScenePlacer.SelectUnit(m_SelectedUnit);
        }

        /// <summary>
        /// Creates a live ship from the cell unit's saved data. Healing ships get a Support with
        /// heal power; the others get a ShootShip with gunpowder and cannon damage, where the
        /// damage includes the level bonus. MapPosition stays unspecified until the placer puts the
        /// ship on the map.
        /// </summary>
        protected Ship CreateShip(UIShipManagerCell cell)
        {
            Ship ship = null;
            var go = Instantiate(
                PrefabsLibrary.Instance.GetShipPrefab(cell.UnitInCell.ShipType),
                new Vector3(cell.transform.position.x, cell.transform.position.y, cell.transform.position.z), Quaternion.identity);
            UnitData unitData = GameSettings.Instance.Player.PlayerUnits[cell.UnitInCell.UnitID];
            var sail = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.Sail, unitData.sailUpgradeLvl).Value;
            if (!Shipyard.IsHealShip(cell.UnitInCell.ShipType))
            {
                var powPower = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.GunPowder, unitData.powderUpgradeLvl).Value;
                var cannonDmg = PlayerTables.GetShipDamageWithLevelBonus(
                    ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.Cannons,unitData.cannonsUpgradeLvl).Value, unitData.level);
                var shootShip = go.GetComponent<ShootShip>();
                shootShip.Init(unitData.id, ObjectTypes.Ship, Point.Unspecified, unitData.level, unitData.health, unitData.currentHealth, 0, true,
                    unitData.unitName, unitData.shipType, unitData.experience, unitData.bodyUpgradeLvl, unitData.sailUpgradeLvl, sail,
                    unitData.cannonsUpgradeLvl, unitData.powderUpgradeLvl, powPower, cannonDmg,
                    unitData.sailColor, unitData.sailDecal, unitData.sailDecalColor);
                ship = shootShip;
            }
            else
            {
                var healPwr = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.HealPower, unitData.healPowerUpgradeLvl).Value;
                var supportShip = go.GetComponent<Support>();
                supportShip.Init(unitData.id, Point.Unspecified, unitData.level,
                    unitData.health, unitData.currentHealth, 0, true, unitData.unitName, unitData.shipType, unitData.experience,
                    unitData.bodyUpgradeLvl, unitData.sailUpgradeLvl, sail, unitData.healPowerUpgradeLvl, healPwr,
                    unitData.sailColor, unitData.sailDecal, unitData.sailDecalColor);
                ship = supportShip;
            }
            ship.MapPosition = Point.Unspecified;
            ship.GetAnimationManager().StopAll();
            ship.transform.localScale = m_GUIScale;
            return ship;
        }

        /// <summary>
        /// Undoes a cell pickup: it shows the hidden icon again, destroys the temporary ship and
        /// resets all selection state. m_SelectedUnit must be non-null here.
        /// </summary>
        void ClearSelection()
        {
            if (m_SelectedUnitInCell != null && m_SelectedUnitInCell.UnitInCell != null)
            {
                m_SelectedUnitInCell.UnitInCell.gameObject.SetActive(true);
            }
            Destroy(m_SelectedUnit.gameObject);
            m_SelectedUnitInCell = null;
            m_SelectedUnit = null;
            m_SelectionType = EventType.None;
        }

        /// <summary>
        /// Clamps x to [min, max] so the row cannot scroll past its first or last cell plus the
        /// slide margin.
        /// </summary>
        protected void SetPositionAnchor(Vector3 pos)
        {
            if (pos.x < m_MinPanelBoundX)
            {
                pos.x = m_MinPanelBoundX;
            }
            else if (pos.x > m_MaxPanelBoundX)
            {
                pos.x = m_MaxPanelBoundX;
            }
            UnitPositionAnchor.transform.position = pos;
        }

        /// <summary>
        /// The bounds are strict, so a point exactly on an edge counts as outside.
        /// </summary>
        bool isIntersect(Vector3 one, Vector3 other, Vector2 otherSize)
        {
            return one.x < (other.x + otherSize.x / 2) && one.x > (other.x - otherSize.x / 2) &&
                   one.y < (other.y + otherSize.y / 2) && one.y > (other.y - otherSize.y / 2);
        }

        /// <summary>
        /// The cursor is converted into the panel's local space and compared against the clip
        /// region. In NGUI, finalClipRegion holds the center as x, y and the size as z, w.
        /// </summary>
        protected bool MouseInPanelUnitView(Vector3 mouseWP)
        {
            return isIntersect(AllUnitsPanel.transform.InverseTransformPoint(mouseWP),
                               new Vector3(AllUnitsPanel.finalClipRegion.x, AllUnitsPanel.finalClipRegion.y, 0),
                               new Vector2(AllUnitsPanel.finalClipRegion.z, AllUnitsPanel.finalClipRegion.w));
        }

        /// <summary>
        /// The placer picked a ship that is already on the map; the press flag is raised so that
        /// Update drags it.
        /// </summary>
        void SelectSceneUnit(Ship u)
        {
            mMouseIsDown = true;
            m_SelectedUnit = u;
            m_SelectionType = EventType.SelectUnitFromScene;
        }

        void UnselectSceneUnit(Ship u)
        {
            m_MouseIsDown = false;
            m_SelectedUnit = null;
            m_SelectionType = EventType.None;
        }

        /// <summary>
        /// Only a ship taken from a cell uses up a placement and leaves its cell. A ship moved
        /// within the scene only gets its scene rotation and scale back.
        /// </summary>
        void PlaceSceneUnit(Ship u)
        {
            if (m_SelectionType == EventType.SelectUnitFromCell)
            {
                AddUnitToScene(u);
                RemoveFromCell(m_SelectedUnitInCell);
            }
            u.transform.rotation = m_SceneUnitRotation;
            u.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// A failed cell pickup destroys the temporary ship. A failed scene move that ends over the
        /// panel sends the ship back to the nearest cell and frees its placement. Otherwise the
        /// ship returns to where it was picked up.
        /// </summary>
        void PlaceSceneUnitFail(Ship u)
        {
            if (m_SelectedUnit != null)
            {
                if (m_SelectionType == EventType.SelectUnitFromCell)
                {
                    ClearSelection();
                }
                else if (m_SelectionType == EventType.SelectUnitFromScene)
                {
                    var worldMouse = m_Cam.ScreenToWorldPoint(Input.mousePosition);
                    if (MouseInPanelUnitView(worldMouse))
                    {
                        var cell = GetClosestCell(worldMouse);
                        if (cell != null)
                        {
                            RemoveUnitFromScene(u);
                            // The id comes from the ship being dragged; the new icon is inserted
                            // and shifts neighbours as AddToCell describes.
                            UnitData ud = GameSettings.Instance.Player.PlayerUnits[m_SelectedUnit.ID];
                            AddToCell(CreateUIUnit(ud.id, ud.shipType), cell);
                        }
                        ClearSelection();
                    }
                    else
                    {
                        m_SelectedUnit.transform.rotation = m_SceneUnitRotation;
                        m_UnitScenePlacer.ReturnUnitToPickedPos(m_SelectedUnit);
                    }
                }
            }
        }

        protected virtual void AddUnitToScene(Ship u)
        {
            --m_CurUnitAvailable;
        }

        protected virtual void RemoveUnitFromScene(Ship u)
        {
            // Writes the placer's ObstacleType into the map cell at the ship's position before the
            // placement count is raised.
            MapManager.Instance.SetCellObstacleType(u.MapPosition, m_UnitScenePlacer.ObstacleType);
            ++m_CurUnitAvailable;
        }

        protected virtual void UpdateViewData(UnitData unitData, UIShipManagerCell cell)
        {
            cell.UnitName.text = LocalizationManager.GetText(unitData.unitName);
            cell.UnitLevel.text = LocalizationManager.GetText("Level") + " " + unitData.level.ToString();
        }

        /// <summary>
        /// Refreshes the labels only for cells whose unit id is still in PlayerUnits; the others
        /// are left unchanged.
        /// </summary>
        public void UpdateViewDatas()
        {
            for (int i = 0; i < m_Cells.Count; ++i)
            {
                if (m_Cells[i].UnitInCell != null && GameSettings.Instance.Player.PlayerUnits.ContainsKey(m_Cells[i].UnitInCell.UnitID))
                {
                    UpdateViewData(GameSettings.Instance.Player.PlayerUnits[m_Cells[i].UnitInCell.UnitID], m_Cells[i]);
                }
            }
        }

        protected virtual void SelectUnitCell() { }

        /// <summary>
        /// Records where the current selection started, so the placer callbacks know whether a cell
        /// slot is involved.
        /// </summary>
        private enum EventType
        {
            None,
            SelectUnitFromCell,
            SelectUnitFromScene,
        }
    }
}
