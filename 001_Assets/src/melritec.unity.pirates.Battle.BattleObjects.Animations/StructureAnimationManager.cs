/*
 * Buildings that neither idle nor react to hits and only animate when they are destroyed.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class StructureAnimationManager : AnimationManager
    {
        public override void Idle()
        {
        }

        public override void Hit(Vector3 shootPos)
        {
        }

        public override void Destroy()
        {
            // The base Destroy runs first, and then the collapse clip plays.
            base.Destroy();
            animation.Play("Building destroy");
        }
    }

}
