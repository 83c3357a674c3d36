/*
 * A stateless IObjectEffect. Both triggering and removing it leave the target and the data
 * untouched.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class ResurrectionSkillEffect : IObjectEffect
	{
		public ResurrectionSkillEffect () {}

		#region IObjectEffect implementation

		public void DoAction(BattleObject target, ISFSObject data)
		{
		}

		public void RemoveEffect(BattleObject target, ISFSObject data)
		{
		}

		#endregion
	}
}
