/*
 * A buoy that sways in place and does nothing on a hit; ShowDebris is empty, so it leaves no
 * debris.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class SmallBombBuoyAnimationManager : AnimationManager
    {
        public override void Idle()
        {
            animation.Play("palm tree sway");            
        }

        public override void Hit(Vector3 shootPos)
        {            
        }

        public override void ShowDebris(Vector3 pos, bool playAnim)
        {            
        }
    }
}
