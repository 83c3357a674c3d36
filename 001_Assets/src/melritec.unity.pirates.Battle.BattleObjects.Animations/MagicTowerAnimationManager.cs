/*
 * Tower animation driven through a separate BoneAnimation. Idle crossfades its light clip,
 * shooting doubles that clip's speed, and a bullet hit halves it again.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class MagicTowerAnimationManager : TowersAnimationManager
    {
        public Animation BoneAnimation;

        public override void Idle()
        {
            BoneAnimation.CrossFade("tower_light_idle");
        }

        public override void Shoot(Vector3 targetDir)
        {
            // Each Shoot needs a matching BulletHit. Speed 1 goes to 2 and back to 1, but two
            // Shoots before a hit leave it at 4.
            BoneAnimation.GetComponent<Animation>()["tower_light_idle"].speed *= 2;
        }

        public override void BulletHit(Vector3 targetPos)
        {
            BoneAnimation.GetComponent<Animation>()["tower_light_idle"].speed /= 2;
        }

        public override void StopAll()
        {
            base.StopAll();
            BoneAnimation.Stop();
        }
    }
}
