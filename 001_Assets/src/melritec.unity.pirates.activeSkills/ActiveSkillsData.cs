/*
 * Holds a static table of active skill parameters, indexed by the integer value of the skill enum
 * and filled from a server array by SetActiveSkillParams. The lookups and the level check read
 * this table, so it must be loaded before they are called; until then it is null.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.activeSkills
{
    public abstract class ActiveSkillsData
    {
        private static ActiveSkillParam[] m_ActiveSkillParams;

        protected ActiveSkillsData()
        {
        }

        public static bool isSkillAvailable(ActiveSkillType skillType, int characterLvl)
        {
            // A skill opens when OpenAtHeroLevel is at or below the given level; for example, a
            // skill with OpenAtHeroLevel 5 is available at level 5.
            return GetActiveSkillParam(skillType).OpenAtHeroLevel <= characterLvl;
        }

        public static void SetActiveSkillParams(ISFSArray data) {
            // The table has one slot per server entry, and each parsed entry goes into the slot of
            // its enum value, not its position in the array.
            m_ActiveSkillParams = new ActiveSkillParam[data.Count];

            foreach (SFSObject skill in data)
            {
                try
                {
                    ActiveSkillType skillType = (ActiveSkillType)Enum.Parse(typeof(ActiveSkillType), skill.GetUtfString("activeSkillType"));
                    int openAtHeroLevel = skill.GetInt("openAtHeroLevel");
                    int effectValue = skill.GetInt("effectValue");
                    int effectDispPercent = skill.GetInt("effectDispPercent");
                    int cooldown = skill.GetInt("coolDown");
                    m_ActiveSkillParams[(int) skillType] = new ActiveSkillParam(openAtHeroLevel, effectValue, effectDispPercent, cooldown);
                }
                catch (ArgumentException e)
                {
                    Debug.LogError("There is no local skill type. " + e);
                    continue;
                }
            }
        }

        public static ActiveSkillParam GetActiveSkillParam(ActiveSkillType skillType) {
            return m_ActiveSkillParams[(int) skillType];
        }

        /// <summary>
        /// Uses the integer value of SkillTypes as the index, so its values must line up with
        /// ActiveSkillType.
        /// </summary>
        public static ActiveSkillParam GetActiveSkillParam(SkillTypes skillType)
        {
            return m_ActiveSkillParams[(int)skillType];
        }

        /// <summary>
        /// Stores the server fields under other names: effectValue becomes SkillValue and
        /// effectDispPercent becomes SkillValueDisp.
        /// </summary>
        public class ActiveSkillParam {
            public int OpenAtHeroLevel;
            public int SkillValue;
            public int SkillValueDisp;
            public int Cooldown;

            public ActiveSkillParam(int openAtHeroLevel, int skillValue, int skillValueDisp, int cooldown)
            {
                OpenAtHeroLevel = openAtHeroLevel;
                SkillValue = skillValue;
                SkillValueDisp = skillValueDisp;
                Cooldown = cooldown;
            }
        }
    }
}
