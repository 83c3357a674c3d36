/*
 * Drops a fire effect on a target, hits it after a short flight, then spreads extra hits over the
 * objects listed in the server data. WaitCastFly applies base.Use at 0.5 s and waits 2 s more. It
 * then starts one WaitMassDamageCastFly per entry in "targets", each with its own random delay,
 * and raises RiseOnSkillAnimationEnd once the longest delay has passed.
 */
using UnityEngine;
using System.Collections;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class FireStormSkill : DamageActiveSkill
    {
        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            ShowEffect(target, data);

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[13]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            float maxLifeTime = Utils.GetMaxParticleLifeTime(effect.transform);
            Destroy(effect, maxLifeTime);

            StartCoroutine(WaitCastFly(target, data, maxLifeTime, 0.5f, 2, 2));
        }

        IEnumerator WaitCastFly(BattleObject target, Sfs2X.Entities.Data.ISFSObject data, float totalAnimTime, float flyTime, float massDamageFly, float massDamageDration)
        {
            yield return new WaitForSeconds(flyTime);

            base.Use(target, data);

            yield return new WaitForSeconds(massDamageFly);

            if (data.ContainsKey("targets"))
            {
                float maxMassDamageDuration = 0;

                var radiusTargetsData = data.GetSFSArray("targets");
                foreach (Sfs2X.Entities.Data.ISFSObject radiusTarget in radiusTargetsData)
                {
                    int targetID = radiusTarget.GetInt("targetID");
                    Sfs2X.Entities.Data.ISFSObject damageData = radiusTarget.GetSFSObject("damageData");
                    // Each ID is resolved through the battle of the main target's player.
                    BattleObject battleObject = target.GetPlayer().PlayerBattle.GetBattleObject(targetID);

                    // Delay falls between 0 and massDamageDration (2 s), and the largest is kept.
                    // Example: delays of 0.3, 1.7 and 0.9 give a 1.7 s wait before the end event.
                    float delay = Random.Range(0f, massDamageDration);
                    if (delay > maxMassDamageDuration)
                    {
                        maxMassDamageDuration = delay;
                    }
                    StartCoroutine(WaitMassDamageCastFly(battleObject, delay, damageData));
                }

                // An empty "targets" array gives a zero wait; without the key, the end event fires
                // straight after the 2 s wait.
                yield return new WaitForSeconds(maxMassDamageDuration);
            }

            RiseOnSkillAnimationEnd();
        }

        IEnumerator WaitMassDamageCastFly(BattleObject target, float flyTime, Sfs2X.Entities.Data.ISFSObject data)
        {
            yield return new WaitForSeconds(flyTime);

            target.TakeDamage(data);
        }
    }
}
