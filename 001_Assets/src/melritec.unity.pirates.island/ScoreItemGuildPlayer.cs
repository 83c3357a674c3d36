/*
 * Guild member row: after the player row setup, it shows the member's role as localized text under
 * a key built from the role number, such as GuildPlayerType2.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
    public class ScoreItemGuildPlayer : ScoreItemPlayer
    {
        public override void SetData(ScoreDataPlayer playerData, int index)
        {
            base.SetData(playerData, index);
            PlayerRang.text = LocalizationManager.GetText(string.Format("GuildPlayerType{0}", (int)playerData.GuildData.PlayerType));
        }
    }
}
