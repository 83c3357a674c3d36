/*
 * A window that slides in from a configurable side and offset, slides out to the right, then
 * destroys itself. Init must run before Show, since it attaches the UIWindowController that both
 * animations use. Subclasses override GetInitialDirection and GetOffset, which are read once in
 * Init.
 */
using melritec.unity.iTweens;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.windows
{
    public class DropDownWindow : BaseWindow
    {
        protected UIWindowController m_Controller;

		protected bool m_isShowed;

		public bool IsShowed {
			get {
				return m_isShowed;
			}
		}

        public virtual void Init()
        {
            m_Controller = gameObject.AddComponent<UIWindowController>();
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
            m_Controller.SetOffset(GetOffset());
            m_Controller.Init(GetInitialDirection());
        }

        public virtual UIWindowController.WindowMoveDirection GetInitialDirection() {
            return UIWindowController.WindowMoveDirection.Top;
        }

        public virtual int GetOffset() {
            return 1280;
        }

        public virtual void Show()
        {
            m_Controller.ShowWindow(iTween.EaseType.easeOutBack);
            m_isShowed = true;
        }

        public override void Hide()
        {
            // Only a shown window starts the exit animation. When it ends, OnScreenDisappeared
            // leads to DisableWindow, which notifies the manager and destroys the object.
            if(m_isShowed) {
                m_isShowed = false;
                m_Controller.HideWindow(UIWindowController.WindowMoveDirection.Right, iTween.EaseType.easeInBack);
            }
        }

        private void m_Controller_OnScreenDisappeared(object sender)
        {
            DisableWindow();
        }
	}
}
