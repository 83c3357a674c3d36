/*
 * Turns single-touch input on the island into building selection, building dragging and island
 * object selection. Update maps the touch phases onto OnMouseDown, OnMousePress and OnMouseUp,
 * which read Input.mousePosition, relying on Unity's touch-to-mouse simulation. A touch first
 * reports its UI and world hits to OnUIClick, then raycasts through the UI camera and the main
 * camera. Touching an already selected movable building makes it IslandManager.BuildingToMove;
 * while the touch is held, the building snaps to the cell under the finger when that cell allows
 * it. On release, a moved building is placed; otherwise, how far the finger travelled decides
 * between selecting and unselecting. The state shared between phases lives in
 * IslandManager.Instance and in the m_ fields.
 */
using UnityEngine;
using System;
using System.Linq;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.island
{
    public class IslandInputManager : InputManager
    {
        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened instance.
        /// </summary>
        public static IslandInputManager IslandInputManagerInstance;

        /// <summary>
        /// Receives the object hit through the UI camera and the object hit through the main
        /// camera, either of which may be null. It fires on every touch start, before the disable
        /// checks.
        /// </summary>
        public Action<GameObject, GameObject> OnUIClick;

        /// <summary>
        /// The cell the dragged building last snapped to. OnMouseUp resets it to Unspecified, so
        /// the first press frame of a new drag only records the cell.
        /// </summary>
        Point m_prevPoint = Point.Unspecified;
        Ray m_ray;
        RaycastHit m_hitinfo;
        protected Vector3 m_StartPosition;
        protected Vector3 m_prevMousePos;
        /// <summary>
        /// Reset at the start of each touch. The UI raycast sets it, and so does any main-camera
        /// hit on a collider that carries a UISprite.
        /// </summary>
        protected bool m_IsUIClick = false;
        /// <summary>
        /// Set when a touch starts on UI tagged UnclickableUI or PlayerInfoButton. While set,
        /// camera movement stays blocked until the release.
        /// </summary>
        bool m_UnclickableUI = false;
        /// <summary>
        /// Max means no target type. While another type is set, SelectBuilding accepts only
        /// buildings of that type.
        /// </summary>
        StructureTypes m_TargetStructureType = StructureTypes.Max;

        public Action OnTargetStructureSelected;

        public StructureTypes TargetStructureType
        {
            set { m_TargetStructureType = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            IslandInputManagerInstance = this;
        }


        /// <summary>
        /// All three checks require exactly one touch, so multi-touch is ignored. OnMousePress runs
        /// on every single-touch frame, including the frame where the touch begins and the frame
        /// where it ends, so the order within a frame is down then press, or press then up.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    OnMouseDown();
                }
            }
            if (Input.touchCount == 1)
            {
                OnMousePress();
            }
            if (Input.touchCount == 1)
            {
                if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
                {
                    OnMouseUp();
                }
            }
        }

        /// <summary>
        /// Returns the IslandBuilding on the collider under the main-camera ray, and stores the hit
        /// cell in lastMouseClickPoint. It returns null when that cell is Unspecified, even if a
        /// building was hit.
        /// </summary>
        public IslandBuilding MouseClickObject(Vector3 mousePos)
        {
            Ray ray = Camera.main.ScreenPointToRay(mousePos);
            RaycastHit hit;

            IslandBuilding islandBuilding = null;
            if (Physics.Raycast(ray, out hit))
            {
                GameObject go = hit.collider.gameObject;
                if (go != null)
                {
                    islandBuilding = go.GetComponent<IslandBuilding>();
                    if (go.GetComponent<UISprite>() != null)
                    {
                        m_IsUIClick = true;
                    }
                }
            }

            lastMouseClickPoint = MapManager.Instance.GetCellIndexByPosition(hit.point);

            if (lastMouseClickPoint == Point.Unspecified)
            {
                return null;
            }

            if (islandBuilding != null)
            {
                return islandBuilding;
            }

            return null;
        }


        /// <summary>
        /// Mirrors MouseClickObject but looks for an IslandObject component instead of a building.
        /// </summary>
        public IslandObject MouseClickIslandObject(Vector3 mousePos)
        {
            Ray ray = Camera.main.ScreenPointToRay(mousePos);
            RaycastHit hit;

            IslandObject islandObject = null;
            if (Physics.Raycast(ray, out hit))
            {
                GameObject go = hit.collider.gameObject;
                if (go != null)
                {
                    islandObject = go.GetComponent<IslandObject>();
                    if (go.GetComponent<UISprite>() != null)
                    {
                        m_IsUIClick = true;
                    }
                }
            }

            lastMouseClickPoint = MapManager.Instance.GetCellIndexByPosition(hit.point);

            if (lastMouseClickPoint == Point.Unspecified)
            {
                return null;
            }

            if (islandObject != null)
            {
                return islandObject;
            }

            return null;
        }

        /// <summary>
        /// OnUIClick fires even while input is disabled. If either raycast marked the touch as a UI
        /// touch, the method returns before recording m_StartPosition, so no drag or selection
        /// starts from UI.
        /// </summary>
        protected virtual void OnMouseDown()
        {
            if (OnUIClick != null)
            {
                OnUIClick(UIClick(UnityEngine.Input.mousePosition), IngameClick(UnityEngine.Input.mousePosition));
            }

            if (IslandUIManager.Instance.DisableInputAndAllUI || IslandManager.Instance.DisableInput)
            {
                return;
            }

            m_IsUIClick = false;

            IsUIClick(Input.mousePosition);

            IslandBuilding building = MouseClickObject(Input.mousePosition);

            if (m_IsUIClick)
            {
                return;
            }

            // m_prevMousePos is recorded only when the touch starts off any building. OnMouseUp
            // compares against it to detect a tap on empty ground.
            if (building == null)
            {
                m_prevMousePos = Input.mousePosition;
            }
            else
            {
                // A drag starts only on a building that is already selected, so the first tap
                // selects it and a later touch moves it.
                MoveBuilding(building);
                if (building.BuildingIsNew)
                {
                    building.SetNewBuilding();
                }
            }

            m_StartPosition = Input.mousePosition;
        }

        /// <summary>
        /// Runs every single-touch frame and does work only while a building is being moved.
        /// </summary>
        protected virtual void OnMousePress()
        {
            if (IslandUIManager.Instance.DisableInputAndAllUI || IslandManager.Instance.DisableInput)
            {
                return;
            }

            if (IslandManager.Instance.BuildingToMove != null)
            {

                // When EnableBuildings is set, the first part of the drag disables the building
                // colliders, hides the main building menu, shows the placement grid and switches
                // the camera to scroll mode.
                if (IslandManager.Instance.EnableBuildings)
                {
                    IslandManager.Instance.DisableBuildingCollider(false);
                    MainBuildingMenuManager.Instance.HideMenu();
                    IslandManager.Instance.BuildingToMove.ShowGrid();
                    CameraManager.Instance.ScrollMode = true;
                }

                m_ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(m_ray, out m_hitinfo))
                {
                    Point _point = MapManager.Instance.GetCellIndexByPosition(m_hitinfo.point);

                    // On the first frame of a drag the building is not moved; its current position
                    // is only validated.
                    if (m_prevPoint == Point.Unspecified)
                    {
                        m_prevPoint = _point;
                        IslandManager.Instance.BuildingToMove.CheckPositionOnMoveBuilding();
                    }
                    else if (m_prevPoint != _point && _point != Point.Unspecified)
                    {
                        m_prevPoint = _point;

                        Vector3 _pos = Vector3.zero;
                        bool _can_move = false;

                        // Land buildings need Build cells and are placed at height 1.75. Water
                        // buildings need Free or UnitPlacement cells. On any other cell the
                        // building stays where it was, for example a land building dragged over a
                        // Free cell, but its position is still re-checked.
                        if (!IslandManager.Instance.BuildingToMove.BuildingOnWater)
                        {
                            _pos = MapManager.Instance.GetPositionByCellIndex(_point, 1.75f);
                            if (MapManager.Instance.GetCellObstacleType(_point) == ObstacleType.Build) _can_move = true;
                        }
                        else
                        {
                            _pos = MapManager.Instance.GetPositionByCellIndex(_point);
                            if (MapManager.Instance.GetCellObstacleType(_point) == ObstacleType.Free || MapManager.Instance.GetCellObstacleType(_point) == ObstacleType.UnitPlacement)
                                _can_move = true;
                        }

                        if (_can_move)
                        {
                            IslandManager.Instance.BuildingToMove.transform.position = _pos;
                        }

                        IslandManager.Instance.BuildingToMove.CheckPositionOnMoveBuilding();
                    }


                }
            }

        }

        /// <summary>
        /// m_prevPoint is cleared before the disable check, so the next drag starts fresh even if
        /// this release is ignored.
        /// </summary>
        protected virtual void OnMouseUp()
        {
            m_prevPoint = Point.Unspecified;
            if (IslandUIManager.Instance.DisableInputAndAllUI || IslandManager.Instance.DisableInput)
            {
                return;
            }

            // Releases the camera block that IsUIClick set at the start of the touch.
            if (m_UnclickableUI)
            {
                m_UnclickableUI = false;
                CameraManager.BlockMoving = false;
            }

            // When EnableBuildings is off, the colliders and the main menu are restored. A
            // building being moved loses its selection, and a new building shows its arrows at its
            // current cell.
            if (!IslandManager.Instance.EnableBuildings)
            {
                IslandManager.Instance.DisableBuildingCollider(true);
                MainBuildingMenuManager.Instance.ShowMenu();
                if (IslandManager.Instance.BuildingToMove != null)
                {
                    IslandManager.Instance.BuildingToMove.ClearSelection();
                    CameraManager.Instance.ScrollMode = false;
                }
                if (IslandManager.Instance.BuildingToMove != null && IslandManager.Instance.BuildingToMove.BuildingIsNew)
                {
                    IslandManager.Instance.BuildingToMove.ShowArrows(MapManager.Instance.GetCellIndexByPosition(IslandManager.Instance.BuildingToMove.transform.position));
                }
            }

            if (IslandManager.Instance.CanMoveBuilding)
            {
                CameraManager.Instance.StopMovingCamera();
                IslandManager.Instance.CanMoveBuilding = false;
            }

            // A building that was being dragged is placed: existing buildings through SetBuilding,
            // new ones through SetNewBuilding. Its collider, turned off by MoveBuilding, is
            // re-enabled, and the reference is cleared. The Move flag is not cleared here.
            if (IslandManager.Instance.BuildingToMove != null)
            {
                if (!IslandManager.Instance.BuildingToMove.BuildingIsNew)
                {
                    IslandManager.Instance.BuildingToMove.SetBuilding();
                }
                else
                {
                    IslandManager.Instance.BuildingToMove.SetNewBuilding();
                }
                IslandManager.Instance.BuildingToMove.GetComponent<BoxCollider>().enabled = true;
                IslandManager.Instance.BuildingToMove = null;
            }
            else
            {
                // While IslandManager.Move is set, the release returns early, which also skips
                // island object selection.
                if (IslandManager.Instance.Move)
                {
                    return;
                }
                else
                {
                    IslandBuilding building = MouseClickObject(Input.mousePosition);

                    if (building != null)
                    {
                        // A building is selected only if the finger moved less than 50 pixels
                        // since the touch began. For example, a start at (100,200) and an end at
                        // (130,240) are exactly 50 apart, so the building is not selected.
                        if (Vector3.Distance(m_StartPosition, Input.mousePosition) < 50f)
                        {
                            SelectBuilding(building);
                        }
                    }
                    else if (IslandManager.Instance.SelectedBuilding != null && Vector3.Distance(Input.mousePosition, m_prevMousePos) <= 10f)
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit))
                        {
                            IslandManager.Instance.SelectedBuilding.UnselectBuilding();
                        }
                    }
                }

            }

            // This check runs on every release that gets this far, including one that just placed
            // a moved building.
            IslandObject islandObject = MouseClickIslandObject(Input.mousePosition);
            if (islandObject != null)
            {
                islandObject.Select();
            }
        }

        /// <summary>
        /// Ignores a null building, a static building that is already selected, and any building
        /// that is playing its repair animation. Otherwise the current selection is dropped first.
        /// In target mode, only an unselected building of the target type gets selected; that
        /// consumes the callback once and ends target mode, and any other building leaves nothing
        /// selected.
        /// </summary>
        protected virtual void SelectBuilding(IslandBuilding building)
        {
            if (building == null)
            {
                return;
            }
            if (building.IsStaticBuilding && building == IslandManager.Instance.SelectedBuilding)
            {
                return;
            }

            if (building.BuildingIsShowingRepairingAnimation)
            {
                return;
            }

            if (IslandManager.Instance.SelectedBuilding != null)
            {
                IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            }

            if (m_TargetStructureType != StructureTypes.Max)
            {
                if (m_TargetStructureType == building.CurBuildingType && !building.Selected)
                {
                    building.SelectBuilding();
                    if (OnTargetStructureSelected != null)
                    {
                        OnTargetStructureSelected();
                        OnTargetStructureSelected = null;
                    }

                    m_TargetStructureType = StructureTypes.Max;
                }
                return;
            }

            if (!building.Selected)
            {
                building.SelectBuilding();
            }
        }

        /// <summary>
        /// Static buildings never move, and unselected buildings are not picked up. The building's
        /// collider is disabled so that OnMousePress's raycast lands on the ground beneath it
        /// rather than on the building itself.
        /// </summary>
        void MoveBuilding(IslandBuilding obj)
        {
            if (obj == null)
            {
                return;
            }
            IslandBuilding building = obj.GetComponent<IslandBuilding>();

            if (building.IsStaticBuilding)
            {
                return;
            }

            if (building.Selected)
            {
                IslandManager.Instance.CanMoveBuilding = true;
                IslandManager.Instance.BuildingToMove = building;
                IslandManager.Instance.Move = true;
                obj.GetComponent<BoxCollider>().enabled = false;
                building.StartMoving();
            }
        }

        /// <summary>
        /// Any hit through the island UI camera counts as a UI touch. The two tags additionally
        /// block camera movement until the release.
        /// </summary>
        private void IsUIClick(Vector3 mousePos)
        {
            if (IslandUIManager.Instance == null)
            {
                return;
            }
            
            Ray ray = IslandUIManager.Instance.cam.ScreenPointToRay(mousePos);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                m_IsUIClick = true;
                if (hit.collider.tag.Equals("UnclickableUI") || hit.collider.tag.Equals("PlayerInfoButton"))
                {
                    m_UnclickableUI = true;
                    CameraManager.BlockMoving = true;
                }
            } 
        }

        /// <summary>
        /// Tries a 3D raycast first. If that misses, a zero-length 2D raycast at the world point
        /// picks up 2D colliders under the touch.
        /// </summary>
        private GameObject UIClick(Vector3 mousePos)
        {
            Ray ray = IslandUIManager.Instance.cam.ScreenPointToRay(mousePos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                return hit.collider.gameObject;
            }
            else
            {
                RaycastHit2D _hit = Physics2D.Raycast(IslandUIManager.Instance.cam.ScreenToWorldPoint(mousePos),Vector2.zero);
                if (_hit.collider != null)
                {
                    return _hit.collider.gameObject;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Any exception, such as Camera.main being null when no camera is tagged MainCamera, is
        /// turned into a null result.
        /// </summary>
        private GameObject IngameClick(Vector3 mousePos)
        {
            try
            {
                Ray ray = Camera.main.ScreenPointToRay(mousePos);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    return hit.collider.gameObject;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A variant of IsUIClick that uses the PlayerIslandManager UI camera. It only sets the UI
        /// flag and does no tag handling.
        /// </summary>
        protected virtual void IsUIClickOnShowIsland(Vector3 mousePos)
        {
            if (PlayerIslandManager.Instance == null)
            {
                return;
            }

            Ray ray = PlayerIslandManager.Instance.UICamera.ScreenPointToRay(mousePos);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                m_IsUIClick = true;
            }
        }
    }
}
