/*
 * Ship animations with an extra area-hit effect. Unlike BulletHit, SplashHit has no throttling and
 * spawns one effect per call.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class SplashShipAnimationManager : ShootShipAnimationManager
    {
        public GameObject SplashHitEffect;

        public void SplashHit(Vector3 targetPos)
        {
            var go = Instantiate(SplashHitEffect, targetPos, Quaternion.identity) as GameObject;
            Destroy(go, Utils.GetMaxParticleLifeTime(go.transform));
        }
    }
}
