using melritec.unity.pirates.tabs;

namespace melritec.unity.pirates.island
{
    public class DailyLoginTabsManager : TabsManager
    {
        public override TabObject GetDefaultTab()
        {
            foreach (TabObject tab in Tabs)
            {
                if (tab.IsActionAvailable())
                {
                    return tab;
                }
            }
            return base.GetDefaultTab();
        }
    }
}
