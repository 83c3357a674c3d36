using UnityEngine;
using melritec.unity.iTweens;

namespace melritec.unity.pirates
{
    public class UIWindowController : MonoBehaviour
    {
        public enum WindowMoveDirection { Top, Bottom, Right }

        public delegate void ScreenMoveEndHandler(object sender);

        public event ScreenMoveEndHandler OnScreenAppeared;
        public event ScreenMoveEndHandler OnScreenDisappeared;

        private const float m_MOVE_TIME = 0.4f;

        private float m_Offset = 1280f;
        private float m_AppearOffset = -1f;
        private Vector3 m_ShowPosition;
        private bool m_Inited;

        public void SetOffset(float offset)
        {
            m_Offset = offset;
        }

        public void SetAppearOffset(float offset)
        {
            m_AppearOffset = offset;
        }

        public void Init(WindowMoveDirection direction)
        {
            m_ShowPosition = transform.localPosition;
            m_Inited = true;
            transform.localPosition = m_ShowPosition + GetDirection(direction) * (m_AppearOffset >= 0f ? m_AppearOffset : m_Offset);
        }

        public void ShowWindow(iTween.EaseType easeType)
        {
            ShowWindow(m_Inited ? m_ShowPosition : transform.localPosition, easeType);
        }

        public void ShowWindow(Vector3 position, iTween.EaseType easeType)
        {
            Move(position, easeType, true);
        }

        public void HideWindow(WindowMoveDirection direction, iTween.EaseType easeType)
        {
            Vector3 from = m_Inited ? m_ShowPosition : transform.localPosition;
            HideWindow(from + GetDirection(direction) * m_Offset, easeType);
        }

        public void HideWindow(Vector3 position, iTween.EaseType easeType)
        {
            Move(position, easeType, false);
        }

        private void Move(Vector3 position, iTween.EaseType easeType, bool appear)
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", position, "islocal", true, "time", m_MOVE_TIME, "easetype", easeType,
                "oncomplete", "WindowControllerMoveEnd", "oncompleteparams", appear));
        }

        private void WindowControllerMoveEnd(object appear)
        {
            ScreenMoveEndHandler handler = (bool)appear ? OnScreenAppeared : OnScreenDisappeared;
            if (handler != null)
                handler(this);
        }

        private static Vector3 GetDirection(WindowMoveDirection direction)
        {
            switch (direction)
            {
                case WindowMoveDirection.Top:
                    return Vector3.up;
                case WindowMoveDirection.Bottom:
                    return Vector3.down;
                default:
                    return Vector3.right;
            }
        }
    }
}
