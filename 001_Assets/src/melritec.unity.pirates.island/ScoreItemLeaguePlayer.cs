/*
 * League ranking row: after the shared row setup, the trophy count picks a rank name, used both as
 * the state icon's sprite name and as a localization key for the rank label.
 */
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ScoreItemLeaguePlayer : ScoreItem
    {
        public UILabel PlayerRang;
        public UISprite StateIcon;

        public override void SetData(ScoreDataPlayer playerData, int index)
        {
            base.SetData(playerData, index);
            StateIcon.spriteName = Ranks.GetRank(playerData.PlayerTrophy);
            PlayerRang.text = LocalizationManager.GetText(Ranks.GetRank(playerData.PlayerTrophy));
        }
    }
}
