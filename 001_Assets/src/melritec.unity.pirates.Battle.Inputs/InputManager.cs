/*
 * Turns touch input into map selection, clicks, camera drag and pinch zoom for the battle scene.
 * Each frame, updateControls reads the touches. One finger drives a small gesture machine in
 * updateInputClick through curState, and two moving fingers drive zoom. Taps that pass the machine
 * reach processMouseClick, which raycasts into the map and sends SelectObject, ClickDown or
 * ClickUp to the IInputState held in m_State. States can swap m_State through SetState.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.Battle.Inputs
{
    public class InputManager : MonoBehaviour
    {
        public static InputManager Instance;

        public CameraManager CameraController;

        /// <summary>
        /// Gesture phase of the one-finger machine: WaitForInput, FirstClick after a press,
        /// CameraPush and CameraMoving while dragging, and ResetClick after a drag stalls.
        /// </summary>
        protected CurrentInputState curState;
        protected HexGridController m_GroundController;

		public NonSelectState NonSelectState { get; private set; }
		public BlockSelectState BlockSelectState { get; private set; }
		public SelectPreviewObjectState SelectPreviewObjectState { get; private set; }
		public SelectPlayerObjectState SelectPlayerObjectState { get; private set; }
		public SelectEnemyObjectState SelectEnemyObjectState { get; private set; }
		public SelectPlayerSkillState SelectPlayerSkillState { get; private set; }
        
        protected IInputState m_State;

        protected Vector3 touchStartPos = Vector3.zero;
        protected float cameraMoveTime;

        /// <summary>
        /// Distance in screen pixels that a press must travel from touchStartPos before it counts
        /// as a drag.
        /// </summary>
        public float touchZoneLimit = 50f;
        public float cameraPushTimeout = 0.5f;
        public float timeToSelectEnemy = 1f;

        protected Vector3 prevMousePos = Vector3.zero;

        protected Point lastMouseClickPoint = new Point(-1, -1);

        protected float clickTime;
        
        protected bool enableMovingInput = true;

        /// <summary>
        /// Finger distance from the previous pinch frame; 0 means no pinch is in progress.
        /// </summary>
        private float prevTouchDist = 0f;

        private float zoomTouchStopDistLimit = 5f;

        void Awake()
        {
			// Each state gets this manager to call back into. SelectPlayerSkillState is not built
			// here and is only assigned through SetSelectSkillState.
			NonSelectState = new NonSelectState(this);
			BlockSelectState = new BlockSelectState(this);
			SelectPreviewObjectState = new SelectPreviewObjectState(this);
			SelectPlayerObjectState = new SelectPlayerObjectState(this);
			SelectEnemyObjectState = new SelectEnemyObjectState(this);

			m_State = BlockSelectState;

            m_GroundController = GetComponent<HexGridController>();

            Instance = this;
        }

        public HexGridController HexController
        {
            get { return m_GroundController; }
        }

        public bool EnableMovingInput
        {
            get { return enableMovingInput; }
            set { enableMovingInput = value; }
        }
        
        public void SetState(IInputState state)
        {
            m_State = state;
        }

        public void SetSelectSkillState(SelectPlayerSkillState state)
        {
            SelectPlayerSkillState = state;
        }
        
        #region Implementation of IInputState

        /// <summary>
        /// The IInputState calls below are passed unchanged to whatever m_State holds, so their
        /// effect depends on the last SetState.
        /// </summary>
        public void SelectObject(BattleObject obj)
        {
            m_State.SelectObject(obj);
        }

        public void UnselectObject()
        {
            m_State.UnselectObject();
        }

        public void ClickDown(Vector3 point)
        {
            m_State.ClickDown(point);
        }

        public void ClickUp(Vector3 point)
        {
            m_State.ClickUp(point);
        }

        #endregion

        public void ShowAttackMarkers(BattleMission battle, BattlePlayer player)
        {
            // Clears the markers first. Then it shows an attack marker for each pair of a non-heal
            // ship and a non-bomb enemy object that the ship can shoot.
            MarkersController.Instance.ClearMarkers();
            Dictionary<int, Ship> ships = player.GetShips();
            foreach (Ship ship in ships.Values)
            {
                if (!Shipyard.IsHealShip(ship.ShipType))
                {
                    // Assumes every non-heal ship is a ShootShip; the cast throws for any other
                    // type.
                    ShootShip shootShip = (ShootShip)ship;
                    int[] playerIDs = battle.GetPlayerIDs();
                    foreach (int playerID in playerIDs)
                    {
                        BattlePlayer player2 = battle.GetPlayer(playerID);
                        if (player2.ItsEnemy(player))
                        {
                            Dictionary<int, BattleObject> objs = player2.GetObjects();
                            foreach (BattleObject obj in objs.Values)
                            {
                                if ((obj.ObjectType != ObjectTypes.Bomb) && 
                                    shootShip.CanShoot(obj))
                                {
                                    MarkersController.Instance
                                        .ShowMarker(obj.transform.position, MarkersController.MarkerTypes.AttackMarker);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected virtual void Update()
        {
            updateControls();
        }

        /// <summary>
        /// pMode 0 is a release, 1 is a press, and 2 is a move or a held first press, as
        /// updateControls maps touch phases.
        /// </summary>
        protected void updateInputClick(int pMode, Vector3 mousePos)
        {
            // A press or release that the GUI consumed clears the flag and resets the machine,
            // while moves still pass through.
            if ((UIButtonClick.GUIClicked) && (pMode != 2))
            {
                UIButtonClick.GUIClicked = false;
                curState = CurrentInputState.WaitForInput;
                return;
            }

            switch (pMode)
            {
                case 0:
                    // A release straight after a press with no drag is a tap, and
                    // processMouseClick sees FirstClick and sends ClickUp.
                    if ((curState == CurrentInputState.FirstClick) && 
                        (enableMovingInput))
						processMouseClick(mousePos);
					if (curState == CurrentInputState.CameraMoving)
                    {
                        CameraController.StopMovingCamera();
                    }
                    touchStartPos = Vector3.zero;
                    curState = CurrentInputState.WaitForInput;
                    break;
                case 1:
                    // Runs before curState becomes FirstClick, so processMouseClick still sees
                    // WaitForInput and selects or clicks down on the pressed cell.
                    if ((curState == CurrentInputState.WaitForInput) && (enableMovingInput))
					processMouseClick(mousePos);
					touchStartPos = mousePos;
                    clickTime = Time.time;
                    curState = CurrentInputState.FirstClick;
                    break;
                case 2:
                    if ((curState == CurrentInputState.FirstClick) || 
                        (curState == CurrentInputState.ResetClick))
                    {
                        // Example: with touchZoneLimit 50, a press at (100,100) dragged to
                        // (130,140) is 50 pixels away and starts a camera push that lasts
                        // cameraPushTimeout seconds.
                        if (Vector3.Distance(touchStartPos, mousePos) >= touchZoneLimit)
                        {
                            curState = CurrentInputState.CameraPush;
                            cameraMoveTime = Time.time + cameraPushTimeout;
                        }
                    }
                    if (curState == CurrentInputState.CameraPush)
                    {
                        // Once the timeout passes, the push becomes CameraMoving; the camera
                        // follows the pointer in both phases.
                        if (Time.time > cameraMoveTime)
                        {
                            curState = CurrentInputState.CameraMoving;
                        }
                        CameraController.GoToScreenPoint(mousePos);
                    }
                    else if (curState == CurrentInputState.CameraMoving)
                    {
                        CameraController.GoToScreenPoint(mousePos);
                        // If the pointer moved less than 5 pixels since the last frame, the camera
                        // stops and touchStartPos is re-anchored, so pushing again needs another
                        // drag of touchZoneLimit.
                        if (Vector3.Distance(mousePos, prevMousePos) < 5)
                        {
                            CameraController.StopMovingCamera();
                            touchStartPos = mousePos;
                            curState = CurrentInputState.ResetClick;
                        }
                    }
                    break;
            }
            prevMousePos = mousePos;
        }

        protected void processMouseClick(Vector3 mousePos)
        {
            if (!EnableMovingInput)
                return;
            Ray r = UnityEngine.Camera.main.ScreenPointToRay(mousePos);
            RaycastHit hit;
            // Without a hit, ClickDown or ClickUp receives Constants.sOutOfScreen instead of a
            // world point.
            if (Physics.Raycast(r, out hit))
            {
                switch (curState)
                {
                    case CurrentInputState.WaitForInput:
                        Point pos = MapManager.Instance.GetCellIndexByPosition(hit.point);
                        // A hit outside the grid gives Point.Unspecified and is treated like a
                        // click off the map.
                        if (pos != Point.Unspecified)
                        {
                            BattleObject obj = BattleMapManager.BattleInstance.GetObjectByCellIndex(pos);
                            // An occupied cell selects its object, and an empty cell becomes a
                            // ClickDown at the hit point.
                            if (obj != null)
                                SelectObject(obj);
                            else
                                ClickDown(hit.point);
                        }
                        else
                        {
                            ClickDown(Constants.sOutOfScreen);
                        }
                        break;
                    case CurrentInputState.FirstClick:
                        ClickUp(hit.point);
                        break;
                }
            }
            else
            {
                switch (curState)
                {
                    case CurrentInputState.WaitForInput:
                        ClickDown(Constants.sOutOfScreen);
                        break;
                    case CurrentInputState.FirstClick:
                        ClickUp(Constants.sOutOfScreen);
                        break;
                }
            }
        }

        private void updateControls()
        {
            float distDelta = 0f;
            if (Input.touchCount == 1)
            {
                // A non-zero distance means the last frame was a pinch, so the single finger
                // starts a fresh gesture from WaitForInput.
                if (prevTouchDist != 0f)
                {
                    prevTouchDist = 0f;
                    curState = CurrentInputState.WaitForInput;
                }
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    updateInputClick(1, Input.touches[0].position);
                }
                else if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    updateInputClick(0, Input.touches[0].position);
                }
                else if ((Input.touches[0].phase == TouchPhase.Moved) || (curState == CurrentInputState.FirstClick))
                {
                    // Also reached by a finger held still during FirstClick, so the drag check
                    // runs on every frame of that press.
                    updateInputClick(2, Input.touches[0].position);
                }
            }
            else if ((Input.touchCount == 2) && (Input.touches[0].phase == TouchPhase.Moved) && (Input.touches[1].phase == TouchPhase.Moved))
            {

                // Pinch only updates when both fingers moved this frame. The first such frame just
                // records the distance, because prevTouchDist is still 0.
                float curTouchDist = (Input.touches[1].position - Input.touches[0].position).magnitude;
               
                if (curTouchDist == prevTouchDist)
                {
                    if (CameraManager.Instance.GetCameraZoomSpeed() != 0f)
                        CameraManager.Instance.SetCameraZoomSpeed(0f);
                }
                else 
                {
                    if (prevTouchDist != 0f)
                    {
                        distDelta = curTouchDist - prevTouchDist;
                        // Example: a change of 3 pixels is under the 5-pixel limit, so zooming
                        // stops instead of gaining speed.
                        if (Mathf.Abs(distDelta) < zoomTouchStopDistLimit)
                        {
                            distDelta = 0f;
                            CameraManager.Instance.StopZooming();
                        }
                        else
                        {
                            var width = Mathf.Abs(Input.touches[0].position.x - Input.touches[1].position.x);
                            var height = Mathf.Abs(Input.touches[0].position.y - Input.touches[1].position.y);
                            var zoomPos = Vector2.Min(Input.touches[0].position, Input.touches[1].position);

                            // The smaller corner plus half the width and height is the midpoint
                            // between the fingers. It is given at the near clip plane depth as the
                            // zoom centre.
                            CameraManager.Instance.MousePos = new Vector3(zoomPos.x + width / 2f, zoomPos.y + height / 2f, UnityEngine.Camera.main.nearClipPlane);

                            // Converted to a change per second and negated, so spreading the
                            // fingers gives a negative speed. Example: 12 pixels in a 0.02 s frame
                            // gives -600.
                            distDelta = (distDelta / Time.deltaTime) * -1f;
                        }
                    }
                }
                prevTouchDist = curTouchDist;
            }
            if (distDelta != 0f)
            {
                CameraController.StopMovingCamera();
                touchStartPos = new Vector3(0f, 10, 10);
                CameraController.AddCameraZoomSpeed(distDelta);               
            }
        }
    }
}
