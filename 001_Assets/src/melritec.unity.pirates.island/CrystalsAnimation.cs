using System.Collections;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class CrystalsAnimation : MonoBehaviour
    {
        public void Play(ParticleCollisionDetector.AnimationEndHandler onAnimationEnd)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.Play();
            }

            StartCoroutine(WaitAnimationEnd(onAnimationEnd));
        }

        private IEnumerator WaitAnimationEnd(ParticleCollisionDetector.AnimationEndHandler onAnimationEnd)
        {
            yield return new WaitForSeconds(Utils.GetMaxParticleLifeTime(transform));

            if (onAnimationEnd != null)
            {
                onAnimationEnd();
            }

            gameObject.SetActive(false);
        }
    }
}
