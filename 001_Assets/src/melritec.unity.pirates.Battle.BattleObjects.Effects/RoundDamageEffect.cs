/*
 * Holds a visual effect object. Each trigger passes the data's damageData sub-object to the
 * target's TakeDamage, and removal destroys the visual object.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class RoundDamageEffect : IObjectEffect
	{
		protected GameObject m_Effect;
		public RoundDamageEffect(GameObject effectObj)
		{
			m_Effect = effectObj;
		}

		public virtual void DoAction(BattleObject target, ISFSObject data)
		{
			ISFSObject damageData = data.GetSFSObject("damageData");
			target.TakeDamage(damageData);
		}

		public void RemoveEffect(BattleObject target, ISFSObject data)
		{
			Object.Destroy(m_Effect);
		}
	}
}
