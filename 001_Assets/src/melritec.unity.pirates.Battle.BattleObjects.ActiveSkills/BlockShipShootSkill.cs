/*
 * Base for skills that stop an enemy ship from shooting. Heal ships and ships already carrying the
 * Poison effect are rejected, and ShowEffect sets the ship's shoot radius and its remaining shoot
 * radius to zero.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public abstract class BlockShipShootSkill : ActiveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            return base.CanUse(sender, target)
                && target.ObjectType == ObjectTypes.Ship 
                && sender.ItsEnemy(target.GetPlayer())
                && !Shipyard.IsHealShip(((Ship)target).ShipType)
                && !target.HasEffect((int)LinearShipEffectTypes.Poison);
        }

        public override void ShowEffect(BattleObject target, ISFSObject data)
        {
            // The cast assumes the target is a ShootShip, which only CanUse's ship checks lead up
            // to.
            ShootShip ship = (ShootShip)target;
            ship.SetShootRadius(0);
            ship.SetShootRadiusLeft(0);
        }
    }
}
