/*
 * Triggering this does nothing. Removing it restores a ship's move radius from its sail upgrade
 * level and refills the remaining move radius.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class BlockShipMoveEffect : IObjectEffect
	{
		protected GameObject m_Effect;

		public BlockShipMoveEffect(GameObject effect)
		{
			m_Effect = effect;
		}

		public void DoAction(BattleObject target, ISFSObject data)
		{
		}

		public virtual void RemoveEffect(BattleObject target, ISFSObject data)
		{
			Ship ship = target as Ship;
			ship.SetMoveRadius(ShipUpgrater.GetUpgrade(ship.ShipType, UpgradeTypes.Sail, ship.SailLevel).Value);
			// Runs after SetMoveRadius so the refill reads the restored radius.
			ship.SetMoveRadiusLeft(ship.MoveRadius);
		}
	}
}
