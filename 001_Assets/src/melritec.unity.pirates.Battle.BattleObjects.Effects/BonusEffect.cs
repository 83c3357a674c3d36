/*
 * Abstract base for effects that carry an integer bonus, which BonusValue reads and SetValue
 * overwrites at any time. Subclasses decide what triggering and removal do.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public abstract class BonusEffect : IObjectEffect
	{
		private int m_Value;

		public BonusEffect(int value)
		{
			m_Value = value;
		}

		public int BonusValue 
		{
			get 
			{
				return m_Value;
			}
		}

		public void SetValue(int newValue)
		{
			m_Value = newValue;
		}

		#region IObectEffecta implementation

		public abstract void DoAction(BattleObject target, ISFSObject data);

		public abstract void RemoveEffect(BattleObject target, ISFSObject data);

		#endregion
	}
}
