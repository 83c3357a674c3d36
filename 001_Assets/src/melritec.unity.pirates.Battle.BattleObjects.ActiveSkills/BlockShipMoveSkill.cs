/*
 * Base for skills that stop an enemy ship from moving: CanUse admits only enemy ships, and
 * ShowEffect sets both the ship's move radius and its remaining move radius to zero.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public abstract class BlockShipMoveSkill : ActiveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            return base.CanUse(sender, target) && target.ObjectType == ObjectTypes.Ship && sender.ItsEnemy(target.GetPlayer());
        }

        public override void ShowEffect(BattleObject target, ISFSObject data)
        {
            // The cast relies on the Ship restriction in CanUse.
            Ship ship = (Ship)target;
            ship.SetMoveRadius(0);
            ship.SetMoveRadiusLeft(0);
        }
    }
}
