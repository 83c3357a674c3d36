/*
 * A shoot-blocking effect. On removal it first restores the shoot radius through the base class,
 * then destroys its visual object at once.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class BreakCannonsEffect : BlockShipShootEffect
	{
		public BreakCannonsEffect(GameObject effect) : base(effect) {}
		 
		public override void RemoveEffect(BattleObject target, ISFSObject data)
		{
			base.RemoveEffect (target, data);
			Object.Destroy(m_Effect);
		}
	}
}
