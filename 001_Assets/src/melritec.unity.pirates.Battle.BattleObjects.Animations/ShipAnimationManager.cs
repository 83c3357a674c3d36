/*
 * Drives the visual life of a ship through its legacy Animation component: idle, hit reactions,
 * moving, placement, sinking and respawn. Awake caches the idle water particle system from
 * ShadowObj and starts with the shadow and trail off; Idle, Respawn and PlayPlaced turn the shadow
 * back on. Destroy hands the sinking over to a ShipDestroy component, whose OnTimeElapsed callback
 * drops debris, stops everything and parks the ship at Constants.sOutOfScreen. Respawn removes
 * that debris and any leftover ShipDestroy, so it must follow Destroy for a ship to come back.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class ShipAnimationManager : AnimationManager
    {        
        public ShipTrailGenerator TrailGenerator;
        public GameObject ShadowObj;
        public GameObject PlacePrefab;

        protected GameObject m_DebrisObj;

        private ParticleSystem m_IdleWaterEffect;
        /// <summary>
        /// Cross-fade time in seconds shared by every transition here and by the subclasses.
        /// </summary>
        protected float defaultBlendTime = 0.3f;
        
        protected override void Awake()
        {
            base.Awake();

            // ShadowObj must carry a ParticleSystem, because StartMove and StopMove use this
            // reference without a null check.
            m_IdleWaterEffect = ShadowObj.GetComponent<ParticleSystem>();

            ShadowObj.SetActive(false);
            TrailGenerator.enabled = false;
        }        

        public override void Idle()
        {            
            ShadowObj.SetActive(true);
            animation.Play("Units_idle", PlayMode.StopAll);
        }

        public override void Hit(Vector3 shootPos)
        {
            // The shot direction runs from the shooter to the ship. It is flattened to the water
            // plane and then turned into the ship's local frame, so the larger of its local z and
            // x parts picks the hit side.
            Vector3 shootDir = (transform.position - shootPos);
            float shootDistance = shootDir.magnitude;
            shootDir.y = 0;
            shootDir.Normalize();
            shootDir = transform.InverseTransformDirection(shootDir);

            string animName = "Units_hit_";
            if( Mathf.Abs(shootDir.z) > Mathf.Abs(shootDir.x) )
            {
                // If the shooter is directly behind the ship, the local direction is (0,0,1), so
                // "Units_hit_back" plays. When |z| equals |x|, the side branch wins. A zero
                // direction with x = 0 gives "right".
                if(shootDir.z > 0)
                    animName += "back";
                else
                    animName += "forward";
            }
            else
            {
                if(shootDir.x > 0)
                    animName += "left";
                else
                    animName += "right";
            }

            animation.CrossFade(animName, defaultBlendTime);
            // Queues a return to idle after the hit clip ends.
            animation.CrossFadeQueued("Units_idle", defaultBlendTime);
        }

        public override void StopAll()
        {
            base.StopAll();                  

            ShadowObj.SetActive(false);
            TrailGenerator.enabled = false;
        }
                
        public override void Destroy()
        {
            ShadowObj.SetActive(false);
            // Turns off trail emission but leaves the generator enabled; StopAll disables it once
            // the sinking ends.
            TrailGenerator.Emit = false;
            base.Destroy();
            ShipDestroy shipDrown = gameObject.AddComponent<ShipDestroy>();
            shipDrown.Init(0.35f);
            shipDrown.OnTimeElapsed += ShipDrowned_OnTimeElapsed;
        }

        void ShipDrowned_OnTimeElapsed(ShipDestroy sender)
        {            
            ShowDebris(sender.StartPosition, true);
            StopAll();
            Destroy(sender);            
            // Moves the ship off screen rather than destroying it, so Respawn can reuse the same
            // object.
            transform.position = Constants.sOutOfScreen;
        }
                
        public override void ShowDebris(Vector3 pos, bool playAnim)
        {
            m_DebrisObj = Instantiate(DebrisPrefab, pos, Quaternion.identity) as GameObject;
            m_DebrisObj.GetComponent<Animation>().CrossFadeQueued("Debris_idle");

            if (!playAnim)
            {
                // When playAnim is false, the debrisFloat state jumps to its end, so the debris
                // shows already settled.
                m_DebrisObj.GetComponent<Animation>()["debrisFloat"].time = m_DebrisObj.GetComponent<Animation>()["debrisFloat"].length;
            }
        }

        public void Respawn()
        {
            if (m_DebrisObj != null)
            {
                Destroy(m_DebrisObj);
            }

            ShipDestroy shipDestroyComp = GetComponent<ShipDestroy>();
            if (shipDestroyComp != null)
            {
                Destroy(shipDestroyComp);
            }
            
            ShadowObj.SetActive(true);
            animation.Play("respawn", PlayMode.StopAll);
            animation.CrossFadeQueued("Units_idle", defaultBlendTime);
        }

        public virtual void StartMove()
        {
            // Turning looping off lets the current water cycle finish without restarting while the
            // ship moves. StopMove turns looping back on and replays it, but leaves the trail
            // enabled.
            m_IdleWaterEffect.loop = false;
            TrailGenerator.enabled = true;            
            animation.CrossFade("Units_move", defaultBlendTime);            
        }

        public virtual void StopMove()
        {
            m_IdleWaterEffect.loop = true;
            m_IdleWaterEffect.Play();
            animation.CrossFade("Units_idle", defaultBlendTime);            
        }

        public virtual void PlayPlaced()
        {
            ShadowObj.SetActive(true);
            animation.Play("Spawn");            
            var go = Instantiate(PlacePrefab, transform.position, Quaternion.identity) as GameObject;
            // The placement effect lives only as long as its longest particle lifetime.
            Destroy(go, Utils.GetMaxParticleLifeTime(go.transform));
            animation.CrossFadeQueued("Units_idle", defaultBlendTime);
        }
    }
}
