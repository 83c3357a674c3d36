/*
 * Strikes a target at once: base.Use, the hit sound, a one-shot particle effect and the skill
 * sound all run in the same call, followed by the inherited 2 s WaitCast.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class LightningSkill : DamageActiveSkill
    {
        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);
            AudioManager.Instance.Play(AudioManager.Instance.UnitHitSound);
            
            ShowEffect(target, data);

            StartCoroutine(WaitCast(2f));

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[4]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            Destroy(effect, Utils.GetMaxParticleLifeTime(effect.transform));
        }
    }
}
