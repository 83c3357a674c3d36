using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
    public class CameraManager : MonoBehaviour
    {
        private class CameraAction
        {
            public bool IsZoom;
            public Vector3 Position;
            public float Height;
            public float Time;
            public float Delay;
            public Action OnEnd;
        }

        public static CameraManager Instance;
        public static bool BlockMoving = false;
        public static bool BlockRotation = false;
        public static bool BlockZooming = false;

        public const float CameraHeight = 20f;
        public const float CameraIslandHeight = 19f;

        [NonSerialized]
        public Vector3 MousePos = Vector3.zero;

        [NonSerialized]
        public bool ScrollMode;

        public event Action OnEndCameraAutoMove;
        public event Action OnEndCameraAutoZoom;
        public event Action OnCamActionsExecuteDelayExpired;
        public event Action<Vector3> OnCameraRotate;

        private const float m_FOCUS_TIME = 0.25f;
        private const float m_MIN_HEIGHT = 9f, m_MAX_HEIGHT = 30f;
        private const float m_MAX_ZOOM_SPEED = 0.5f, m_MIN_ZOOM_SPEED = 0.1f;
        private const float m_SCREEN_TO_WORLD = 0.05f;
        private const float m_MIN_TURN_ANGLE = 1f, m_PINCH_TURN_RATIO = Mathf.PI / 2;

        private readonly List<CameraAction> m_Actions = new List<CameraAction>();

        private bool m_CameraAutoMoving;
        private bool m_AutoZoom;
        private Vector3 m_MoveFrom, m_MoveTo;
        private float m_MoveTime, m_MoveElapsed;
        private Action m_MoveEnd;

        private float m_ZoomSpeed;
        private float m_ZoomSpendTime;

        private bool m_Dragging;
        private Vector3 m_DragStart, m_DragCameraStart;

        private bool m_Twisting;
        private float m_PrevTwistAngle;

        public bool CameraAutoMoving
        {
            get { return m_CameraAutoMoving; }
        }

        private void Awake()
        {
            Instance = this;
        }

        public static void DisableInput(bool disable)
        {
            BlockMoving = disable;
            BlockRotation = disable;
            BlockZooming = disable;
        }

        #region Auto moves

        public void MoveCameraToPosition(Vector3 pos)
        {
            MoveCameraToPosition(pos, transform.position.y);
        }

        public void MoveCameraToPosition(Vector3 pos, float height)
        {
            StartAutoMove(CameraPositionFor(new Vector3(pos.x, 0f, pos.z), height), m_FOCUS_TIME, false, null);
        }

        public void ZoomCameraToValue(float height, Action onZoomEnd)
        {
            StartAutoMove(CameraPositionFor(GetScreenCenter(), height), m_FOCUS_TIME, true, onZoomEnd);
        }

        public void AddActionMove(Vector3 pos, float time, float delay)
        {
            m_Actions.Add(new CameraAction { Position = pos, Time = time, Delay = delay });
        }

        public void AddActionZoom(float height, float time, Action onZoomEnd)
        {
            m_Actions.Add(new CameraAction { IsZoom = true, Height = height, Time = time, OnEnd = onZoomEnd });
        }

        public void LaunchCameraActions()
        {
            var actions = new List<CameraAction>(m_Actions);
            m_Actions.Clear();
            StartCoroutine(ExecuteActions(actions));
        }

        private IEnumerator ExecuteActions(List<CameraAction> actions)
        {
            foreach (CameraAction action in actions)
            {
                if (action.IsZoom)
                    StartAutoMove(CameraPositionFor(GetScreenCenter(), action.Height), action.Time, true, action.OnEnd);
                else
                    StartAutoMove(CameraPositionFor(new Vector3(action.Position.x, 0f, action.Position.z), transform.position.y), action.Time, false, action.OnEnd);
                while (m_CameraAutoMoving)
                    yield return null;
                if (action.Delay > 0f)
                    yield return new WaitForSeconds(action.Delay);
            }
            Raise(ref OnCamActionsExecuteDelayExpired);
        }

        private void StartAutoMove(Vector3 target, float time, bool zoom, Action onEnd)
        {
            m_Dragging = false;
            m_ZoomSpeed = 0f;
            m_MoveFrom = transform.position;
            m_MoveTo = target;
            m_MoveTime = time;
            m_MoveElapsed = 0f;
            m_AutoZoom = zoom;
            m_MoveEnd = onEnd;
            m_CameraAutoMoving = true;
            if (time <= 0f)
                EndAutoMove();
        }

        private void EndAutoMove()
        {
            transform.position = m_MoveTo;
            m_CameraAutoMoving = false;
            Action onEnd = m_MoveEnd;
            m_MoveEnd = null;
            if (onEnd != null)
                onEnd();
            if (m_AutoZoom)
                Raise(ref OnEndCameraAutoZoom);
            else
                Raise(ref OnEndCameraAutoMove);
        }

        private static void Raise(ref Action handlers)
        {
            Action toCall = handlers;
            handlers = null;
            if (toCall != null)
                toCall();
        }

        #endregion

        #region Player input

        public void GoToScreenPoint(Vector3 point)
        {
            if (BlockMoving || ScrollMode)
                return;
            if (!m_Dragging)
            {
                m_Dragging = true;
                m_DragStart = point;
                m_DragCameraStart = transform.position;
            }
            Vector3 delta = point - m_DragStart;
            transform.position = m_DragCameraStart - new Vector3(delta.x, 0f, delta.y) * m_SCREEN_TO_WORLD;
        }

        public void StopMovingCamera()
        {
            m_Dragging = false;
        }

        public float GetCameraZoomSpeed()
        {
            return m_ZoomSpeed;
        }

        public void SetCameraZoomSpeed(float value)
        {
            m_ZoomSpeed = value;
        }

        public void StopZooming()
        {
            m_ZoomSpeed = 0f;
        }

        public void AddCameraZoomSpeed(float zoomSpeed)
        {
            if (BlockMoving)
                return;
            m_ZoomSpeed = Mathf.Abs(zoomSpeed) > m_MAX_ZOOM_SPEED ? m_MAX_ZOOM_SPEED * Mathf.Sign(zoomSpeed) * 7 : zoomSpeed;
            m_ZoomSpendTime = 0f;
        }

        private void Update()
        {
            if (m_CameraAutoMoving)
            {
                m_MoveElapsed += Time.deltaTime;
                if (m_MoveElapsed >= m_MoveTime)
                    EndAutoMove();
                else
                    transform.position = Vector3.Lerp(m_MoveFrom, m_MoveTo, m_MoveElapsed / m_MoveTime);
                return;
            }

            if (!BlockZooming && m_ZoomSpeed != 0f)
            {
                m_ZoomSpendTime += Time.deltaTime;
                float height = Mathf.Clamp(transform.position.y + m_ZoomSpeed * Time.deltaTime, m_MIN_HEIGHT, m_MAX_HEIGHT);
                Vector3 focus = MousePos == Vector3.zero ? GetScreenCenter() : GroundPoint(GetCamera().ScreenPointToRay(MousePos));
                transform.position = CameraPositionFor(focus, height);
                float newAbsSpeed = Mathf.Abs(m_ZoomSpeed) - m_ZoomSpendTime * 2f;
                m_ZoomSpeed = newAbsSpeed > m_MIN_ZOOM_SPEED ? newAbsSpeed * Mathf.Sign(m_ZoomSpeed) : 0f;
            }

            if (!BlockRotation && Input.touchCount == 2)
            {
                Vector2 from = Input.touches[1].position - Input.touches[0].position;
                float angle = Mathf.Atan2(from.y, from.x) * Mathf.Rad2Deg;
                float delta = m_Twisting ? Mathf.DeltaAngle(m_PrevTwistAngle, angle) : 0f;
                m_PrevTwistAngle = angle;
                m_Twisting = true;
                if (Mathf.Abs(delta) > m_MIN_TURN_ANGLE)
                {
                    transform.RotateAround(GetScreenCenter(), Vector3.up, delta * m_PINCH_TURN_RATIO);
                    if (OnCameraRotate != null)
                        OnCameraRotate(transform.eulerAngles);
                }
            }
            else
            {
                m_Twisting = false;
            }
        }

        #endregion

        #region View

        public Vector3 GetScreenCenter()
        {
            return GroundPoint(new Ray(transform.position, transform.forward));
        }

        public bool MeshIsInCamera(Bounds bounds)
        {
            return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(GetCamera()), bounds);
        }

        private Camera GetCamera()
        {
            Camera cam = GetComponent<Camera>();
            return cam != null ? cam : Camera.main;
        }

        private static Vector3 GroundPoint(Ray ray)
        {
            if (ray.direction.y >= 0f)
                return new Vector3(ray.origin.x, 0f, ray.origin.z);
            return ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
        }

        private Vector3 CameraPositionFor(Vector3 groundFocus, float height)
        {
            Vector3 offset = transform.position - GetScreenCenter();
            if (offset.y <= 0f)
                return new Vector3(groundFocus.x, height, groundFocus.z);
            return groundFocus + offset * (height / offset.y);
        }

        #endregion
    }
}
