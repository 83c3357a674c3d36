/*
 * Guild score row holding info and player-count labels and a logo. Its SetData override is empty
 * and fills nothing.
 */
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ScoreItemGuild : ScoreItem
    {
        public UILabel InfoLabel;
        public UILabel PlayersTitleLabel;
        public UILabel PlayersCountLabel;
        public GameObject GuildLogo;

        public override void SetData(ScoreDataPlayer playerData, int index)
        {
            
        }

        
    }
}
