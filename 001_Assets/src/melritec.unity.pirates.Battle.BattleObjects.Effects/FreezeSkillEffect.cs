/*
 * A move-blocking effect. On removal it restores the move radius, plays the iceberg float down
 * clip, and destroys the visual object once that clip's length has passed.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class FreezeSkillEffect : BlockShipMoveEffect
	{
		public FreezeSkillEffect(GameObject effect) : base(effect) {}

		public override void RemoveEffect(BattleObject target, ISFSObject data)
		{
			base.RemoveEffect(target, data);
			m_Effect.GetComponent<Animation>().Play("iceberg float down", PlayMode.StopAll);
			Object.Destroy(m_Effect, m_Effect.GetComponent<Animation>()["iceberg float down"].length);
		}
	}
}
