using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.island
{
    public static class DataTableMonthyReward
    {
        public enum RewardTypes
        {
            Resource,
            Item,
            RndItem,
            Experiance
        }

        public class RewardData
        {
            public RewardTypes RType;
            public int RewardID;
            public int Amount;

            public RewardData(ISFSObject data)
            {
                RType = (RewardTypes)Enum.Parse(typeof(RewardTypes), data.GetUtfString("rewardType"));
                RewardID = data.GetInt("rewardID");
                Amount = data.GetInt("amount");
            }
        }

        private static List<RewardData> m_Rewards = new List<RewardData>();

        public static void SetData(ISFSArray data)
        {
            m_Rewards.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                m_Rewards.Add(new RewardData(data.GetSFSObject(i)));
            }
        }

        public static int DaysCount()
        {
            return m_Rewards.Count;
        }

        public static RewardData GetRewardDataByDay(int day)
        {
            return day > 0 && day <= m_Rewards.Count ? m_Rewards[day - 1] : null;
        }
    }
}
