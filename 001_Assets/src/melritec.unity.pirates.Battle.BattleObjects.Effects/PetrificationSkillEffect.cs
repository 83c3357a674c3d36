/*
 * A move-blocking effect. On removal it restores the move radius, plays the petrify stone float
 * down clip, and destroys the visual object after that clip's length.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class PetrificationSkillEffect : BlockShipMoveEffect
	{
		public PetrificationSkillEffect(GameObject effect) : base(effect) {}

		public override void RemoveEffect(BattleObject target, ISFSObject data)
		{
			base.RemoveEffect(target, data);
			m_Effect.GetComponent<Animation>().Play("petrify stone float down", PlayMode.StopAll);
			Object.Destroy(m_Effect, m_Effect.GetComponent<Animation>()["petrify stone float down"].length);
		}
	}
}
