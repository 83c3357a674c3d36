using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates
{
    public static class Mission
    {
        public static PlayerData EnemyPlayer;
        public static int GoldReward;
        public static int TrophyReward;
        public static bool EnterToBattle;
        public static int CurMissionIndex;
        public static Battle.MissionTypes GameType;

        private static ISFSArray m_MissionsTimeData;

        public static void SetMissionsTimeData(ISFSArray data)
        {
            m_MissionsTimeData = data;
        }
    }
}
