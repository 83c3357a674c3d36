/*
 * Player ranking row: after the shared row setup, it shows a rank picked from trophies as a sprite
 * and as localized text, plus a level line when a level label exists.
 */
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ScoreItemPlayer : ScoreItem
    {
        public UILabel PlayerRang;
        public UILabel LeagueDivision;
        public UILabel PlayerLevel;
        public UISprite StateIcon;
        public UISprite League;

        public override void SetData(ScoreDataPlayer playerData, int index)
        {
            base.SetData(playerData, index);
            StateIcon.spriteName = Ranks.GetRank(playerData.PlayerTrophy);
            PlayerRang.text = LocalizationManager.GetText(Ranks.GetRank(playerData.PlayerTrophy));
            // The level label is optional. When it is set, it shows the LevelShort text, a space,
            // then the level number.
            if (PlayerLevel != null)
                PlayerLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("LevelShort"), playerData.PlayerLevel);
        }
    }
}
