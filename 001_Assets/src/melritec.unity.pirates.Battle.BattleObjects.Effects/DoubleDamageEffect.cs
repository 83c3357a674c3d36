/*
 * A bonus effect that does nothing when triggered. On removal it asks the target ship to drop its
 * DoubleDamage bonus; the amount stays in the base class.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class DoubleDamageEffect : BonusEffect
	{
		public DoubleDamageEffect(int bonusValue) : base(bonusValue) {}

		#region IObjectEffect implementation
		public override void DoAction(BattleObject target, ISFSObject data)
		{
		}

		public override void RemoveEffect(BattleObject target, ISFSObject data)
		{
			Ship ship = target as Ship;
			ship.RemoveBonusEffect(BonusTypes.DoubleDamage);
		}
		#endregion
	}
}
