/*
 * Drives one row in a gift-request player list. On each click, the toggle's state is copied into
 * IsChecked. The row is then added to or removed from IslandAskGiftsManager's shared
 * SelectedPlayersList, keyed by PlayerID. Finally the manager rechecks whether all players are
 * selected.
 */
using UnityEngine;


namespace melritec.unity.pirates.island
{
    public class IslandGiftsItem : MonoBehaviour
    {
        #region Public fields

        public UILabel PlayerName;
        public UITexture PlayerIcon;
        public UIToggle SelectPlayerToggle;

        #endregion

        #region Private fields

        string m_PlayerID;
        bool m_IsChecked;
        #endregion

        #region Public properties

        public string PlayerID
        {
            get { return m_PlayerID; }
            set { m_PlayerID = value; }
        }

        public bool IsChecked
        {
            get { return m_IsChecked; }
            set { m_IsChecked = value; }
        }

        #endregion

        #region Unity lifecycle

        void Start()
        {
            // The click callback is registered on the UIButtonClick component of the toggle's
            // GameObject.
            SelectPlayerToggle.GetComponent<UIButtonClick>().AddCallback(OnSelectPlayerToggle);
        }

        #endregion

        #region Public methods

        public void SelectToggle()
        {
            IsChecked = SelectPlayerToggle.value;
            if (IsChecked)
            {
                // The ContainsKey checks stop a repeated checked state from adding a duplicate
                // key, and an unchecked row that is not listed from being removed.
                if (!IslandAskGiftsManager.Instance.SelectedPlayersList.ContainsKey(m_PlayerID))
                {
                    IslandAskGiftsManager.Instance.SelectedPlayersList.Add(m_PlayerID, this);
                }
            }
            else
            {
                if (IslandAskGiftsManager.Instance.SelectedPlayersList.ContainsKey(m_PlayerID))
                {
                    IslandAskGiftsManager.Instance.SelectedPlayersList.Remove(m_PlayerID);
                }
            }
        }

        #endregion

        #region Private methods

        void OnSelectPlayerToggle(object sender)
        {
            SelectToggle();
            // Runs after SelectToggle so the manager sees the updated list.
            IslandAskGiftsManager.Instance.CheckAllPlayersAreSelected();
        }

        #endregion
    }
}
