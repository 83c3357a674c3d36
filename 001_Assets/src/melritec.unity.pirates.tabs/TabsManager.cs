/*
 * Dropdown window that hosts a set of tabs. Start unselects any selected island building, wires
 * the close button, hands itself to every tab, selects the default tab and shows the window. By
 * default the first tab is selected, or none if Tabs is empty. Switching tabs always unselects the
 * old tab before selecting the new one, and clicking the tab that is already selected does
 * nothing.
 */
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.tabs
{
	public class TabsManager : DropDownWindow
	{
		public TabObject[] Tabs;
		public UIButtonClick Close;
		
		private TabObject m_SelectedTab = null;
		
		protected virtual void Start()
		{
			if (IslandManager.Instance.SelectedBuilding != null)
			{
				IslandManager.Instance.SelectedBuilding.UnselectBuilding();
			}
			Close.AddCallback (CloseHandler);
			for(int i = 0; i < Tabs.Length; i++)
			{
				Tabs[i].Init (this);
			}
			
			TabObject defaultTab = GetDefaultTab();
			if (defaultTab != null)
			{
				SelectTab(defaultTab);
			}
			Show();
		}
		
		public virtual TabObject GetDefaultTab()
		{
			if (Tabs.Length > 0)
			{
				return Tabs[0];
			}
			return null;
		}
		
		public void TabClickHandler(TabObject tab)
		{			
			if (m_SelectedTab != tab)
			{
				SelectTab(tab);
			}
		}
		
		public void SelectTab(TabObject tab)
		{			
			// The old tab is torn down first, so its content is removed before the new tab builds
			// its own.
			if (m_SelectedTab != null)
			{
				m_SelectedTab.TabUnSelectHandler();
			}
			tab.TabSelectHandler();
			m_SelectedTab = tab;
		}
		
		private void CloseHandler (object sender)
		{
			Hide ();
		}
	}
}
