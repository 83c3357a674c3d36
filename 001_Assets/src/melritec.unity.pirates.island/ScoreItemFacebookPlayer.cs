/*
 * Player score row that adds a texture slot for a Facebook icon.
 */
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ScoreItemFacebookPlayer : ScoreItemPlayer
    {
        public UITexture FacebookIcon;
    }
}
