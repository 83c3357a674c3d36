/*
 * Creates windows from prefabs under a parent and keeps the open ones in a linked list used as a
 * stack, newest last. Each added window is subscribed so that its OnWindowDisabled event removes
 * it from the list. Escape, HideAllWindows and DisableAllWindows then work on whatever is on top.
 * Update polls Escape each frame while it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.windows
{
    public abstract class BaseWindowsManager : MonoBehaviour
    {
        public GameObject InstantiateRoot;

        protected LinkedList<BaseWindow> m_ShowedWindows = new LinkedList<BaseWindow>();

        private bool m_EnableEscButton = true;

		public System.Action OnEscBtnPress;

        public int ShowedWindowsCount {
            get { return m_ShowedWindows.Count; }
        }

		public bool EnableEscButton {
			get { return m_EnableEscButton; }
			set {  m_EnableEscButton = value; }
		}
        
        private void Update()
        {
			if(EnableEscButton) {
	            if(Input.GetKeyDown(KeyCode.Escape)) 
	            {
					ButtonEscPress();
				}
			}
        }

		protected virtual void ButtonEscPress()
        {
			// Escape is ignored here while InformationWindowsManager reports an external window
			// showing.
			if(InformationWindowsManager.IsShowingExternal) {
				return;
			}
			// HideWindowOnTop reads the last node directly, so the count is checked first.
			if(m_ShowedWindows.Count > 0) { 
				HideWindowOnTop();
			}
        }

        protected abstract void Awake();

        protected GameObject CreateWindowObject(GameObject prefab, GameObject parent_, Vector3 pos) {
			if(ChatManager.Instance != null) {
				ChatManager.Instance.HideWhenShowDropDownWindow();
			}
		
			// NGUITools.AddChild instantiates the prefab as a child of the parent. If a
			// ChatManager instance exists, chat is hidden first.
			GameObject newObject_ = NGUITools.AddChild(parent_, prefab);
            newObject_.transform.localPosition = pos;
            return newObject_;
        }
		
        protected BaseWindow CreateWindow(GameObject prefab, GameObject parent_, Vector3 pos) {
			BaseWindow wnd = CreateWindowObject (prefab, parent_, pos).GetComponent<BaseWindow> ();
			AddWindowToControl (wnd);
			return wnd;
        }

		protected BaseWindow CreateWindow(GameObject prefab, GameObject parent_) {
			return CreateWindow(prefab, parent_, Vector3.forward * 200f);;
		}

		protected BaseWindow CreateWindow(GameObject prefab) {
			return CreateWindow(prefab, InstantiateRoot) as BaseWindow;
		}

		protected DropDownWindow CreateDropDownWindow(GameObject prefab, GameObject parent_ ) {
			// Init runs before returning, so the caller can call Show straight away.
			DropDownWindow newWnd = CreateWindow(prefab, parent_) as DropDownWindow;
			newWnd.Init();
			return newWnd;
		}

        protected DropDownWindow CreateDropDownWindow(GameObject prefab) {
			return CreateDropDownWindow(prefab, InstantiateRoot);
        }

		private void infoWnd_OnWindowDisabled(BaseWindow sender)
        {
            RemoveWindowFromControl(sender);
        }
        private void HideAll_OnWindowDisable(BaseWindow sender)
        {
            HideAllWindows();
        }

        protected virtual void RemoveWindowFromControl(BaseWindow window)
        {
            m_ShowedWindows.Remove(window);
        }

        public virtual void AddWindowToControl(BaseWindow window)
        {
            // This subscription keeps the list current: the window removes itself when it is
            // disabled, however that is triggered.
            window.OnWindowDisabled += new BaseWindow.WindowHandler(infoWnd_OnWindowDisabled);
            m_ShowedWindows.AddLast(window);
        }

        public BaseWindow GetWindowOnTop() {
            if (m_ShowedWindows.Count > 0) {
                return m_ShowedWindows.Last.Value;
            }
            return null;
        }

        /// <summary>
        /// Returns the head of the list, the oldest window still open, or null when none is.
        /// </summary>
        public BaseWindow GetLastWindows() {
            if (m_ShowedWindows.Count > 0) {
                return m_ShowedWindows.First.Value;
            }
            return null;
        }

        /// <summary>
        /// Returns a copy in opening order, so callers may close windows while iterating it.
        /// </summary>
        public BaseWindow[] GetWnidows() {
            List<BaseWindow> wnds = new List<BaseWindow>();
            foreach (var item in m_ShowedWindows) {
                wnds.Add(item);
            }
            return wnds.ToArray();
        }

        public void HideWindowOnTop()
        {
            if(m_ShowedWindows.Last.Value.CloseByEsc) {
                m_ShowedWindows.Last.Value.Hide();
            }
        }

        public void HideAllWindows()
        {
            if (m_ShowedWindows.Count > 0)
            {
                // Only the top window is hidden, but the calls chain. This handler is added after
                // the manager's removal handler, so a disabled window is first removed and
                // HideAllWindows then runs again on the new top, until the list is empty.
                m_ShowedWindows.Last.Value.OnWindowDisabled += HideAll_OnWindowDisable;               
	            m_ShowedWindows.Last.Value.Hide();
            }
        }

        public virtual void  DisableAllWindows() {
            while(m_ShowedWindows.Count!=0) {
                // DisableWindow raises OnWindowDisabled, whose handler removes the window, so each
                // pass shrinks the list by one.
                m_ShowedWindows.Last.Value.DisableWindow();
            }
        }
    }
}
