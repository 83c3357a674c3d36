/*
 * Displays one league row in the leagues info panel: its localized name, its level range, and
 * three division labels with progress sprites coloured by the player's progress.
 */
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandScoreLeague : MonoBehaviour
    {
        public LeagueTypes LeagueType;
        public UILabel LeagueName;
        public UILabel LeagueLvl;
        public UILabel[] LeagueDivisions;
        public UISprite[] ProgressSprites;

        public void LoadData()
        {
            var levels = LeagueData.GetLeagueData(LeagueType).GetLeaugeBounds();


            LeagueName.text = LocalizationManager.GetText("League" + (int) LeagueType);
            // levels[0, 0] and levels[0, 1] fill the two placeholders as the lower and upper level
            // of the range.
            LeagueLvl.text = string.Format("{0} - {1} " + LocalizationManager.GetText("Level"), levels[0, 0], levels[0, 1]);
        }

        /// <summary>
        /// divisionIndex is 1-based and must be 1 to 3, since 0 would reach index -1. Labels and
        /// sprites from index 2 down to divisionIndex-1 take the selection colour, then the current
        /// label is set white. For divisionIndex 2, indices 2 and 1 are coloured and label 1 turns
        /// white.
        /// </summary>
        public void SelectDivision(int divisionIndex)
        {
            for (int i = 2; i >= divisionIndex-1; i--)
            {
                LeagueDivisions[i].color = IslandScoreManager.Instance.SelectionColorLeagues;
                LeagueDivisions[i].effectStyle = UILabel.Effect.Outline;
                LeagueDivisions[i].effectDistance = new Vector2(2f, 2f);
            }
            LeagueDivisions[divisionIndex - 1].color = Color.white;

            for (int i = 2; i >= divisionIndex-1; i--)
            {
                ProgressSprites[i].color = IslandScoreManager.Instance.SelectionColorLeagues;
            }
        }

        /// <summary>
        /// The first loop is bounded by ProgressSprites.Length but also indexes LeagueDivisions, so
        /// there must be at least as many division labels as sprites.
        /// </summary>
        public void LeaguePassed()
        {
            for (int i = 0; i < ProgressSprites.Length; i++)
            {
                ProgressSprites[i].color = IslandScoreManager.Instance.SelectionColorLeagues;
                LeagueDivisions[i].effectStyle = UILabel.Effect.Outline;
                LeagueDivisions[i].effectDistance = new Vector2(2f, 2f);
            }

            for (int i = 0; i < LeagueDivisions.Length; i++)
            {
                LeagueDivisions[i].color = IslandScoreManager.Instance.SelectionColorLeagues;
            }
        }
    }
}
