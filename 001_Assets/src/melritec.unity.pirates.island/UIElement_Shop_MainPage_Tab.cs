/*
 * Sets a shop tab button's title from the localized text keyed by its tab type name and, on press,
 * runs an optional handler, then activates one group of objects and deactivates another.
 */
using UnityEngine;
using melritec.unity.pirates.global;

namespace melritec.unity.pirates.island
{
    public class UIElement_Shop_MainPage_Tab : MonoBehaviour
    {
        public UILabel Label_Title;
        public IslandShopManager.TabTypes Type;

        public GameObject[] ObjectEnablingByUsingTab;
        public GameObject[] ObjectDisablingByUsingTab;

        public System.Action OnPressHandler;

        public void Init()
        {
            Label_Title.text = LocalizationManager.GetText(Type.ToString());
            GetComponent<UIButtonClick>().AddCallback(OnButtonPressHandler);
        }

        private void OnButtonPressHandler(object sender)
        {
            if (OnPressHandler != null) OnPressHandler();
            // Enabling runs before disabling, so an object listed in both arrays ends up inactive.
            for (int i = 0; i < ObjectEnablingByUsingTab.Length; ++i)
                ObjectEnablingByUsingTab[i].SetActive(true);
            for (int i = 0; i < ObjectDisablingByUsingTab.Length; ++i)
                ObjectDisablingByUsingTab[i].SetActive(false);
        }
    }
}
