/*
 * Base for windows. DisableWindow raises OnWindowDisabled and then destroys the GameObject. Hide
 * does the same by default, and subclasses override it to animate out first.
 */
using UnityEngine;

namespace melritec.unity.pirates.windows
{
    public abstract class BaseWindow : MonoBehaviour
    {
        public delegate void WindowHandler(BaseWindow sender);

        public event WindowHandler OnWindowDisabled;

        /// <summary>
        /// Defaults to true, so Escape can close a window unless it turns this off.
        /// </summary>
        private bool m_CloseByEsc = true;

        public bool CloseByEsc {
            get {
                return m_CloseByEsc;
            }
            set {
                m_CloseByEsc = value;
            }
        }

        protected void WindowDisabled()
        {
            if (OnWindowDisabled != null)
            {
                OnWindowDisabled(this);
            }
        }
        public virtual void DisableWindow()
        {
            WindowDisabled();
            Destroy(gameObject);
        }
        public virtual void Hide() 
        {
            DisableWindow();
        }
    }
}
