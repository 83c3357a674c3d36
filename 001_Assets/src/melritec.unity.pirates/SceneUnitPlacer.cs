/*
 * Lets the local player drag one of their own ships onto hex cells during placement. Update starts
 * a pick on a left-button press when no ship is held, no GUI button was clicked and no window is
 * open. While a ship is held, each frame's raycast snaps it to the hovered cell if that cell's
 * obstacle type equals m_ObstaleType. On release the ship is committed to that cell or rejected,
 * then deselected, which unblocks the camera. ShowPlacementGrid records the cells that
 * MoveCameraToPlacementTiles and ClearPlaceTiles later use, so it has to run first.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates
{
    public class SceneUnitPlacer : MonoBehaviour
    {
        public delegate void UnitPlaceHandler(Ship unit);
        public UnitPlaceHandler OnUnitPlace;
        public UnitPlaceHandler OnUnitPlaceFail;

        public delegate void UnitSelectFromScene(Ship unit);
        public UnitSelectFromScene OnSelectFromScene;
        public UnitSelectFromScene OnUnSelectFromScene;

        private Ray m_Ray;
        private RaycastHit m_HitInfo;
        private Ship m_SelectedUnit;
        private Vector3 m_CenterPos = new Vector3();
        protected bool m_IsWnd;
        protected HexGridController m_HexController;
        protected ObstacleType m_ObstaleType;
        /// <summary>
        /// Cell the held ship is currently snapped to; Point.Unspecified means there is no valid
        /// target, so a release fails.
        /// </summary>
        private Point m_PlacingPoint = Point.Unspecified;
        private bool m_CanUnitSelect = true;
        private List<Point> m_ShowedCells = new List<Point>();
        private Vector3 m_PickedPosition = Vector3.zero;
        protected float m_ZoomAfterShowPlacementTiles = 19;

        public Ship SelectedUnit
        {
            get { return m_SelectedUnit; }
        }

        public Point PlacingPoint
        {
            get { return m_PlacingPoint; }
        }

        public ObstacleType ObstacleType
        {
            get { return m_ObstaleType; }
        }

        public bool CanUnitSelect
        {
            get { return m_CanUnitSelect; }
            set
            {
                // Any change discards the current target, so Update must find a matching cell
                // again before a release can place the ship.
                m_PlacingPoint = Point.Unspecified;
                m_CanUnitSelect = value;
            }
        }

        protected virtual void Start()
        {
            // When no battle InputManager exists, the island scene's input manager supplies the
            // hex controller.
            if (Battle.Inputs.InputManager.Instance != null)
                m_HexController = Battle.Inputs.InputManager.Instance.HexController;
            else
                m_HexController = ui.island.InputManager.Instance.HexManager;
        }

        protected virtual void Update()
        {
            // Because of the else, release handling runs whenever the press branch does not,
            // whether or not a GUI element was clicked.
            if (!UIButtonClick.GUIClicked && m_SelectedUnit == null && Input.GetMouseButtonDown(0) && !m_IsWnd)
            {
                OnMouseDownClick();
            }
            else
                if (Input.GetMouseButtonUp(0))
                {
                    OnMouseUpClick();
                }

            if (m_SelectedUnit != null && m_CanUnitSelect)
            {
                m_Ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(m_Ray, out m_HitInfo))
                {
                    Point mp = MapManager.Instance.GetCellIndexByPosition(m_HitInfo.point);
                    // An unchanged cell is skipped, so the ship is not repositioned every frame. A
                    // cell of another type clears the target but leaves the ship at its last
                    // snapped position, so releasing there fails.
                    if (mp != m_PlacingPoint && mp != Point.Unspecified)
                    {
                        if (MapManager.Instance.GetCellObstacleType(mp) == m_ObstaleType)
                        {
                            m_PlacingPoint = mp;
                            SetUnitMapPosition(m_SelectedUnit, mp);
                        }
                        else
                            m_PlacingPoint = Point.Unspecified;
                    }
                }
                else
                    m_PlacingPoint = Point.Unspecified;
            }
        }

        private void OnMouseDownClick()
        {
            // If there is no main camera, the ray from an earlier call is reused.
            if (Camera.main != null)
                m_Ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(m_Ray, out m_HitInfo))
            {
                Ship u = m_HitInfo.collider.GetComponent<Ship>();
                // Only ships whose player reports ItsMe can be picked; any other hit, or a miss,
                // goes to GetUnitFail.
                if (u != null && u.GetPlayer() != null && u.GetPlayer().ItsMe())
                {
                    GetUnit(u);
                }
                else
                {
                    GetUnitFail();
                }
            }
            else
            {
                GetUnitFail();
            }
        }

        private void OnMouseUpClick()
        {
            if (m_SelectedUnit != null)
            {
                // Placement needs both permission and a target cell; otherwise the fail path runs.
                // Either way the selection is cleared afterwards.
                if (m_CanUnitSelect && m_PlacingPoint != Point.Unspecified)
                {
                    SetUnit(m_SelectedUnit, m_PlacingPoint);
                }
                else
                {
                    SetUnitFail(m_SelectedUnit);
                }

                UnSelectUnit();
            }
        }

        protected virtual void SetUnitMapPosition(Ship unit, Point mapPoint)
        {
            unit.transform.position = MapManager.Instance.GetPositionByCellIndex(mapPoint);
        }

        protected virtual void GetUnitFail()
        {
        }

        protected virtual void SetUnitFail(Ship u)
        {
            if (OnUnitPlaceFail != null)
                OnUnitPlaceFail(u);
            // The ship resumes idling after a failed drop, undoing the StopAll from GetUnit.
            u.GetAnimationManager().Idle();
        }

        protected virtual void GetUnit(Ship u)
        {
            u.GetAnimationManager().StopAll();
            if (OnSelectFromScene != null)
                OnSelectFromScene(u);
            // Saved so that ReturnUnitToPickedPos can put the ship back where it was picked up.
            m_PickedPosition = u.transform.position;
            SelectUnit(u);
        }

        protected virtual void SetUnit(Ship u, Point mapPoint)
        {
            // The old cell gets m_ObstaleType again so it becomes placeable. The new cell is
            // marked Hill, so Update no longer treats it as a target unless the placement type is
            // Hill itself.
            if (u.MapPosition != Point.Unspecified)
                MapManager.Instance.SetCellObstacleType((Point)u.MapPosition, m_ObstaleType);
            u.MapPosition = mapPoint;
            MapManager.Instance.SetCellObstacleType(mapPoint, ObstacleType.Hill);
            if (OnUnitPlace != null)
                OnUnitPlace(u);
        }

        public void SelectUnit(Ship u)
        {
            m_SelectedUnit = u;
            // Blocks camera movement while a ship is held; UnSelectUnit lifts the block.
            CameraManager.BlockMoving = true;
        }

        public void UnSelectUnit()
        {
            // Listeners still receive the ship, because the field is cleared only after the call.
            if (OnUnSelectFromScene != null)
                OnUnSelectFromScene(m_SelectedUnit);
            m_SelectedUnit = null;
            m_PlacingPoint = Point.Unspecified;
            CameraManager.BlockMoving = false;
        }

        public void ReturnUnitToPickedPos(Ship u)
        {
            u.transform.position = m_PickedPosition;
            u.transform.localScale = Vector3.one;
        }

        public void ShowPlacementGrid()
        {
            // m_CenterPos becomes the average of all cell positions. For example, cells at x=0 and
            // x=4 give a center x of 2. If there are no cells, no division happens and nothing is
            // shown.
            List<Point> grid = MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement);
            m_CenterPos = Vector3.zero;
            m_ShowedCells.Clear();
            foreach (Point p in grid)
            {
                m_CenterPos += MapManager.Instance.GetPositionByCellIndex(p);
                m_ShowedCells.Add(p);
            }
            if (m_ShowedCells.Count > 0)
            {
                m_CenterPos /= m_ShowedCells.Count;
                ShowSelectionHexGrid(HexType.Select, m_ShowedCells.ToArray());
            }
        }

        protected virtual void ShowSelectionHexGrid(HexType type, Point[] cellsArray)
        {

            // This uses the battle InputManager's controller directly, not m_HexController.
            Battle.Inputs.InputManager.Instance.HexController.ShowSelectionHexGrid(type, cellsArray);
        }

        public void ClearPlacementGrid()
        {
            m_HexController.ClearSelectionHexGrid();
            m_ShowedCells.Clear();
        }

        public void ClearPlaceTiles()
        {
            // Only cells that still have the placement type are reset to None, so cells already
            // occupied (marked Hill) keep their mark.
            for (int i = 0; i < m_ShowedCells.Count; i++)
            {
                if (MapManager.Instance.GetCellObstacleType(m_ShowedCells[i]) == m_ObstaleType)
                {
                    MapManager.Instance.SetCellObstacleType(m_ShowedCells[i], ObstacleType.None);
                }
            }
        }

        public void MoveCameraToPlacementTiles()
        {
            if (m_ShowedCells.Count > 0)
            {
                // ZoomAfterShowPlacementTiles runs once the automatic camera move ends; it does
                // nothing in this class.
                CameraManager.Instance.OnEndCameraAutoMove += ZoomAfterShowPlacementTiles;
                // The target is moved 2 units along z plus Offset(), which is 0 here. With center
                // z=10 the camera goes to z=12.
                CameraManager.Instance.MoveCameraToPosition(new Vector3(m_CenterPos.x, m_CenterPos.y, m_CenterPos.z + 2 + Offset()));
            }
        }

        protected virtual void ZoomAfterShowPlacementTiles()
        {
        }

        protected virtual float Offset()
        {
            return 0;
        }
    }
}
