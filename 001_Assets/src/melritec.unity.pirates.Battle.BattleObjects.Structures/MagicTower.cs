/*
 * Gives a tower a light-ray shot. The ray is aimed at the target and enabled. After the ray's
 * animationTime, a coroutine shows the hit effect on m_ShootTarget and ends the shot through
 * EndShoot.
 */
using System.Collections;
using melritec.unity.Effects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Structures
{
    public class MagicTower : Tower
    {
        public LightRayController ShootEffect;

        public override void Shoot(BattleObject target, Ship.EndOfTaskDelegate shootEnd)
        {
            ShootEffect.target = target.transform;
            ShootEffect.gameObject.SetActive(true);
            StartCoroutine(ShowTowerHitEffect(ShootEffect.animationTime));
            // The sound plays when the ray starts, not when it hits.
            AudioManager.Instance.Play(AudioManager.Instance.MagicTowerShootSound);
        }

        IEnumerator ShowTowerHitEffect(float delay)
        {
            yield return new WaitForSeconds(delay);

            ShowHitEffect(m_ShootTarget, m_ShootTarget.transform.position);
            EndShoot();
        }
    }
}
