using UnityEngine;

namespace melritec.unity.pirates
{
    public class UIButtonClick : MonoBehaviour
    {
        public delegate void MouseUpClickHeadler(object sender);
        public delegate void MouseDownClickHeadler(object sender);

        public event MouseUpClickHeadler OnMouseUpClick;
        public event MouseDownClickHeadler OnMouseDownClick;

        public int ClickButtonValue;
        public bool ScrollBar;

        public static int ClickValue;
        public static bool GUIClicked;

        private bool m_Dragged;

        public void AddCallback(MouseUpClickHeadler handler)
        {
            OnMouseUpClick += handler;
        }

        public void RemoveCallback(MouseUpClickHeadler handler)
        {
            OnMouseUpClick -= handler;
        }

        public void ResetEvents()
        {
            OnMouseUpClick = null;
            OnMouseDownClick = null;
        }

        public void CallMouseUpEvent()
        {
            ClickValue = ClickButtonValue;
            if (OnMouseUpClick != null)
                OnMouseUpClick(this);
        }

        private void OnPress(bool isPressed)
        {
            if (!enabled || !isPressed)
                return;
            m_Dragged = false;
            ClickValue = ClickButtonValue;
            if (OnMouseDownClick != null)
                OnMouseDownClick(this);
        }

        private void OnDrag(Vector2 delta)
        {
            m_Dragged = true;
        }

        private void OnClick()
        {
            if (enabled && !(ScrollBar && m_Dragged))
                CallMouseUpEvent();
        }
    }
}
