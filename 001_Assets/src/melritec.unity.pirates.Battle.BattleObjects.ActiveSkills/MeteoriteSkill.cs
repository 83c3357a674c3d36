/*
 * Drops a meteor on an enemy object. Damage lands when the meteor animation clip ends, a contact
 * effect spawns there, and the end event fires once the particles could have finished.
 */
using UnityEngine;
using System.Collections;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class MeteoriteSkill : DamageActiveSkill
    {
        public GameObject ContactPrefab;

        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            // Unlike Kraken, any object type owned by an enemy qualifies.
            return base.CanUse(sender, target) && (sender.ItsEnemy(target.GetPlayer()));
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            ShowEffect(target, data);

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[1]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            float flyTime = effect.GetComponent<Animation>().clip.length;
            // Example: a 1.5 s clip and a 2 s particle lifetime give 3.5 s. Damage lands at 1.5 s,
            // and the end event fires at 3.5 s, when the effect is also destroyed.
            float totalAnimTime = flyTime + Utils.GetMaxParticleLifeTime(effect.transform);
            Destroy(effect, totalAnimTime);

            StartCoroutine(WaitCastFly(target, data, flyTime, totalAnimTime));
        }

        IEnumerator WaitCastFly(BattleObject target, Sfs2X.Entities.Data.ISFSObject data, float flyTime, float totalAnimTime)
        {
            yield return new WaitForSeconds(flyTime);

            base.Use(target, data);
            AudioManager.Instance.Play(AudioManager.Instance.UnitHitSound);
            GameObject blowEffect = Instantiate(ContactPrefab, target.transform.position, Quaternion.identity);
            Destroy(blowEffect, Utils.GetMaxParticleLifeTime(blowEffect.transform));

            yield return new WaitForSeconds(totalAnimTime - flyTime);

            RiseOnSkillAnimationEnd();
        }
    }
}
