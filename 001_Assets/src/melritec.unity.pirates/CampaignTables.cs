/*
 * Keeps static per-level tables received from SmartFoxServer arrays. The ship table holds one
 * ShipInfo per ship level, with an experience value and health and attack bonus percentages; the
 * hero table holds one experience threshold per hero level. SetShipInfo and SetHeroInfo must run
 * before any lookup, because both tables start unset. Levels are 1-based, so level n reads entry n
 * - 1.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates
{
    public static class PlayerTables
    {
        public static int[] m_HeroInfo = null;
        private static ShipInfo[] m_ShipInfo;
        private static int m_MaxHeroExp;

        public static int MaxShipLevels { get { return m_ShipInfo.Length; } }
        public static int MaxHeroLevel { get { return m_HeroInfo.Length; } }
        public static int MaxHeroExp { get { return m_HeroInfo[MaxHeroLevel - 1]; } }

        public static void SetShipInfo(ISFSArray data)
        {
            m_ShipInfo = new ShipInfo[data.Count];
            int i = 0;
            // Each element must be an SFSObject, or the cast throws. Entries keep the array's
            // order, so the element at position i becomes level i + 1.
            foreach (SFSObject ob in data)
            {
                int exp = ob.GetInt("exp");
                int bonusHealthPercent = ob.GetInt("bonusHealthPercent");
                int bonusAttackPercent = ob.GetInt("bonusAttackPercent");
                m_ShipInfo[i++] = new ShipInfo(exp, bonusHealthPercent, bonusAttackPercent);
            }
        }

        public class ShipInfo
        {
            public int ExpToLevel;
            public int BonusHealthPercent;
            public int BonusAttackPercent;

            public ShipInfo(int expToLevel, int bonusHealth, int bonusAttack)
            {
                ExpToLevel = expToLevel;
                BonusHealthPercent = bonusHealth;
                BonusAttackPercent = bonusAttack;
            }
        }

        public static ShipInfo GetShipInfo(int level)
        {
            // Levels of 0 or below fall back to the level-1 entry. A level above the table size
            // throws.
            if (level <= 0)
                return m_ShipInfo[0];
            else
                return m_ShipInfo[level - 1];
        }

        public static int GetShipDamageWithLevelBonus(int val, int shipLevel)
        {
            // Scales val by 1 + percent / 100 and rounds to an int; for example, val 200 with a
            // 25% attack bonus gives 250.
            return Mathf.RoundToInt(val * ((GetShipInfo(shipLevel).BonusAttackPercent / 100f) + 1));
        }

        public static int GetShipHealthWithLevelBonus(int val, int shipLevel)
        {
            return Mathf.RoundToInt(val * ((GetShipInfo(shipLevel).BonusHealthPercent / 100f) + 1));
        }

        public static void SetHeroInfo(ISFSArray data)
        {
            m_HeroInfo = new int[data.Count];
            int i = 0;
            foreach (SFSObject ob in data)
            {
                int exp = ob.GetInt("exp");
                m_HeroInfo[i++] = exp;
            }
        }

        public static int GetHeroExpToLevel(int level)
        {
            return m_HeroInfo[level - 1];
        }

        /// <summary>
        /// Returns the level i whose range, from entry i - 1 inclusive up to entry i exclusive,
        /// contains exp. For example, with thresholds 0, 100 and 300, exp 150 fails at i = 1 and
        /// matches at i = 2.
        /// </summary>
        public static int GetHeroLevelByExp(int exp) {
            for (int i = 1; i < m_HeroInfo.Length; i++) {
                if (exp >= m_HeroInfo[i - 1] && exp < m_HeroInfo[i]) {
                    return i;
                }
            }
            // Experience at or above the last threshold gives the top level (300 gives 3 in the
            // example above). Experience below the first threshold, or an empty table, gives -1;
            // the length check keeps MaxHeroExp from indexing an empty array.
            return (MaxHeroLevel > 0 && exp >= MaxHeroExp) ? MaxHeroLevel : -1;
        }
    }
}
