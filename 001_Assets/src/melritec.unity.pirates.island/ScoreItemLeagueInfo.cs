/*
 * League picker row that remembers a league and division and reports both to a handler supplied by
 * the caller when its button is clicked.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ScoreItemLeagueInfo : ScoreItemBase
    {
        public int League
        {
            get
            {
                return m_League;
            }
        }

        public int Division
        {
            get
            {
                return m_Division;
            }
        }

        public UILabel LeagueState;
        public UISprite LeagueIcon;
        public GameObject Selection;

        private int m_League;
        private int m_Division;

        private System.Action<int, int> m_PressHandler;

        /// <summary>
        /// Needs a UIButtonClick on the same GameObject. It stores the values that Click_Handler
        /// and the League and Division properties read later.
        /// </summary>
        public void AddEvent(int league, int division, System.Action<int, int> itemPressHandler)
        {
            m_League = league;
            m_Division = division;
            m_PressHandler = itemPressHandler;

            var but = GetComponent<UIButtonClick>();
            but.AddCallback(Click_Handler);
        }

        private void Click_Handler(object sender)
        {
            // With no handler set, clicks do nothing.
            if (m_PressHandler != null)
            {
                m_PressHandler(m_League, m_Division);
            }
        }
    }
}
