/*
 * Triggering this does nothing. Removing it restores a shooting ship's shoot radius from its
 * gunpowder upgrade level and refills the remaining shoot radius.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class BlockShipShootEffect : IObjectEffect
	{
		protected GameObject m_Effect;
		public BlockShipShootEffect(GameObject effect)
		{
			m_Effect = effect;
		}

		public void DoAction(BattleObject target, ISFSObject data)
		{
		}

		public virtual void RemoveEffect(BattleObject target, ISFSObject data)
		{
			ShootShip ship = target as ShootShip;
			ship.SetShootRadius(ShipUpgrater.GetUpgrade(ship.ShipType, UpgradeTypes.GunPowder, ship.GunPowderLevel).Value);
			// Runs after SetShootRadius so the refill reads the restored radius.
			ship.SetShootRadiusLeft(ship.ShootRadius);
		}
	}
}
