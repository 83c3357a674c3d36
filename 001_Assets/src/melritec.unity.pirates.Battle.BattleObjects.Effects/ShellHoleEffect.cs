/*
 * Extends round damage. After the base damage is applied, each trigger spawns the HitPrefab from
 * the effect's ShellHoleHit component at the target's position. The spawned object is parented to
 * the target and destroyed after its longest particle lifetime.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class ShellHoleEffect : RoundDamageEffect
	{
		public ShellHoleEffect(GameObject effectObj) : base(effectObj) {}

		public override void DoAction(BattleObject target, ISFSObject data)
		{
			base.DoAction(target, data);
			ShellHoleHit shellHoleHit = m_Effect.GetComponent<ShellHoleHit>();
			GameObject shellHole = Object.Instantiate(shellHoleHit.HitPrefab, target.transform.position, shellHoleHit.HitPrefab.transform.rotation) as GameObject;
			Object.Destroy(shellHole, Utils.GetMaxParticleLifeTime(shellHole.transform));
			shellHole.transform.parent = target.transform;
		}
			
	}
}
