/*
 * A shooting ship with no extra behaviour; it returns the animation manager assigned to
 * AnimManager.
 */
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    public class ShootShipAnim : ShootShip
    {
        public ShootShipAnimationManager AnimManager;

        public override ShootShipAnimationManager GetShootAnimManager()
        {
            return AnimManager;
        }
    }
}
