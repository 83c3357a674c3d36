/*
 * Keeps static league tables built from two server arrays and answers which league and division a
 * hero level falls into. SetLegueData must run first. It walks both arrays with running indexes,
 * reading leagues in LeagueTypes order with three divisions each and three rewards per division,
 * so the arrays must arrive in that order. Each League treats its range as running from its first
 * division's minimum to its last division's maximum.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.playerData
{
    public class LeagueData
    {        
        public class League
        {
            /// <summary>
            /// LeagueTypes.Max here means no type has been read yet; SetLegueData checks for it.
            /// </summary>
            public LeagueTypes LeagueType;
            public Division[] LeagueDivisions;

            public League()
            {
                LeagueType = LeagueTypes.Max;
                LeagueDivisions = new Division[(int)DivisionIndex.Max];
            }

            public override string ToString()
            {
                string info = "Type: " + LeagueType + "\nDivisions:";
                foreach (Division div in LeagueDivisions)
                {
                    info += div.ToString();
                }
                return info;
            }

            /// <summary>
            /// Returns a 1x2 array of {lowest min, highest max}: divisions 10-14, 15-19 and 20-24
            /// give {10, 24}. It assumes the first division is the lowest and the last is the
            /// highest.
            /// </summary>
            public int[,] GetLeaugeBounds()
            {
                int[,] bounds = new int[1,2];
                bounds[0, 0] = LeagueDivisions[0].MinHeroLevel;
                bounds[0, 1] = LeagueDivisions[(int) DivisionIndex.Max - 1].MaxHeroLevel;
                return bounds;
            }

            public bool IsInLeague(int level)
            {
                if (level >= LeagueDivisions[0].MinHeroLevel && level <= LeagueDivisions[(int)DivisionIndex.Max - 1].MaxHeroLevel)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returns the index of the first division whose range holds the level, or -1 when none
            /// does, including a level that falls in a gap between divisions.
            /// </summary>
            public int IsInDivision(int level)
            {
                int divIndex = -1;
                for (int i = 0; i < LeagueDivisions.Length; i++)
                {
                    if (level >= LeagueDivisions[i].MinHeroLevel && level <= LeagueDivisions[i].MaxHeroLevel)
                    {
                        divIndex = i;
                        break;
                    }
                }
                return divIndex;
            }

        }

        public class Division
        {
            public int DivisionIndex;
            public int MinHeroLevel;
            public int MaxHeroLevel;
            /// <summary>
            /// Filled with three slots in SetLegueData; ToString labels each slot as a player
            /// position.
            /// </summary>
            public DivisionReward[] DivisionRewards;

            public Division(int divisionIndex, int minHeroLevel, int maxHeroLevel)
            {
                DivisionIndex = divisionIndex;
                MinHeroLevel = minHeroLevel;
                MaxHeroLevel = maxHeroLevel;

            }

            public override string ToString()
            {
                string info = "Division index: " + DivisionIndex + " MinHeroLevel: " + MinHeroLevel + " MaxHeroLevel: " + MaxHeroLevel + "\n";
                int index = 0;
                foreach (DivisionReward pr in DivisionRewards)
                {
                    info += "Player position " + index + " GoldReward: " + pr.GoldReward + " RumReward: " + pr.RumReward + "\n";
                    index++;
                }
                return info;
            }
        }

        public class DivisionReward
        {
            public int GoldReward;
            public int RumReward;

            public DivisionReward(int goldReward, int rumReward)
            {
                GoldReward = goldReward;
                RumReward = rumReward;
            }

        }

        /// <summary>
        /// Shared by every caller; replaced as a whole on each SetLegueData call.
        /// </summary>
        static Dictionary<LeagueTypes, League> m_LeagueData = new Dictionary<LeagueTypes, League>();
        public LeagueData()
        {

        }
       
        public static void SetLegueData(ISFSArray info_league, ISFSArray info_league_reward)
        {

            // Clearing first makes a reload replace the tables instead of hitting duplicate keys.
            m_LeagueData.Clear();
            int index = 0;
            int indexReward = 0;
            for (int i = 0; i < (int)LeagueTypes.Max; i++)
            {
                League leagueTable = new League();
                // Three division rows are read per league; index advances even when a row is
                // missing, so each league uses up exactly three rows.
                for (int j = 0; j < 3; j++)
                {

                    ISFSObject infoLeague = info_league.GetSFSObject(index);
                    if (infoLeague != null)
                    {
                       
                        // The league type comes from the first division row found for this league.
                        if (leagueTable.LeagueType == LeagueTypes.Max)
                        {
                            leagueTable.LeagueType = (LeagueTypes)Enum.Parse(typeof(LeagueTypes), infoLeague.GetUtfString("league"));                            
                        }
                        leagueTable.LeagueDivisions[j] = new Division(infoLeague.GetInt("division"), infoLeague.GetInt("minHeroLevel"), infoLeague.GetInt("maxHeroLevel"));
                        leagueTable.LeagueDivisions[j].DivisionRewards = new DivisionReward[3];
                    }

                    // Rewards are stored in reverse: a division's first reward row goes into slot
                    // 2 and its third into slot 0. indexReward moves 3 per division, 9 per league.
                    for (int k = 2; k >= 0; k--)
                    {
                        ISFSObject infoReward = info_league_reward.GetSFSObject(indexReward);
                        if (infoReward != null)
                        {
                            leagueTable.LeagueDivisions[j].DivisionRewards[k] = new DivisionReward(infoReward.GetInt("goldReward"), infoReward.GetInt("rumReward"));
                        }
                        indexReward++;
                    }
                    index++;
                    
                }
                // A duplicate league type is logged, and the later table is dropped.
                if (!m_LeagueData.ContainsKey(leagueTable.LeagueType))
                {
                    m_LeagueData.Add(leagueTable.LeagueType, leagueTable);
                }
                else
                {
                    Debug.LogError(string.Format("Key {0} already exists in dictionary", leagueTable.LeagueType));
                }
            }
        }

        /// <summary>
        /// Returns null for a type that was not loaded.
        /// </summary>
        public static League GetLeagueData(LeagueTypes leagueType)
        {
            if(m_LeagueData.ContainsKey(leagueType))
            {
                return m_LeagueData[leagueType];
            }
            return null;
        }

        /// <summary>
        /// Returns {league type, DivisionIndex.Max minus division index}, or {LeagueTypes.Max, -1}
        /// when no league matches. If Max were 3, division 0 would give 3 and division 2 would give
        /// 1. A level inside a league's range that falls in a gap gives Max + 1. When several
        /// leagues match, the last one visited wins.
        /// </summary>
        public static int[,] GetLeagueState(int level)
        {
            int[,] info = new int[1, 2] { { (int)LeagueTypes.Max, -1 } };
            foreach (League league in m_LeagueData.Values)
            {
                if (league.IsInLeague(level))
                {
                    info[0,0] = (int)league.LeagueType;
                    info[0,1] = (int)DivisionIndex.Max - league.IsInDivision(level);
                }
            }
            return info;
        }

        /// <summary>
        /// Unlike League.IsInLeague, this checks every division's own range, so a level in a gap
        /// between divisions returns false.
        /// </summary>
        public static bool IsInLeague(int level)
        {
            foreach (League league in m_LeagueData.Values)
            {
                foreach (Division div in league.LeagueDivisions)
                {
                    if (level >= div.MinHeroLevel && level <= div.MaxHeroLevel)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static int GetMinLeagueLevel()
        {
            // Stays Int32.MaxValue when no league data is loaded.
            int minLevel = Int32.MaxValue;
            foreach (League league in m_LeagueData.Values)
            {
                foreach (Division div in league.LeagueDivisions)
                {
                    if (div.MinHeroLevel < minLevel)
                    {
                        minLevel = div.MinHeroLevel;
                    }
                }
            }
            return minLevel;
        }

    }
}
