/*
 * Adds a Cancel button to the inherited OK and Close window. On Start it shows one of two island
 * backgrounds, chosen by the UI root that holds the window.
 */
using UnityEngine;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.windows.informationWindows
{
    public class InformationWindowOkCancelClose : InformationWindowOkClose
    {
        public UIButtonClick CancelButtonHandler;
        public UILabel ButtonCancelText;

		public GameObject QuadPlayerIsland;
		public GameObject QuadEnemyIsland;

		void Start(){
			// The window sits two levels below its UI root. A grandparent named "UI Root(Menu
			// Island)" selects the player's island quad; any other name selects the enemy's.
			string parentName = transform.parent.parent.name;

			if (parentName == "UI Root(Menu Island)") {
				QuadPlayerIsland.SetActive (true);
				QuadEnemyIsland.SetActive (false);
			} else {
				QuadPlayerIsland.SetActive (false);
				QuadEnemyIsland.SetActive (true);
			}
		}

		public InformationWindowOkCancelClose () {
		}



        public void Show(string title, string text, 
            string buttonOkText, string buttonCancelText, 
            UIButtonClick.MouseUpClickHeadler buttonOkPress, UIButtonClick.MouseUpClickHeadler buttonCancelPress, UIButtonClick.MouseUpClickHeadler buttonClosePress)
        {
            // Title, text, the OK label and the OK and Close handlers go to the inherited
            // overload. Only the Cancel label and handler are set here.
            Show(title, text, buttonOkText, buttonOkPress, buttonClosePress);
            ButtonCancelText.text = buttonCancelText;

            m_OnCancelButtonPress = buttonCancelPress;
            CancelButtonHandler.AddCallback(ButtonCancelPress);
        }

        private void ButtonCancelPress(object sender)
        {
            // Like the OK handler, the Cancel handler runs at most once per Show and is then
            // cleared.
            if (m_OnCancelButtonPress != null)
            {
                m_OnCancelButtonPress(this);
                m_OnCancelButtonPress = null;
            }
        }

        private event UIButtonClick.MouseUpClickHeadler m_OnCancelButtonPress;
    }
}
