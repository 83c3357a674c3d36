/*
 * Base for battle object animation controllers. It caches the Animation component on Awake and
 * supplies default destroy, debris and stop behaviour that subclasses override.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public abstract class AnimationManager : MonoBehaviour
    {
        public GameObject DestroyPrefab;
        public GameObject DebrisPrefab;

        protected Animation m_Animation;
        public Animation animation { get { return m_Animation; } }

        /// <summary>
        /// Subclasses that override Awake must call base.Awake, or m_Animation stays null and
        /// StopAll throws.
        /// </summary>
        protected virtual void Awake()
        {
            m_Animation = GetComponent<Animation>();
        }

        public abstract void Idle();
        public abstract void Hit(Vector3 shootPos);

        public virtual void Destroy()
        {
            GameObject destroyEffect = Instantiate(DestroyPrefab, transform.position, Quaternion.identity) as GameObject;
            // By its arguments this call resolves to UnityEngine.Object.Destroy(Object, float),
            // not to this method.
            Destroy(destroyEffect, Utils.GetMaxParticleLifeTime(destroyEffect.transform));
        }

        public virtual void ShowDebris(Vector3 pos, bool playAnim)
        {
            // playAnim is not used here, and the debris instance is never removed.
            Instantiate(DebrisPrefab, pos, Quaternion.identity);
        }

        public virtual void StopAll()
        {        
            animation.Stop();
        }
    }
}
