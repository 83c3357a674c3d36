/*
 * Shooting-ship animation controller with an extra SpecialHit that spawns a one-shot effect at a
 * target position and removes it after its particles finish.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class DragonAnimationManager : ShootShipAnimationManager
    {
        public GameObject SpecialhHitEffect;

        public void SpecialHit(Vector3 targetPos)
        {
            GameObject hit = Instantiate(SpecialhHitEffect, targetPos, Quaternion.identity) as GameObject;
            Destroy(hit, Utils.GetMaxParticleLifeTime(hit.transform));
        }
    }
}
