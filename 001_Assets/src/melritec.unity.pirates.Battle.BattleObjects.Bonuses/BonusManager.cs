using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Bonuses
{
    public class BonusManager
    {
        private static BonusManager m_Instance;
        private static Dictionary<BonusTypes, int> m_BonusCosts = new Dictionary<BonusTypes, int>();

        private Dictionary<BonusTypes, BattleBonus> m_Bonuses = new Dictionary<BonusTypes, BattleBonus>
        {
            { BonusTypes.Heal, new HealBonus() },
            { BonusTypes.Resurections, new ResurectionsBonus() },
            { BonusTypes.DoubleDamage, new DoubleDamageBonus() },
            { BonusTypes.Nitro, new NitroBonus() },
            { BonusTypes.Snuffout, new SnuffoutBonus() }
        };

        public static BonusManager Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new BonusManager();
                return m_Instance;
            }
        }

        public BattleBonus GetBonus(BonusTypes bonusType)
        {
            return m_Bonuses[bonusType];
        }

        public static int GetBonusCost(BonusTypes bonusType)
        {
            return m_BonusCosts[bonusType];
        }

        public static void SetBonusCosts(ISFSArray data)
        {
            m_BonusCosts.Clear();
            foreach (ISFSObject bonus in data)
            {
                BonusTypes bonusType = (BonusTypes)Enum.Parse(typeof(BonusTypes), bonus.GetUtfString("bonusType"));
                m_BonusCosts.Add(bonusType, bonus.GetInt("crystalCost"));
            }
        }
    }
}
