/*
 * Handles the Escape key on the player's island, using the window list and hide method inherited
 * from IslandWindowsManager.
 */
using UnityEngine;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.windows
{
    /// <summary>
    /// This class is only used to manage the opened windows on the player's island.
    /// </summary>
    public class ShowPlayerIslandWindowsManager : IslandWindowsManager
    {
        #region Constructors

        //============================================================
        public ShowPlayerIslandWindowsManager() : base()
        {
        }

        #endregion //--------------- Constructors ---------------------

        #region Protected Methods

        protected override void ButtonEscPress()
        {
            // With no windows open, Escape closes the whole island through the PlayerIslandManager
            // singleton.
            if (m_ShowedWindows.Count == 0)
            {
                PlayerIslandManager.Instance.Close();
            }
            else if (m_ShowedWindows.Count > 0)
            {
                // Hides only the top window, so each press removes one more until the list is
                // empty.
                HideWindowOnTop();
            }
        }

        #endregion //-------------- Protected Methods --------------------
    }
}
