/*
 * A shoot-blocking effect. On removal it restores the shoot radius and stops the child particle
 * system. It destroys the object after one particle start lifetime so particles already emitted
 * can finish.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class WetPowderSkillEffect : BlockShipShootEffect
	{
		public WetPowderSkillEffect(GameObject effect) : base(effect) {}

		public override void RemoveEffect(BattleObject target, ISFSObject data)
		{
			base.RemoveEffect(target, data);
			ParticleSystem particalSystem = m_Effect.GetComponentInChildren<ParticleSystem>();
			particalSystem.Stop();
			Object.Destroy(m_Effect, particalSystem.startLifetime);
		}
	}
}
