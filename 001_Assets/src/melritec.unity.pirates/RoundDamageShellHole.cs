/*
 * Adds a hit effect to the base sound and damage. An instance of HitEffectPrefab is parented to
 * this object so it follows it, then destroyed after the delay that Utils.GetMaxParticleLifeTime
 * returns.
 */
using UnityEngine;

namespace melritec.unity.pirates {
    public class RoundDamageShellHole : RoundDamage {
        public GameObject HitEffectPrefab;
        
        public override void AssignObject() {
            base.AssignObject();
            
            PlayHitEffect();
        }

        public override void TakeDmg(BaseObject obj, int damage) {
            base.TakeDmg(obj, damage);
            
            PlayHitEffect();
        }

        private void PlayHitEffect() {
            GameObject hole = (GameObject)Instantiate(HitEffectPrefab, transform.position, Quaternion.identity);
            hole.transform.parent = transform;
            Destroy(hole, Utils.GetMaxParticleLifeTime(hole.transform));
        }
    }
}
