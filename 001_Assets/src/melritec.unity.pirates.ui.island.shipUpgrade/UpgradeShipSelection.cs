/*
 * Shows the player's ships as cells in a horizontally scrolling panel. It marks the chosen ship
 * with a highlight object and hands that ship's unit data to the upgrade window. Start picks the
 * first selection: a ship being upgraded or repaired, else the first damaged ship when requested,
 * else the first cell. Pressing a cell and holding it still for 0.3 s spawns a ship copy that
 * follows the cursor and scrolls the panel near the screen edges. Releasing the copy over another
 * cell swaps the two ships, saves the new order and reselects the moved ship.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.shipManager;
using UnityEngine;

namespace melritec.unity.pirates.ui.island.shipUpgrade
{
    public class UpgradeShipSelection : UIShipManager
    {
        /// <summary>
        /// Fraction of the screen width at each edge that scrolls the panel while dragging; on a
        /// 1000 px screen that means x below 150 or above 850.
        /// </summary>
        const float m_SCROLL_AREA_SIZE = 0.15f;
        const float m_PANEL_SCROLL_SPEED = 1f;
        /// <summary>
        /// Compared with a squared pixel distance, so the cursor may drift about 31.6 px during the
        /// hold.
        /// </summary>
        const float m_MOUSE_INPUT_DELTA = 1000;
        const float m_TOTAL_DRAG_TIME = 0.3f;
        const float m_OBJ_DEPTH_POSITION = 1002f;

        public UIShipUpgrade ShipUpgradeRoot;
        public GameObject ShipSelectionObj;

        /// <summary>
        /// Unit last passed to the upgrade window by PickupUnitInCell; Swap clears it so the same
        /// unit can be picked again.
        /// </summary>
        private UnitData m_SelectedData;

        private float m_CurDragTime;
        private bool m_DragTime;
        private Ship m_CreateShipObj;
        /// <summary>
        /// Cell pressed when a drag started and the source of a swap; it need not be the
        /// highlighted cell.
        /// </summary>
        private UIShipManagerCell m_SelectedCell;
        private Vector3 m_ClickMousPos = Vector3.zero;
        /// <summary>
        /// Stays -1 until the first selection; UpdateUnits reselects by this index.
        /// </summary>
        private int m_SelectedCellIndex = -1;

        private void OnEnable()
        {
            // Rebuilds the cells on re-enable, but only once the base has its scene placer.
            if (m_UnitScenePlacer != null)
                UpdateUnits();

        }

        protected override void Start()
        {

            m_Cam = IslandUIManager.Instance.cam;
            base.Start();
            // Without cells, the upgrade info is hidden and no selection or drop handling is set
            // up.
            if (m_Cells.Count == 0)
            {
                if (UIShipUpgrade.Instance != null)
                    UIShipUpgrade.Instance.DisableUpgradeInfo();

                return;
            }

            OnMouseUp += DragOnUp;
            if (GameSettings.Instance.Player.PlayerUnits.Count <= 0)
                ShipSelectionObj.SetActive(false);
            else
            {
                if (!RestoreSelection())
                {
                    // The damaged-ship request is consumed here; if no cell's health bar is below
                    // full, nothing is selected.
                    if (!m_SelectHitUnit)
                        SelectUnit(m_Cells[0]);
                    else
                    {
                        m_SelectHitUnit = false;
                        foreach (var cell in m_Cells)
                        {
                            if (cell.HealthBar.fillAmount < 1)
                            {
                                SelectUnit(cell);
                                break;
                            }
                        }
                    }
                }
            }

            if (TipManager.Instance.CanShowUpgradeShipToolTip())
                TipManager.Instance.ShowUpgradeShipToolTip();
        }

        protected override void Update()
        {
            base.Update();
            // The hold timer runs only between a press on a cell and its release.
            if (m_DragTime)
                WaitDragTime();

            if (m_MouseIsDown)
            {
                if (m_CreateShipObj != null)
                {
                    DragOnPress();

                    int moveDirection = InScrollAreaMoveDirection();
                    // Scrolls only while a drag ship exists and the panel is wider than the
                    // screen; at speed 1 the anchor moves one world unit per second.
                    if (moveDirection != 0 && m_MutchThenScreenWidth)
                    {
                        SetPositionAnchor(new Vector3(UnitPositionAnchor.transform.position.x + m_PANEL_SCROLL_SPEED * moveDirection * Time.deltaTime,
                                                      UnitPositionAnchor.transform.position.y,
                                                      UnitPositionAnchor.transform.position.z));
                    }
                }
            }
        }

        protected override void ShowUnits()
        {
            if (GameSettings.Instance.Player.PlayerUnits.Count > 0)
                base.ShowUnits();
        }

        protected override float GetUnitPanelWidth()
        {
            float closeButtonOffset = UIShipUpgrade.Instance.WindowCloseButton.GetComponentInChildren<UIWidget>().localSize.x;
            // Example: a base width of 1200 and an 80-wide close button leave 970.
            return base.GetUnitPanelWidth() - closeButtonOffset - 150;
        }

        protected override void AddToCell(UIShipManagerUnit unit, UIShipManagerCell cell)
        {
            base.AddToCell(unit, cell);

            // Refreshes experience, level and health after the base places the unit.
            UpdateViewData(GameSettings.Instance.Player.PlayerUnits[unit.UnitID], cell);
        }


        protected override void PickupUnitInCell(UIShipManagerCell cell)
        {
            UnitData data = GameSettings.Instance.Player.PlayerUnits[cell.UnitInCell.UnitID];
            // Only a different unit is passed on, so repeated clicks on the selected ship do
            // nothing.
            if (CanShipSelect)
                if (data != m_SelectedData)
                {
                    ShowUnitSelection(cell);
                    ShipUpgradeRoot.SelectUnit(data);
                    m_SelectedData = data;
                }
        }

        protected override void OnMouseButtonDown()
        {
            base.OnMouseButtonDown();

            Vector3 mousePos = m_Cam.ScreenToWorldPoint(Input.mousePosition);
            // Drags start only for presses that are inside the panel view and over a cell.
            if (MouseInPanelUnitView(mousePos))
                DragOnDown(HitRayInCell());
        }

        /// <summary>
        /// Left empty, so the base class's handler setup does not run here.
        /// </summary>
        protected override void SetupHandlers()
        {

        }

        protected override void UpdateViewData(UnitData unitData, UIShipManagerCell cell)
        {
            base.UpdateViewData(unitData, cell);

            cell.SetExpVal(unitData.experience, unitData.level);
            cell.SetHealthVal(unitData);
        }

        private bool RestoreSelection()
        {
            UnitData selectedData = null;
            // Upgrading takes priority over repairing. The method returns true whenever such a
            // unit exists, even when no cell matches it, which leaves nothing selected. Matching
            // is by reference against the player's unit list.
            if (ShipUpgrater.Instance.isAnyShipUpgrading)
            {
                selectedData = GameSettings.Instance.Player.GetUnit(ShipUpgrater.Instance.UpgradingUnitId);
            }
            else if (ShipUpgrater.Instance.isAnyShipRepairing)
            {
                selectedData = GameSettings.Instance.Player.GetUnit(ShipUpgrater.Instance.RepairingUnitId);
            }

            if (selectedData != null)
            {
                for (int i = 0; i < m_Cells.Count; i++)
                {
                    if (selectedData == GameSettings.Instance.Player.PlayerUnits[m_Cells[i].UnitInCell.UnitID])
                    {
                        SelectUnit(m_Cells[i], true);
                        break;
                    }
                }
                return true;
            }
            return false;
        }

        private void ShowUnitSelection(UIShipManagerCell cell)
        {
            ShipSelectionObj.transform.localPosition = cell.transform.localPosition;
            m_SelectedCellIndex = cell.Index;
        }

        public void UpdateUnits()
        {
            DestroyAllCells();
            ShowUnits();

            // Clamps to the last cell when the list shrank: a stored index 5 with four cells
            // selects index 3.
            if (m_SelectedCellIndex > m_Cells.Count - 1)
                SelectUnit(m_Cells[m_Cells.Count - 1], true);
            else
                SelectUnit(m_Cells[m_SelectedCellIndex], true);
        }

        public void SelectUnit(UIShipManagerCell cell)
        {
            SelectUnit(cell, false);
        }

        /// <summary>
        /// Unlike PickupUnitInCell, this always notifies the upgrade window and leaves
        /// m_SelectedData unchanged.
        /// </summary>
        public void SelectUnit(UIShipManagerCell cell, bool focus)
        {
            ShipUpgradeRoot.SelectUnit(GameSettings.Instance.Player.PlayerUnits[cell.UnitInCell.UnitID]);
            ShowUnitSelection(cell);

            if (focus)
            {
                // Scrolls so the cell sits at the initial anchor position, limited by
                // MinAnchorXPos. Example: width 1, offset 0.2, index 3 and scale 1 give 3.6, so
                // the anchor x becomes initial minus 3.6 unless that falls below the minimum.
                if (m_MutchThenScreenWidth)
                {
                    float unitWidth = cell.BoxCollider.size.x;
                    float additionalOffset = GeUnitCellOffset(unitWidth);
                    float viewOffset = (unitWidth + additionalOffset) * cell.Index * UnitPositionAnchor.transform.lossyScale.x;
                    Vector3 neOffsetPos = UnitPositionAnchor.transform.position;
                    neOffsetPos.x = Mathf.Max(InitialAnchorXPos - viewOffset, MinAnchorXPos);
                    UnitPositionAnchor.transform.position = neOffsetPos;
                }
                else
                {
                    // A panel that fits the screen is simply reset to its start position.
                    UnitPositionAnchor.transform.position = new Vector3(InitialAnchorXPos,
                                                                        UnitPositionAnchor.transform.position.y,
                                                                        UnitPositionAnchor.transform.position.z);
                }
            }
        }

        int InScrollAreaMoveDirection()
        {
            // Returns +1 near the left edge and -1 near the right edge; cursor positions past the
            // screen width give 0.
            if (Input.mousePosition.x < Screen.width * m_SCROLL_AREA_SIZE)
                return 1;
            else if (Input.mousePosition.x <= Screen.width)
                if (Input.mousePosition.x > Screen.width - Screen.width * m_SCROLL_AREA_SIZE)
                    return -1;
            return 0;
        }

        #region Drag 
        void Swap(UIShipManagerCell cell1, UIShipManagerCell cell2)
        {
            // The saved order changes only when the sort manager accepts the swap, while the cells
            // are swapped either way.
            if (GameSettings.Instance.Player.SortedUnitsManager.SwapSortedUnits(cell1.UnitInCell.UnitID, cell2.UnitInCell.UnitID))
                GameSettings.Instance.Player.SortedUnitsManager.SaveSortedUnits();
            // The IDs are read before the UI units are destroyed and the cell references cleared.
            int FirstID = cell1.UnitInCell.UnitID;
            int SecondID = cell2.UnitInCell.UnitID;

            Destroy(cell1.UnitInCell.gameObject);
            Destroy(cell2.UnitInCell.gameObject);
            cell1.UnitInCell = null;
            cell2.UnitInCell = null;

            UnitData data = GameSettings.Instance.Player.PlayerUnits[SecondID];
            AddToCell(CreateUIUnit(data.id, data.shipType), cell1);

            data = GameSettings.Instance.Player.PlayerUnits[FirstID];
            AddToCell(CreateUIUnit(data.id, data.shipType), cell2);

            // Cleared so PickupUnitInCell treats the moved unit as new and reselects it in cell2.
            m_SelectedData = null;
            PickupUnitInCell(cell2);
        }

        /// <summary>
        /// Once 0.3 s have passed, the drag starts only if the cursor is still over the pressed
        /// cell and near the press point; otherwise nothing happens until release.
        /// </summary>
        void WaitDragTime()
        {
            m_CurDragTime += Time.deltaTime;
            if (m_CurDragTime >= m_TOTAL_DRAG_TIME)
            {
                m_DragTime = false;
                UIShipManagerCell cell = HitRayInCell();
                if (cell != null && cell == m_SelectedCell)
                    if ((Input.mousePosition - m_ClickMousPos).sqrMagnitude <= m_MOUSE_INPUT_DELTA)
                    {
                        // Panel movement is frozen while a ship is dragged; ResetDrag restores it.
                        CanPanelUnitsMove = false;
                        CreateDragObj();
                    }
            }
        }

        void CreateDragObj()
        {
            m_CreateShipObj = CreateShip(m_SelectedCell);
            m_CreateShipObj.transform.localRotation = m_GUIUnitRotation;
            // Keeps x and y but moves the copy to the fixed drag depth.
            m_CreateShipObj.transform.localPosition = new Vector3(m_CreateShipObj.transform.localPosition.x, m_CreateShipObj.transform.localPosition.y, m_OBJ_DEPTH_POSITION);
        }

        void ResetDrag()
        {
            // Runs on every release and also cancels a hold that has not yet reached 0.3 s.
            CanPanelUnitsMove = true;
            m_DragTime = false;
            m_CurDragTime = 0f;
            if (m_CreateShipObj != null)
                Destroy(m_CreateShipObj.gameObject);
        }

        void DragOnDown(UIShipManagerCell cell)
        {
            if (cell == null)
                return;
            m_ClickMousPos = Input.mousePosition;
            m_SelectedCell = cell;
            m_DragTime = true;
        }

        void DragOnPress()
        {
            Vector3 pos = m_Cam.ScreenToWorldPoint(Input.mousePosition);
            m_CreateShipObj.transform.position = new Vector3(pos.x, pos.y, m_OBJ_DEPTH_POSITION);
        }

        void DragOnUp()
        {
            if (m_CreateShipObj != null)
            {
                UIShipManagerCell cell = HitRayInCell();
                // Dropping on the cell that holds the currently selected unit does nothing; any
                // other cell swaps with the pressed one.
                if (cell != null && cell.UnitInCell.UnitID != UIShipUpgrade.Instance.SelectedUnit.id)
                    Swap(m_SelectedCell, cell);
            }

            ResetDrag();
        }

        UIShipManagerCell HitRayInCell()
        {
            // A zero-direction 2D raycast acts as a point test at the cursor's world position; a
            // hit collider without a cell component also yields null.
            RaycastHit2D hit = Physics2D.Raycast(m_Cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

            if (hit.collider != null)
                return hit.collider.GetComponent<UIShipManagerCell>();
            return null;
        }
        #endregion

    }
}
