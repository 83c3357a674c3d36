/*
 * Adds a two-stage rage effect and a special hit effect to a shooting ship's animation controller.
 */
using UnityEngine;
using System.Collections;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class BerserkAnimationManager : ShootShipAnimationManager
    {
        public GameObject RageEffectStart;
        public GameObject RageEffectIdle;
        public GameObject SpecialhHitEffect;

        public void EnableRange()
        {
            RageEffectStart.SetActive(true);
            // The idle stage waits for the start effect's longest particle lifetime.
            StartCoroutine(EnableFire(Utils.GetMaxParticleLifeTime(RageEffectStart.transform)));
        }

        public void DisableRage()
        {
            RageEffectStart.SetActive(false);
            RageEffectIdle.SetActive(false);
        }

        IEnumerator EnableFire(float delay)
        {
            yield return new WaitForSeconds(delay);

            // Checks that the start effect is still on, so a DisableRage during the delay cancels
            // the idle stage. Example: with a 1.2 s lifetime, DisableRage at 0.5 s leaves the idle
            // effect off.
            if (RageEffectStart.activeSelf)
            {
                RageEffectIdle.SetActive(true);
            }
        }

        public void SpecialHit(Vector3 targetPos)
        {
            GameObject hit = Instantiate(SpecialhHitEffect, targetPos, Quaternion.identity) as GameObject;
            Destroy(hit, Utils.GetMaxParticleLifeTime(hit.transform));
        }
    }
}
