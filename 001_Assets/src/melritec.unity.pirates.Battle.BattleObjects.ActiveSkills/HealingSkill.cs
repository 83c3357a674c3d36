/*
 * Restores a friendly ship's health through RestoreHPSkill and adds its own entry from the
 * active-skill sound list.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class HealingSkill : RestoreHPSkill
    {
        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[0]);
        }
    }
}
