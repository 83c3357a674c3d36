/*
 * Small bomb that fixes its structure type and ties its own animation manager to the bomb's
 * lifecycle. It plays the idle animation while visible and stops all animations while hidden. On
 * destruction the destroy animation starts before the base destruction moves the bomb off screen.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Structures
{
    public class SmallBomb : Bomb
    {
        public SmallBombBuoyAnimationManager AnimManager;

        public void Init(int id, Point mapPt, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq)
        {
            Init(id, StructureTypes.SmallBomb, mapPt, level, health, currentHealth, expForDestroy, false);
        }

        public override void SetVisible(bool state)
        {
            if (state)
                AnimManager.Idle();
            else
                AnimManager.StopAll();
            base.SetVisible(state);
        }

        protected override void DestroyTarget()
        {
            // Started before base.DestroyTarget, which moves the object to Constants.sOutOfScreen.
            AnimManager.Destroy();
            base.DestroyTarget();
        }

        public override AnimationManager GetAnimationManager()
        {
            return AnimManager;
        }
    }
}
