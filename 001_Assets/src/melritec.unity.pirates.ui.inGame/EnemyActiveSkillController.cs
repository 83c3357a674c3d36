/*
 * Shows the enemy player's active skills for the AI faction with the inherited cell layout, but
 * without click or animation-end handlers, so the cells are display only. ShowSkills still wires
 * cooldown events. ActiveSkillUsed shows a skill's cell as fully on cooldown.
 */
using UnityEngine;
using melritec.unity.pirates.activeSkills;

namespace melritec.unity.pirates.ui.inGame
{
    public class EnemyActiveSkillController : ActiveSkillController
    {
        /// <summary>
        /// Builds a new array, in the order of the dictionary's values, on each read.
        /// </summary>
        public BaseActiveSkill[] ActiveSkills
        {
            get
            {
                BaseActiveSkill[] skills = new BaseActiveSkill[this.m_ShowedSkills.Count];
                int i = 0;
                foreach (InGameUIActiveSkill skillCell in this.m_ShowedSkills.Values)
                {
                    skills[i++] = skillCell.ActiveSkill;
                }
                return skills;
            }
        }

        protected override void Start()
        {
            ShowSkills(Mission.EnemyPlayer, Faction.AI);
        }

        protected override void SetSkillHandlers(InGameUIActiveSkill skill)
        {
        }

        public void ActiveSkillUsed(BaseActiveSkill skill)
        {
            // The dictionary indexer throws KeyNotFoundException for a skill this controller does
            // not show.
            InGameUIActiveSkill skillCell = m_ShowedSkills[skill];
            skillCell.CooldownSprite.fillAmount = 1;
            skillCell.CooldownSprite.gameObject.SetActive(true);
        }
    }
}
