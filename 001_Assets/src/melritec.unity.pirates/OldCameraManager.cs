/*
 * Drives a top-down game camera from mouse and touch input each frame: drag panning with a short
 * glide, timed travel toward a target point, two-finger rotation around a ground pivot with a
 * fading spin, and zoom by flying toward or away from the cursor. The pan limits come from a
 * BoxCollider read in Start, and OnMoveCamera and CheckPoint test them against the ground point
 * under the viewport position Center. Update runs the steps in a fixed order: pan glide, travel
 * toward destinationCameraPoint, rotation detection in Calculate, then either rotation or zoom,
 * then the fading spin. Zoom and travel are started from outside through AddCameraZoomSpeed,
 * SetTarget and the screen-point pair, and Update then applies them and lets them decay. The
 * static Block flags are shared with other code and gate these steps.
 */
using UnityEngine;
using System.Collections;
using melritec.unity.iTweens;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates
{
    public class OldCameraManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it refers to the instance that awoke most recently.
        /// </summary>
        public static OldCameraManager Instance;
        /// <summary>
        /// While true, Update only refreshes health bars and returns, and GoToScreenPoint and
        /// AddCameraZoomSpeed ignore their calls.
        /// </summary>
        public static bool BlockMoving = false;
        public static bool BlockRotation = false;
        /// <summary>
        /// OnCameraMove moves the camera only while this is true.
        /// </summary>
        public static bool BlockZooming = true;

        /// <summary>
        /// The last nonzero drag step, replayed by Inertion as the pan glide; zero means there is
        /// nothing to replay.
        /// </summary>
        public static Vector3 m_prev = Vector3.zero;
        /// <summary>
        /// A viewport point; a y above 1 lies beyond the top edge of the view. It marks the ground
        /// point used as the rotation pivot and for bounds checks.
        /// </summary>
        public static Vector2 Center = new Vector2(0.5f, 1.25f);

        public bool OutBorder
        {
            get { return m_outBorder; }
            set { m_outBorder = value; }
        }

        public bool ReverseZoomBack
        {
            get { return m_reverseZoomOut; }
            set { m_reverseZoomOut = value; }
        }

        /// <summary>
        /// Start overwrites all four from the collider bounds, so these initial values only hold
        /// until then.
        /// </summary>
        public float xMin, zMin = -50, zMax = 15, xMax = 50;

        [System.NonSerialized]
        public Vector3 translation, MousePos = Vector3.zero;

        [System.NonSerialized]
        private float m_CameraFocusSpeed = 0.25f;

        public static bool isRotating = false;
        private MeshFilter sea;
        private Vector3 dPos;

        private Vector3 screenCenter;

        /// <summary>
        /// A turn delta above minTurnAngle degrees is scaled by about 1.57; smaller deltas are
        /// treated as jitter and dropped.
        /// </summary>
        private const float pinchTurnRatio = Mathf.PI / 2;
        private const float minTurnAngle = 1;

        private float turnAngleDelta;
        private float turnAngle;

        /// <summary>
        /// The fading spin: Update rotates by m_prevSpeed times m_moveInertTime while
        /// m_inertionMove is set.
        /// </summary>
        private float m_moveInertTime;
        private float m_prevSpeed;
        private bool m_inertionMove = false;

        private int deltaAngle;

        /// <summary>
        /// Set by GetScreenCenter and cleared by OnRotationStop; Rotate does nothing until a pivot
        /// has been captured.
        /// </summary>
        private bool m_cameraScreen = false;
        private Vector3 m_distPrev;

        protected float mapSize;
        protected float mapScaleNew = -1;
        protected float inertTime;
        private bool inert = false;

        //движение камеры
        protected float cameraTouchMoveSpeed = 30;
        protected float cameraTargetMoveSpeed = 15;
        protected float screenToCameraCoeff = 0.05f; //коэффициент для перевода расстояний между точками касания и начальной точкой камеры в точки камеры

        protected float cameraMaxZoom = 3.5f, cameraMinZoom = 0.01f;
        private float curCameraZoom;

        /// <summary>
        /// Used by the target travel in Update: speed in units per second, with acceleration and
        /// deceleration each spread over the first and last accelZone fraction of the trip.
        /// </summary>
        protected float cameraAccel = 0.5f, maxSpeed = 0.5f, minSpeed = 0.01f, accelZone = 0.15f;
        protected float DragSpeed = 0.4f;
        private float cameraMoveSpeed;

        private GameObject targetObject;
        private float accelDist;
        private int targetMoveMode;
        private float spendDist;

        private float cameraCurZoomSpeed; //текущая скорость зуминга
        private float cameraMaxZoomSpeed = 0.5f, cameraMinZoomSpeed = 0.1f; //пороги максимальной и минимальной скоростей зуминга (максимальную использовать при щипке)
        private float zoomSpendTime; //пройденное время с последнего изменения скорости зуммирования
        private float minZoomValue, scaleRes;

        /// <summary>
        /// Keeps a border push-back from starting again until the cameraMove coroutine clears it.
        /// </summary>
        private bool calc = false;
        private bool isZooming = false;

        private bool m_reverseZoomOut = false;
        private bool m_outBorder = false;

        private Vector2 clickPos1 = Vector2.zero, clickPos2 = Vector2.zero, prevClickPos1 = Vector2.zero, prevClickPos2 = Vector2.zero;

        private Vector3 startCameraPoint = Vector3.zero, destinationCameraPoint = Vector3.zero;
        private Vector3 start2DPoint = Vector3.zero, destination2DPoint = Vector3.zero;
        private bool m_CameraAutoMoving = false;

        public float GetCameraZoomSpeed()
        {
            return cameraCurZoomSpeed;
        }

        public float CameraFocusSpeed
        {
            get { return m_CameraFocusSpeed; }
        }

        public void SetCameraZoomSpeed(float value)
        {
            cameraCurZoomSpeed = value;
        }

        public bool CameraAutoMoving
        {
            get { return m_CameraAutoMoving; }
        }

        void Awake()
        {
            Instance = this;
        }

        protected void Start()
        {
            curCameraZoom = 10f;

            // Falls back to the InputManager collider when the Mission object has none; mapSize
            // takes the larger half extent, so extents of x 40 and z 25 give 40.
            BoxCollider collider = Mission.Instance.gameObject.GetComponent<BoxCollider>();
            
            if (collider == null)
                collider = InputManager.Instance.gameObject.GetComponent<BoxCollider>();

            if (collider.bounds.extents.x >= collider.bounds.extents.z)
                mapSize = collider.bounds.extents.x;
            else
                mapSize = collider.bounds.extents.z;

            xMin = collider.bounds.min.x;
            xMax = collider.bounds.max.x;
            zMax = collider.bounds.max.z;
            zMin = collider.bounds.min.z;
        }

        private void Update()
        {
            // Health bars are refreshed even while movement is blocked.
            if (BlockMoving && SceneManager.Instance != null)
            {
                SceneManager.Instance.UpdateHealthBarPositions();
                SceneManager.Instance.UpdateHealthBarRotations();
            }

            if (BlockMoving || (IslandManager.Instance != null && IslandManager.Instance.CanMoveBuilding))
                return;

            // A click cancels the pan glide before it is applied this frame.
            if (Input.GetMouseButtonDown(0) && inert)
                inert = false;

            Inertion(inert);

            Vector3 cameraMoveVec = Vector3.zero;
            // Vector3.zero stands for "no destination", so StopMovingCamera only has to reset this
            // field.
            if (destinationCameraPoint != Vector3.zero)
            {
                float cameraDistance = Vector3.Distance(destinationCameraPoint, transform.position);
                Vector3 moveVec = Vector3.Normalize(destinationCameraPoint - transform.position);

                if (targetObject != null)
                {
                    // Three phases: 1 accelerates (with cameraAccel 0.5, speed reaches maxSpeed
                    // 0.5 after one second or ends once accelDist has been covered), 2 cruises,
                    // and 3 slows down to no less than minSpeed once the remaining distance falls
                    // below accelDist.
                    switch (targetMoveMode)
                    {
                        case 1:
                            cameraMoveSpeed += cameraAccel * Time.deltaTime;
                            if (cameraMoveSpeed > maxSpeed)
                            {
                                cameraMoveSpeed = maxSpeed;
                                targetMoveMode = 2;
                            }
                            cameraMoveVec = moveVec * cameraMoveSpeed * Time.deltaTime;
                            spendDist += cameraMoveVec.magnitude;
                            if (spendDist > accelDist)
                                targetMoveMode = 2;
                            break;

                        case 2:
                            cameraMoveVec = moveVec * cameraMoveSpeed * Time.deltaTime;
                            if ((cameraDistance - cameraMoveVec.magnitude) < accelDist)
                                targetMoveMode = 3;
                            break;

                        case 3:
                            cameraMoveSpeed -= cameraAccel * Time.deltaTime;
                            if (cameraMoveSpeed < minSpeed)
                                cameraMoveSpeed = minSpeed;
                            cameraMoveVec = moveVec * cameraMoveSpeed * Time.deltaTime;
                            break;
                    }
                }
                else
                {
                    // Screen-point travel has no target object and uses a fixed speed of 8.
                    cameraMoveSpeed = 8f;
                    cameraMoveVec = moveVec * cameraMoveSpeed * Time.deltaTime;
                }

                // A second finger cancels the travel and skips the rest of this frame.
                if (Input.touchCount > 1)
                {
                    destinationCameraPoint = Vector3.zero;
                    return;
                }

                // The pan itself is applied by Move, which reads the mouse axes.
                Move(true);

                // When the finger lifts, travel stops and the last drag step turns into a glide;
                // Inertion removes 5 times deltaTime from inertTime each frame, so the glide lasts
                // about 0.2 seconds.
                if (Input.touchCount > 0 && (Input.touches[0].phase == TouchPhase.Ended ||
                    Input.touches[0].phase == TouchPhase.Canceled))
                {
                    StopMovingCamera();
                    if (m_prev != Vector3.zero)
                    {
                        inertTime = 1.0f;
                        inert = true;
                    }
                }
            }

            Calculate();

            // Rotation wins over zoom whenever this frame's scaled turn exceeds 2 degrees.
            if (Mathf.Abs(turnAngleDelta) > 2f)
                Rotate(turnAngleDelta);
            else
            {
                // Zoom runs only while the speed magnitude is above 1. Each frame it loses twice
                // the time elapsed since the last AddCameraZoomSpeed, so it fades faster and
                // faster; at 0.1 s frames a speed of 3.5 goes 3.3, 2.9, 2.3, 1.5, 0.5 and then
                // ends.
                if (Mathf.Abs(cameraCurZoomSpeed) > 1f)
                {
                    isZooming = true;
                    zoomSpendTime += Time.deltaTime;
                    float newAbsSpeed = Mathf.Abs(cameraCurZoomSpeed) - zoomSpendTime * 2f; //расчитыааем новую скорость в зависимости от скорости касаний и времени после последнего добавления скорости
                    // With no cursor position the frame returns early, so the speed does not
                    // decay.
                    if (MousePos == Vector3.zero)
                        return;
                    Vector3 curMousePos = Camera.main.ScreenToWorldPoint(MousePos);
                    cameraMoveVec = transform.position; //переменная для вычисления направления
        
                    cameraMoveVec.y = cameraMoveVec.y / curCameraZoom; //приводим координаты к единичному вектору для вычисления направления
                    curCameraZoom += cameraCurZoomSpeed * Time.deltaTime; //прибавляем к зуму новое значение
            
                    if (newAbsSpeed > cameraMinZoomSpeed)
                        cameraCurZoomSpeed = newAbsSpeed * Mathf.Sign(cameraCurZoomSpeed);
                    else
                        cameraCurZoomSpeed = 0;

                    cameraMoveVec.y *= curCameraZoom; //убираем приведение к единичному вектору, получаем новую координату
                    // The actual zoom motion happens here, toward or away from the world point
                    // under the cursor.
                    OnCameraMove(curMousePos, newAbsSpeed);
                    
                }
                else
                {
                    // When a zoom ends after the view center has left the bounds, the next zoom
                    // reuses the offset stored in OnCameraMove.
                    if (isZooming)
                    {
                        isZooming = false;
                        if (OutBorder)
                            ReverseZoomBack = true;
                    }
                }
            }

            // The spin fades in steps of 0.05 per frame, so it lasts 20 frames regardless of frame
            // time.
            if (m_inertionMove)
            {
                Rotate(m_prevSpeed * m_moveInertTime);
                m_moveInertTime -= 0.05f;
                if (m_moveInertTime <= 0)
                    OnRotationStop();
            }

            if (Input.GetMouseButtonDown(0) && m_inertionMove)
                OnRotationStop();
        }

        /// <summary>
        /// Reads the first two touches and converts their change in angle into turnAngleDelta for
        /// Update; with fewer than two touches the delta stays 0.
        /// </summary>
        private void Calculate()
        {
            if (BlockRotation)
                return;

            turnAngleDelta = 0;

            if (Input.touchCount < 2)
                return;

            Touch tF = Input.touches[0];
            Touch tS = Input.touches[1];

            clickPos1 = tF.position;
            clickPos2 = tS.position;

            // A new finger resets the reference positions and captures the pivot, so the first
            // Moved frame measures from the touch-down.
            if (tF.phase == TouchPhase.Began || tS.phase == TouchPhase.Began)
            {
                prevClickPos1 = clickPos1;
                prevClickPos2 = clickPos2;
                GetScreenCenter();
            }

            if (tF.phase == TouchPhase.Moved || tS.phase == TouchPhase.Moved)
            {
                turnAngle = Angle(clickPos1, clickPos2);
                float prevTurnAngle = Angle(prevClickPos1, prevClickPos2);

                // DeltaAngle wraps into the range -180 to 180, so a move from 350 to 10 degrees
                // gives 20, which scaling turns into about 31.4.
                turnAngleDelta = Mathf.DeltaAngle(prevTurnAngle, turnAngle);
                prevClickPos1 = clickPos1;
                prevClickPos2 = clickPos2;

            
                if (Mathf.Abs(turnAngleDelta) > minTurnAngle)
                    turnAngleDelta *= pinchTurnRatio;
                else
                {
                    turnAngle = turnAngleDelta = 0;
                }

                m_prevSpeed = turnAngleDelta;
            }

            // Lifting a finger starts the spin only if the last turn speed was above 0.5.
            if (tF.phase == TouchPhase.Ended || tS.phase == TouchPhase.Ended)
            {
                if (Mathf.Abs(m_prevSpeed) > 0.5f)
                {
                    m_moveInertTime = 1.0f;
                    m_inertionMove = true;
                }
            }
        }

        /// <summary>
        /// Does nothing unless a pivot was captured and it lies inside the bounds; it cancels the
        /// pan glide, then refreshes the world-space UI that depends on the view angle.
        /// </summary>
        private void Rotate(float delta)
        {
            if (BlockRotation || !m_cameraScreen || !CheckPoint(screenCenter))
                return;
            if (inert)
                inert = false;
            transform.RotateAround(screenCenter, Vector3.up, delta);

            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.UpdateHealthBarRotations();
                SceneManager.Instance.UpdateHealthBarPositions();
            }

            if (IslandManager.Instance != null)
            {
                foreach (IslandBuilding building in IslandManager.Instance.BuildingsInScene.Values)
                {
                    building.UpdateUI();
                }

                if (IslandManager.Instance.Added != null)
                    IslandManager.Instance.Added.UpdateUI();
            }
        }

        /// <summary>
        /// Returns the direction from pos1 to pos2 as 0 to 360 degrees counterclockwise from +x.
        /// The cross product's z equals minus the y of from, so downward vectors are mirrored: from
        /// (0,-1) gives 90 and then 270.
        /// </summary>
        private float Angle(Vector2 pos1, Vector2 pos2)
        {
            Vector2 from = pos2 - pos1;
            Vector2 to = new Vector2(1, 0);

            float result = Vector2.Angle(from, to);
            Vector3 cross = Vector3.Cross(from, to);

            if (cross.z > 0)
                result = 360f - result;

            return result;
        }

        /// <summary>
        /// Applies one frame of mouse-drag panning, with the step size scaled by camera height: at
        /// y 30, DragSpeed is 0.4.
        /// </summary>
        public void Move(bool move)
        {
            if (move)
            {
                minZoomValue = transform.position.y;
                DragSpeed = minZoomValue / 75.0f;
                inertTime = 0;
                Inertion(false);
                // The previous nonzero step is kept as the glide velocity that is used after
                // release.
                if (translation != Vector3.zero)
                    m_prev = translation;
                translation = Vector3.zero;
                translation -= new Vector3(Input.GetAxis("Mouse X") * DragSpeed, 0, Input.GetAxis("Mouse Y") * DragSpeed);
                // If the step would take the pivot out of bounds, OnMoveCamera zeroes translation,
                // so the Translate below moves nothing.
                OnMoveCamera(translation);
                transform.Translate(new Vector3(translation.x, translation.z, translation.z));
                translation -= new Vector3(Input.GetAxis("Mouse X") * DragSpeed * 0.00001f, 0, Input.GetAxis("Mouse Y") * DragSpeed * 0.00001f); 
                if (SceneManager.Instance != null)
                    SceneManager.Instance.UpdateHealthBarPositions();
            }
        }

        /// <summary>
        /// Replays m_prev each frame while inertTime stays above zero, checking bounds first; when
        /// it runs out, the glide state is cleared.
        /// </summary>
        public void Inertion(bool inertion)
        {
            if (inertion)
            {
                m_prev = new Vector3(m_prev.x, 0, m_prev.z);
                OnMoveCamera(m_prev);
                if (m_prev != Vector3.zero)
                    GetComponent<Camera>().transform.Translate(new Vector3(m_prev.x, m_prev.z, m_prev.z * 1f));
                inertTime -= 5 * Time.deltaTime;
                if (inertTime < 0)
                {
                    inertTime = 0;
                    inert = false;
                    m_prev = Vector3.zero;
                }
            }

        }

        /// <summary>
        /// Runs alongside the 0.5 second border tween and then lets rotation and further push-backs
        /// happen again.
        /// </summary>
        private IEnumerator cameraMove()
        {
            yield return new WaitForSeconds(0.5f);
            BlockRotation = false;
            calc = false;
        }

        /// <summary>
        /// Starts an eased trip that keeps the current height. For a 40 unit trip accelDist is 6,
        /// so the camera speeds up over the first 6 units and slows over the last 6.
        /// </summary>
        public void SetTarget(GameObject pTarget)
        {
            targetObject = pTarget;
            startCameraPoint = transform.position;
            destinationCameraPoint.x = pTarget.transform.position.x;
            destinationCameraPoint.y = startCameraPoint.y;
            destinationCameraPoint.z = pTarget.transform.position.z;

            float cameraDistance = Vector3.Distance(destinationCameraPoint, transform.position);
            accelDist = cameraDistance * accelZone;
            targetMoveMode = 1;
            cameraMoveSpeed = 0;
            spendDist = 0;
        }
    
        /// <summary>
        /// Travels only when the target lies outside the inner 98 percent of the viewport.
        /// </summary>
        public void ShowTarget(GameObject pTarget)
        {
            Vector3 targetPos = Camera.main.WorldToViewportPoint(pTarget.transform.position);
            if (targetPos.x > 0.01f && targetPos.x < 0.99f && targetPos.y > 0.01f && targetPos.y < 0.99f)
                return;
            SetTarget(pTarget);
        }

        /// <summary>
        /// Must come before GoToScreenPoint: it records the start screen point and camera position
        /// and clears targetObject so Update uses the fixed speed. Screen y is stored in z so that
        /// screen movement maps onto world x and z.
        /// </summary>
        public void PrepareToScreenPointMove(Vector3 pPoint)
        {
            targetObject = null;
            start2DPoint.x = pPoint.x;
            start2DPoint.z = pPoint.y;
            startCameraPoint = transform.position;
            cameraMoveSpeed = cameraTouchMoveSpeed;
        }

        public void GoToScreenPoint(Vector3 pPoint)
        {
            if (BlockMoving)
                return;
            
            destination2DPoint.x = pPoint.x;
            destination2DPoint.z = pPoint.y;
            
            // The sign makes the scene follow the finger: a 100 pixel drag to the right targets a
            // point 5 units toward -x from the start.
            destinationCameraPoint = startCameraPoint - (destination2DPoint - start2DPoint)*screenToCameraCoeff;
        }

        public void StopMovingCamera()
        {
            destinationCameraPoint = Vector3.zero;
        }

        public void StopZooming()
        {
            cameraCurZoomSpeed = 0;
        }

        //голый зум, только расчитывает скорость, действия остаются в Update
        public void AddCameraZoomSpeed(float pZoomSpeed)
        {
            if (BlockMoving)
                return;
            
            if (Mathf.Abs(pZoomSpeed) > cameraMaxZoomSpeed)
                cameraCurZoomSpeed = cameraMaxZoomSpeed * Mathf.Sign(pZoomSpeed) * 7;
            else
                cameraCurZoomSpeed = pZoomSpeed;
            zoomSpendTime = 0;
        }

        private void OnMoveCamera(Vector3 t)
        {
            // The ground point under Center, plus the proposed step, is tested against the bounds.
            Vector3 ext = Camera.main.ViewportToWorldPoint(new Vector3(Center.x, Center.y, Camera.main.transform.position.y));
            Vector3 cal = ext + t;
            if (cal.z >= zMax || cal.z <= zMin || cal.x >= xMax || cal.x <= xMin)
            {
                // Crossing the bounds cancels the glide and the pending step, then tweens the
                // camera 2 units back along the line from the pivot point toward the world origin;
                // a pivot at (30,0,40) gives a move of (-1.2,0,-1.6) over 0.5 seconds, with
                // rotation locked meanwhile.
                inertTime = 0.0f;
                inert = false;
                m_prev = Vector3.zero;
                translation = Vector3.zero;

                Vector3 vecExt = new Vector3(ext.x, 0, ext.z);
                float lenght = 2;
                Vector3 dirVec = vecExt - Vector3.zero;
                Vector3 finalDirVec = dirVec.normalized * lenght;
                Vector3 hzz = new Vector3(Camera.main.transform.position.x, 0, Camera.main.transform.position.z) - finalDirVec;
                Vector3 target = new Vector3(hzz.x, Camera.main.transform.position.y, hzz.z);
                if (!calc)
                {
                    BlockRotation = true;
                    StartCoroutine(cameraMove());
                    iTween.MoveTo(gameObject, target, 0.5f);
                    calc = true;
                }
            }
        }

        /// <summary>
        /// dPos points from the world point under the cursor to the camera, so moving along minus
        /// dPos closes in on that point and along dPos backs away. A negative zoom speed moves in
        /// only while y is above 9, a positive one moves out only while y is below 30, and each
        /// step is dPos times newAbsSpeed times 65 times deltaTime.
        /// </summary>
        public void OnCameraMove(Vector3 clickPos, float newAbsSpeed)
        {
            Vector3 ext = Camera.main.ViewportToWorldPoint(new Vector3(Center.x, Center.y, Camera.main.transform.position.y));

            dPos = transform.position - clickPos;
            // After a zoom has ended outside the bounds, the offset saved at that moment is used
            // instead of the cursor.
            if (OutBorder && ReverseZoomBack)
                dPos = m_distPrev;
            if (!CheckPoint(ext))
            {
                OutBorder = true;
                m_distPrev = new Vector3(dPos.x, dPos.y, dPos.z);
            }

            if (BlockZooming)
            {
                if (GetCameraZoomSpeed() < 0)
                { if (transform.position.y > 9)
                        transform.Translate(-dPos * (newAbsSpeed * 65.0f) * Time.deltaTime, Space.World);
                }
                else if (GetCameraZoomSpeed() > 0)
                {
                    if (transform.position.y < 30)
                        transform.Translate(dPos * (newAbsSpeed * 65.0f) * Time.deltaTime, Space.World);
                }
            }
        }

        /// <summary>
        /// The inequalities are strict, so a point exactly on an edge counts as outside.
        /// </summary>
        public bool CheckPoint(Vector3 pos)
        {
            return pos.x > xMin && pos.x < xMax && pos.z > zMin && pos.z < zMax;
        }

        /// <summary>
        /// Tweens the main camera so that the ground point taken from CameraManager.Instance lands
        /// on pos, keeping the current horizontal offset between camera and that point and the
        /// current height. CameraAutoMoving stays true until EntCameraMove, the tween's oncomplete
        /// callback, clears it.
        /// </summary>
        public void MoveCameraToPosition(Vector3 pos)
        {
            m_CameraAutoMoving = true;

            Vector3 c = CameraManager.Instance.GetScreenCenter();
            float lenght = Vector3.Distance(
                new Vector3(c.x, 0, c.z), new Vector3(Camera.main.transform.position.x, 0, Camera.main.transform.position.z));
            Vector3 dirVec = new Vector3(c.x, 0, c.z) -
                             new Vector3(Camera.main.transform.position.x, 0, Camera.main.transform.position.z);
            Vector3 finalDirVec = dirVec.normalized * lenght;
            Vector3 hzz = new Vector3(pos.x, 0, pos.z) - finalDirVec;
            Vector3 cal = new Vector3(hzz.x, Camera.main.transform.position.y, hzz.z);
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position",
                cal, "time", CameraManager.Instance.CameraFocusSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "EntCameraMove"));
        }

        private void EntCameraMove()
        {
            m_CameraAutoMoving = false;
        }

        /// <summary>
        /// Captures the rotation pivot once per two-finger gesture and lets Rotate run.
        /// </summary>
        private void GetScreenCenter()
        {
            screenCenter = Camera.main.ViewportToWorldPoint(new Vector3(Center.x, Center.y, Camera.main.transform.position.y));
            m_cameraScreen = true;
        }

        /// <summary>
        /// Clearing m_cameraScreen means the next rotation needs a new touch-down to capture a
        /// pivot.
        /// </summary>
        private void OnRotationStop()
        {
            m_inertionMove = false;
            m_moveInertTime = 1.0f;
            m_prevSpeed = 0;
            m_cameraScreen = false;
        }

        /// <summary>
        /// In the editor, draws green and red markers at mapSize around the origin, the bound spans
        /// along the axes, and a yellow line from the camera to the pivot point.
        /// </summary>
        public void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;

            Gizmos.DrawLine(new Vector3(mapSize, 0, 0), new Vector3(mapSize, 30, 0));
            Gizmos.DrawLine(new Vector3(-mapSize, 0, 0), new Vector3(-mapSize, 30, 0));
            Gizmos.DrawLine(new Vector3(0, 0, mapSize), new Vector3(0, 30, mapSize));
            Gizmos.DrawLine(new Vector3(0, 0, -mapSize), new Vector3(0, 30, -mapSize));

            Gizmos.color = Color.red;

            Gizmos.DrawSphere(new Vector3(mapSize, 0, 0), 1);
            Gizmos.DrawSphere(new Vector3(-mapSize, 0, 0), 1);
            Gizmos.DrawSphere(new Vector3(0, 0, mapSize), 1);
            Gizmos.DrawSphere(new Vector3(0, 0, -mapSize), 1);

            Gizmos.DrawLine(new Vector3(xMax, 0, 0), new Vector3(xMin, 0, 0));
            Gizmos.DrawLine(new Vector3(0, 0, zMin), new Vector3(0, 0, zMax));

            Gizmos.color = Color.yellow;

            Vector3 ext = Camera.main.ViewportToWorldPoint(new Vector3(Center.x, Center.y, Camera.main.transform.position.y));
            Gizmos.DrawLine(new Vector3(ext.x, 0, ext.z), Camera.main.transform.position);
        }
    }
}
