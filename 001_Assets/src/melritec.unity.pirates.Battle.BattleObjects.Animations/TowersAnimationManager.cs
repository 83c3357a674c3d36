/*
 * Towers reuse the shooting manager's type but override almost all of its behaviour as no-ops.
 * Only StopAll, Destroy and ShowDebris act. Destroy spawns a destruction effect, plays the
 * collapse clip, and a coroutine moves the tower off screen once that clip's length has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class TowersAnimationManager : ShootShipAnimationManager
    {

        protected override void Awake()
        {   
            // Sets m_Animation without calling base.Awake, so ShadowObj, TrailGenerator and the
            // idle water effect are never touched or cached for towers.
            m_Animation = GetComponent<Animation>();
        }

        public override void Shoot(Vector3 targetDir)
        {
        }

        public override void Idle()
        {
        }

        public override void Hit(Vector3 shootPos)
        {
        }

        public override void StartMove()
        {
        }

        public override void StopMove()
        {
        }

        public override void StopAll()
        {
            // Stops only the animation. The base StopAll, with its shadow and trail handling, is
            // skipped.
            animation.Stop();
        }

        public override void Destroy()
        {
            var go = Instantiate(DestroyPrefab, transform.position, Quaternion.identity) as GameObject;
            Destroy(go, Utils.GetMaxParticleLifeTime(go.transform));

            animation.Stop();
            // The clip length is read before Play so the coroutine waits exactly one play of the
            // collapse.
            float animTime = animation["Building destroy"].length;
            StartCoroutine(WaitEndAnim(animTime));
            animation.Play("Building destroy");
        }

        IEnumerator WaitEndAnim(float delay)
        {
            yield return new WaitForSeconds(delay);
            transform.position = Constants.sOutOfScreen;
        }

        public override void ShowDebris(Vector3 pos, bool playAnim)
        {
            // The debris instance is not stored in m_DebrisObj, so Respawn does not remove it.
            Instantiate(DebrisPrefab, pos, Quaternion.identity);
        }
    }
}
