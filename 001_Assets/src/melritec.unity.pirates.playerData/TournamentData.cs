/*
 * Keeps tournament definitions and their reward tables, loaded from the server and keyed by
 * tournament type, along with the reward the player has received in each tournament.
 * SetTournamentData must run first: it rebuilds the dictionary and attaches each reward row to its
 * tournament. Every other static method indexes that dictionary directly and throws for a type
 * that was not loaded. SetTournamentReward adds received rewards per tournament, and ObtainReward
 * clears only the PvP one. Time left is the finish date minus a server time, both in milliseconds,
 * returned as seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using melritec.unity.pirates.player.interfaces;
using melritec.unity.pirates.player.mainCharacter;
using melritec.unity.pirates.player.ship;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace melritec.unity.pirates.playerData
{
    public class TournamentData
    {
        #region TournamentInfo class
        /// <summary>
        /// One tournament: its type parsed from its name, its id, its finish date, its reward table
        /// by finishing position, and the reward the player actually received.
        /// </summary>
        public class TournamentInfo
        {
            public TournamentReward ReceivedReward;
            private TournamentTypes m_Type;
            private int m_ID;
            private long m_FinishDate;
            /// <summary>
            /// Stays null until the first AddReward, so GetRewardForPosition needs at least one
            /// reward row to have been added.
            /// </summary>
            private Dictionary<int, TournamentReward> m_Reward;

            public TournamentInfo(SFSObject data)
            {
                m_Type = (TournamentTypes)Enum.Parse(typeof(TournamentTypes), data.GetUtfString("name"));
                m_ID = data.GetInt("id");
                m_FinishDate = data.GetLong("finishDate");
            }

            public TournamentTypes Type
            {
                get
                {
                    return m_Type;
                }
            }

            public int ID
            {
                get
                {
                    return m_ID;
                }
            }

            public long FinishDate
            {
                get
                {
                    return m_FinishDate;
                }
                set
                {
                    m_FinishDate = value;
                }
            }

            public void AddReward(TournamentReward data)
            {
                if (m_Reward == null)
                {
                    m_Reward = new Dictionary<int, TournamentReward>();
                }
                // Holds one reward per position; a repeated position throws from Add.
                m_Reward.Add(data.Position, data);
            }

            public TournamentReward GetRewardForPosition(int position)
            {
                if (m_Reward.ContainsKey(position))
                {
                    return m_Reward[position];
                }
                // Returns null for a position that has no reward row.
                return null;
            }
        }
        #endregion

        /// <summary>
        /// One reward row. The tournament comes from the integer "tournamentID" cast to
        /// TournamentTypes, while TournamentInfo parses the type from a name.
        /// </summary>
        public class TournamentReward
        {
            private TournamentTypes m_TorunamendType;
            private int m_Position;
            private int m_RewardAmount;
            private ResourceTypes m_ResourceType;

            public TournamentReward(SFSObject data)
            {
                m_TorunamendType = (TournamentTypes)data.GetInt("tournamentID");
                m_Position = data.GetInt("position");
                m_RewardAmount = data.GetInt("rewardAmount");
                // Enum.Parse throws on a resource name that is not in ResourceTypes.
                m_ResourceType = (ResourceTypes)Enum.Parse(typeof(ResourceTypes), data.GetUtfString("rewardType"));
            }


            public TournamentTypes TournamendType
            {
                get
                {
                    return m_TorunamendType;
                }
            }

            public int Position
            {
                get
                {
                    return m_Position;
                }
            }

            public int RewardAmount
            {
                get
                {
                    return m_RewardAmount;
                }
                // Writable so that SetTournamentReward can add later amounts to the same received
                // reward.
                set
                {
                    m_RewardAmount = value;
                }
            }

            public ResourceTypes ResourceType
            {
                get
                {
                    return m_ResourceType;
                }
            }
        }

        private static int m_TournamentReward = -1;
        private static int m_TournamentPosition = -1;

        /// <summary>
        /// Null until SetTournamentData runs.
        /// </summary>
        private static Dictionary<TournamentTypes, TournamentInfo> m_TournamentInfo;

        /// <summary>
        /// The integer values match the tournamentID the server sends: 1 maps to TopGuilds and 2 to
        /// PvP.
        /// </summary>
        public enum TournamentTypes
        {
            TopGuilds = 1,
            PvP = 2
        }

        public static void SetTournamentData(ISFSArray info_tournaments, ISFSArray info_tournaments_reward)
        {
            m_TournamentInfo = new Dictionary<TournamentTypes, TournamentInfo>();

            foreach (SFSObject element in info_tournaments)
            {
                TournamentInfo info = new TournamentInfo(element);
                m_TournamentInfo.Add(info.Type, info);
            }

            foreach (SFSObject element in info_tournaments_reward)
            {
                TournamentReward info = new TournamentReward(element);
                // A reward row for a tournament that is not in info_tournaments throws
                // KeyNotFoundException.
                m_TournamentInfo[info.TournamendType].AddReward(info);
            }
        }

        public static void SetTournamrntFinishDate(TournamentTypes type, long finishDate)
        {
            m_TournamentInfo[type].FinishDate = finishDate;
        }

        public static TournamentInfo GetTournamentInfo(TournamentTypes type)
        {
            return m_TournamentInfo[type];
        }

        /// <summary>
        /// For PvP, a received reward with an amount above zero is enough; TopGuilds also requires
        /// guild membership.
        /// </summary>
        public static bool HasRewards(TournamentTypes type)
        {
            if (type == TournamentTypes.PvP)
            {
                return m_TournamentInfo[type].ReceivedReward != null && m_TournamentInfo[type].ReceivedReward.RewardAmount > 0;
            }
            else
            {
                return GameSettings.Instance.Player.IsInGuild 
                    && m_TournamentInfo[type].ReceivedReward != null
                    && m_TournamentInfo[type].ReceivedReward.RewardAmount > 0;
            }
        }

        /// <summary>
        /// Clears only the PvP received reward; a TopGuilds reward stays in place.
        /// </summary>
        public static void ObtainReward()
        {
            m_TournamentInfo[TournamentTypes.PvP].ReceivedReward = null;
            m_TournamentReward = -1;
            m_TournamentPosition = -1;
        }

        /// <summary>
        /// Throws when no reward has been received, so check HasRewards first.
        /// </summary>
        public static int GetRewards(TournamentTypes type)
        {
            return m_TournamentInfo[type].ReceivedReward.RewardAmount;
        }

        public static int GetPosition(TournamentTypes type)
        {
                return m_TournamentInfo[type].ReceivedReward.Position;
        }

        /// <summary>
        /// The first row for a tournament becomes ReceivedReward, and later rows only add to its
        /// amount, keeping the first row's position. PvP rows (position 4, 200) and (position 2,
        /// 50) give position 4 with amount 250. The amount keeps growing across calls until
        /// ObtainReward or SetTournamentData resets it.
        /// </summary>
        public static void SetTournamentReward(ISFSArray data)
        {
            foreach (SFSObject element in data)
            {
                TournamentTypes type = (TournamentTypes)element.GetInt("tournamentID");
                TournamentInfo info = m_TournamentInfo[type];
                if (info.ReceivedReward == null)
                {
                    info.ReceivedReward = new TournamentReward(element);
                }
                else
                {
                    info.ReceivedReward.RewardAmount += element.GetInt("rewardAmount");
                }
            }
        }

        public static long GetTournamentLeftTime(TournamentTypes type, long serverTime)
        {
            // With a finish date of 10,000,000 and serverTime 9,400,000, 600 s are left; the
            // result goes negative after the finish.
            long leftTime = (m_TournamentInfo[type].FinishDate - serverTime) / 1000;
            return leftTime;
        }
    }
}
