/*
 * Holds leaderboard rows in two ScoreDataPlayer lists, both empty on construction, plus one entry
 * kept apart in FacebookOutTop.
 */
using System.Collections.Generic;

namespace melritec.unity.pirates.playerData
{
    public class ScoreData
    {
        public static int MaxGuildSize = 50;
        public List<ScoreDataPlayer> PlayerDataList = new List<ScoreDataPlayer>();
        public List<ScoreDataPlayer> PlayerFacebookDataList = new List<ScoreDataPlayer>();
        public ScoreDataPlayer FacebookOutTop;
    }
}
