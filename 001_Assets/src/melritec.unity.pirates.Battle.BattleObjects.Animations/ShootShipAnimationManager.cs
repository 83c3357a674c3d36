/*
 * Adds shooting to the ship animations. Shoot picks a broadside or frontal clip from which side
 * the target lies on, then queues idle. BulletHit spawns impact effects, but throttles them so
 * that a new one appears only after the previous one's particles have expired.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class ShootShipAnimationManager : ShipAnimationManager
    {
        public GameObject HitPrefab;

        /// <summary>
        /// Holds the Time.time at which the last hit effect ends, not a duration. It starts at 0,
        /// so the first hit always spawns.
        /// </summary>
        float m_HitAnimDuration;

        public virtual void Shoot(Vector3 targetDir)
        {
            
            // For level vectors, cross.y is the sine of the angle from the bow to the target,
            // positive to the right. A target 45° to starboard gives about 0.71, which rounds to 1
            // and plays ShootSideR. Anything within about 30° of the bow or stern rounds to 0 and
            // plays Shoot_Frontal.
            Vector3 cross = Vector3.Cross(transform.forward, targetDir.normalized);

            if (Mathf.RoundToInt(cross.y) > 0)
            {
                animation.CrossFade("ShootSideR", defaultBlendTime, PlayMode.StopAll);
            }
            else if (Mathf.RoundToInt(cross.y) < 0)
            {
                animation.CrossFade("ShootSideL", defaultBlendTime, PlayMode.StopAll);
            }
            else
            {
                animation.CrossFade("Shoot_Frontal", defaultBlendTime, PlayMode.StopAll);
            }
            
            animation.CrossFadeQueued("Units_idle");
        }

        public virtual void BulletHit(Vector3 targetPos)
        {
            if (Time.time >= m_HitAnimDuration)
            {
                var go = Instantiate(HitPrefab, targetPos, Quaternion.identity) as GameObject;
                var time = Utils.GetMaxParticleLifeTime(go.transform);
                Destroy(go, time);
                m_HitAnimDuration = Time.time + time;
            }
        }
    }
}
