/*
 * Animation controller whose idle, hit and debris steps do nothing, so only destroy and stop come
 * from AnimationManager.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class BigBombAnimationManager : AnimationManager
    {
        public override void Idle()
        {
            
        }

        public override void Hit(Vector3 shootPos)
        {
            
        }

        public override void ShowDebris(Vector3 pos, bool playAnim)
        {
            
        }
    }
}
