/*
 * Fills the leagues info panel. Init loads every IslandScoreLeague row and colours it by the
 * player's league and division taken from the score manager, and the back button returns to the
 * league panel.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandScoreLeaguesInfoManager : MonoBehaviour
    {
        public UIButtonClick Back;
        public UILabel Description;
        public IslandScoreLeague[] Leagues;

        private bool m_IsLoaded;

        void Start()
        {
            Description.text = LocalizationManager.GetText("NoLeagueTitle");
            Back.AddCallback(BackHandler);
        }

        public void Init(bool showBackButton = false)
        {
            Back.gameObject.SetActive(showBackButton);

            if (m_IsLoaded) return;

            for (int i = 0; i < Leagues.Length; i++)
            {
                Leagues[i].LoadData();
                // When PlayerLeague is LeagueTypes.Max, no row is coloured. Otherwise Leagues must
                // be ordered by LeagueTypes value: the row whose index equals the league is
                // selected, and rows with lower indices are marked passed.
                if (IslandScoreManager.Instance.PlayerLeague != LeagueTypes.Max)
                {
                    if (i == (int)IslandScoreManager.Instance.PlayerLeague)
                    {
                        Leagues[i].SelectDivision(IslandScoreManager.Instance.PlayerDivision);
                    }
                    else if ((int)IslandScoreManager.Instance.PlayerLeague > i)
                    {
                        Leagues[i].LeaguePassed();
                    }
                }
            }
        }

        void BackHandler(object sender)
        {
            gameObject.SetActive(false);
            IslandScoreManager.Instance.LeagueObj.gameObject.SetActive(true);
        }
    }
}
