/*
 * Summons a creature effect on a ship and runs base.Use only when it strikes. Use starts the
 * effect and sound. This class's three-argument WaitCast waits 2.7 s, spawns HitEffectPrefab, runs
 * base.Use, and then raises the end event 0.5 s later.
 */
using UnityEngine;
using System.Collections;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class KrakenSkill : DamageActiveSkill
    {
        /// <summary>
        /// Impact effect spawned at the target and removed after its longest particle lifetime.
        /// </summary>
        public GameObject HitEffectPrefab;

        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            return base.CanUse(sender, target) && (target.ObjectType == ObjectTypes.Ship);
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            ShowEffect(target, data);

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[7]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            StartCoroutine(WaitCast(target, data, 2.7f));
            // Fixed 5 s lifetime. The end event comes at 3.2 s (2.7 + 0.5), so the creature effect
            // lingers 1.8 s after it.
            Destroy(effect, 5);
        }

        IEnumerator WaitCast(BattleObject target, Sfs2X.Entities.Data.ISFSObject data, float flyTime)
        {
            yield return new WaitForSeconds(flyTime);

            GameObject blowEffect = Instantiate(HitEffectPrefab, target.transform.position, Quaternion.identity);
            Destroy(blowEffect, Utils.GetMaxParticleLifeTime(blowEffect.transform));
            base.Use(target, data);
            AudioManager.Instance.Play(AudioManager.Instance.UnitHitSound);

            yield return new WaitForSeconds(0.5f);

            RiseOnSkillAnimationEnd();
        }
    }
}
