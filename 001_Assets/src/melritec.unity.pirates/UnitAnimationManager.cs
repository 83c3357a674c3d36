/*
 * Plays a unit's named clips on the Animation component cached in Awake: directional shooting,
 * power-up, respawn and idle, with queued clips returning to an idle state. Death spawns a random
 * explosion. Start randomizes the idle clip's time, and the virtual methods let subclasses change
 * each behaviour.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates
{
	public class UnitAnimationManager : MonoBehaviour 
	{
		protected float m_Time;
        protected bool m_CallIdle;
        protected float m_RndWait;
		protected Animation m_Animation;

		protected float defaultBlendTime = 0.3f;

		public int TimeBetweenActiveMin = 10;
		public int TimeBetweenActiveMax = 15;
		
		protected bool m_CanCallActiveIdle = true;

		/// <summary>
		/// Hides the inherited animation property and returns the component cached in Awake.
		/// </summary>
		public new Animation animation
		{
			get{ return m_Animation; }
		}

        public bool CallIdle
        {
            get{ return m_CallIdle; }
            set{ m_CallIdle = value; }
        }

        private void Awake()
        {
            m_Animation = GetComponent<Animation>();
        }

        protected virtual void Start()
        {
            SetRandomIdleStartTime();
        }

        protected virtual void Update()
        {
           
        }

        public virtual void Shoot(Vector3 targetDir)
        {
            // The y of the cross product gives the side. For forward (0,0,1) and a target at
            // (1,0,0) it is 1, which picks ShootSideR. Because of rounding, targets within about
            // 30 degrees of straight ahead or straight behind play Shoot_Frontal. A target 45
            // degrees to the right gives 0.71, which rounds to 1.
            Vector3 cross = Vector3.Cross(transform.forward, targetDir.normalized);

            if(Mathf.RoundToInt(cross.y) > 0)
            {
                animation.CrossFade("ShootSideR", defaultBlendTime, PlayMode.StopSameLayer);
            }
            else if(Mathf.RoundToInt(cross.y) < 0)
            {
                animation.CrossFade("ShootSideL", defaultBlendTime, PlayMode.StopSameLayer);
            }
            else
            {
                animation.CrossFade("Shoot_Frontal", defaultBlendTime, PlayMode.StopSameLayer);
            }

			animation.CrossFadeQueued("Units_idle");
        }

        public void Hit()
        {
        }

        public virtual void Death()
        {
            // Random.Range with ints excludes 2, so one of the first two explosion effects is
            // used. It is destroyed after its longest particle lifetime.
            GameObject explosion = Instantiate(Effects.Instance.explosionEffects[Random.Range(0,2)], transform.position, Quaternion.identity) as GameObject;
            Destroy(explosion, Utils.GetMaxParticleLifeTime(explosion.transform));
        }

		public void GotPowerup()
		{
			animation.CrossFade("got_powerup", defaultBlendTime, PlayMode.StopSameLayer);
			// CompleteOthers makes passive_idle start only after the power-up clip ends.
			animation.CrossFadeQueued("passive_idle", defaultBlendTime, QueueMode.CompleteOthers);
		}

        public virtual void PlayActiveIdle()
        {
        }

        public void Respawn()
        {
            animation.Play("respawn", PlayMode.StopSameLayer);
            animation.CrossFadeQueued("Units_idle", 0.2f);
        }

        public virtual void PlayIdle()
        {
            animation.Play("Units_idle", PlayMode.StopSameLayer);
        }

		public virtual void StopAll()
		{
			animation.Stop();
		}

		private void ResetActiveIdle()
		{
		}

		protected virtual void SetRandomIdleStartTime()
		{
			// Sets the idle clip's time to a random value between minus and plus its length, so
			// units do not share the same idle phase.
			var value = animation["Units_idle"].length;
			animation["Units_idle"].time = Random.Range(-value, value);
		}

		public virtual void StartActiveIdleCount()
		{
		}

        public virtual void StartActiveIdleCount(bool state) 
        {
        }
	}
}
