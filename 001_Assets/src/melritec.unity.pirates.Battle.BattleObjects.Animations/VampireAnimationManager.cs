/*
 * Vampire ship animations with a drain effect between the target and the ship.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class VampireAnimationManager : ShootShipAnimationManager
    {
        public GameObject DrainEffectPrefab;

        public float Drain(Vector3 targetPos)
        {
            var go = Instantiate(DrainEffectPrefab, targetPos, Quaternion.identity) as GameObject;
            VampireEffect effect = go.GetComponent<VampireEffect>();
            float time = Utils.GetMaxParticleLifeTime(go.transform);
            // The effect gets the vampire's own position, while the effect object sits at the
            // target.
            effect.Play(this.transform.position);
            Destroy(go, time);
            // Returns the particle lifetime so the caller can time follow-up actions to the
            // effect's end.
            return time;
        }
    }   
}
