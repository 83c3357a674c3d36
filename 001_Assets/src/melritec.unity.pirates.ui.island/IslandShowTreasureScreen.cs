/*
 * Controls a screen: on Start it sets up UIScreenTools, hooks up the OK and Close buttons, sets
 * the description, then plays the opening move. OK asks the island UI manager to show the
 * treasure, then closes the screen through MoveScreenOnEnd.
 */
using UnityEngine;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.ui.island
{
    public class IslandShowTreasureScreen : MonoBehaviour
    {
        public UIButtonClick OK;
        public UIButtonClick Close;
        public UILabel Description;

        private UIScreenTools m_screenTools;

        void Start()
        {
            // A UIScreenTools component is required on this GameObject; without one, the next call
            // throws.
            m_screenTools = GetComponent<UIScreenTools>();

            m_screenTools.Init();

            Init();

            // Runs only after both Init calls, so the screen moves in fully set up.
            m_screenTools.MoveScreenOnStart();
        }

        private void Init()
        {
            OK.AddCallback(ShowTreasure);
            Close.AddCallback(CloseWindow);
            Description.text = "Would like to vivist shop?";
        }

        private void ShowTreasure(object sender)
        {
            IslandUIManager.Instance.ShowTreasure();
            // CloseWindow ignores its sender, so null is passed.
            CloseWindow(null);
        }

        public void CloseWindow(object sender)
        {
            m_screenTools.MoveScreenOnEnd();
        }

        private void OnClose(object sender)
        {
            Destroy(gameObject);
        }
    }
}
