/*
 * Adds a close button to the OK information window and makes the window closable with Escape. Show
 * first runs the base OK setup, then stores the close callback and subscribes it to the close
 * button's click event. Each Show call therefore adds one more subscription to that event.
 */
using UnityEngine;

namespace melritec.unity.pirates.windows.informationWindows
{
    public class InformationWindowOkClose : InformationWindowOk
    {

        public UIButtonClick CloseButtonHandler;

        public UISprite ActionButtonIcon;

        private event UIButtonClick.MouseUpClickHeadler m_OnCloseButtonPress;

        public override void Init()
        {
            base.Init();
            CloseByEsc = true;
        }

        public void Show(string title, string text, string buttonOkText, UIButtonClick.MouseUpClickHeadler buttonOkPress, UIButtonClick.MouseUpClickHeadler buttonClosePress)
        {
            Show(title, text, buttonOkText, buttonOkPress);
            m_OnCloseButtonPress = buttonClosePress;

            CloseButtonHandler.OnMouseUpClick += buttonClosePress;
        }

        private void ButtonClosePress(object sender)
        {
            if (m_OnCloseButtonPress != null)
            {
                m_OnCloseButtonPress(this);
                m_OnCloseButtonPress = null;
            }
        }

    }

}
