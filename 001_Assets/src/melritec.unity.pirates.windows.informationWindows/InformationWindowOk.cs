/*
 * A one-button message window that slides in from the top and out to the right. Show first calls
 * Init to attach a UIWindowController, then fills the texts, stores the caller's handler and
 * starts the show animation. Hide starts the exit animation. When the controller reports the
 * window off screen, BaseWindow disables and destroys it.
 */
using UnityEngine;
using melritec.unity.iTweens;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.windows.informationWindows
{
    public class InformationWindowOk : InformationWindow
    {
        public UIButtonClick ButtonOkHandler;
        public UILabel ButtonOkText;

		private UIWindowController m_Controller;

		private bool m_isShowed;

		public virtual void Init()
        {
			m_Controller = gameObject.AddComponent<UIWindowController>();
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
            m_Controller.SetOffset(1280f);
            m_Controller.Init(UIWindowController.WindowMoveDirection.Top);
            // Turning Escape off makes the windows manager's Escape handling leave this window
            // alone.
            CloseByEsc = false;
        }
		
        public void Show(string title, string text, string buttonText, UIButtonClick.MouseUpClickHeadler buttonOkPress)
        {
            Init();
            Show(title, text);
            ButtonOkText.text = buttonText;
            m_OnOkButtonPress = buttonOkPress;
            ButtonOkHandler.AddCallback(ButtonOkPress);
            m_Controller.ShowWindow(iTween.EaseType.easeOutBack);
			m_isShowed = true;
        }

		public override void Hide()
        {
			// The flag stops a second Hide from restarting the exit animation.
			if(m_isShowed) {
				m_isShowed = false;
				m_Controller.HideWindow(UIWindowController.WindowMoveDirection.Right, iTween.EaseType.easeInBack);
			}
        }

        private void m_Controller_OnScreenDisappeared(object sender)
        {
            DisableWindow();
        }

        private void ButtonOkPress(object sender)
        {
            // The handler is cleared after its first call, so later presses do nothing until Show
            // stores a new one.
            if (m_OnOkButtonPress != null)
            {
                m_OnOkButtonPress(this);
                m_OnOkButtonPress = null;
            }
        }

        private event UIButtonClick.MouseUpClickHeadler m_OnOkButtonPress;
    }
}
