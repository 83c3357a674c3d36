/*
 * Base class for one tab. Start hooks the tab's click handler, and each click goes to the
 * TabsManager given by Init. The manager calls TabSelectHandler and TabUnSelectHandler, which keep
 * IsShowing up to date, so overrides must call the base methods. IsActionAvailable returns false
 * unless a subclass overrides it.
 */
using UnityEngine;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.tabs
{
	public class TabObject : MonoBehaviour 
	{
		private TabsManager m_Manager;
		private bool m_IsShowing;

		public UIButtonClick ClickHandler;

		public TabsManager GetManager()
		{
			return m_Manager;
		}
		
		public bool IsShowing
		{
			get
			{
				return m_IsShowing;
			}
		}

		protected virtual void Start()
		{
			ClickHandler.OnMouseUpClick += ClickHandler_OnMouseUpClick;
		}
		
		void ClickHandler_OnMouseUpClick (object sender)
		{
			ClickTab();
		}

		protected virtual void ClickTab()
		{
			// Clicks that arrive before Init has supplied a manager are ignored.
			if (m_Manager != null)
			{
				m_Manager.TabClickHandler(this);
			}
		}

		public void Init(TabsManager manager)
		{
			m_Manager = manager;
		}

		public virtual void TabSelectHandler()
		{
			m_IsShowing = true;
		}
		public virtual void TabUnSelectHandler()
		{
			m_IsShowing = false;
		}
		public virtual bool IsActionAvailable()
		{
			return false;
		}
	}
}
