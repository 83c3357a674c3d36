/*
 * Freezes an enemy unit in place for the Freeze entry's SkillValue rounds. An iceberg effect rides
 * on the unit, floating up on cast and down when the move block ends.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.units;

namespace melritec.unity.pirates.activeSkills {
	public class FrezzeSkill : BlockUnitMoveSkill {
		private GameObject m_Effect;
		public FrezzeSkill(Faction castFaction)
			: base(ActiveSkillType.Freeze, GetActiveSkillParam(ActiveSkillType.Freeze).SkillValue, castFaction) {
		}
		public override bool GetCast(BaseObject target) {
			if (base.GetCast(target)) {
				Unit unit = target as Unit;
				// Assignment replaces any handler already set on the unit.
				unit.OnEndBlockMove = OnEndBlockMove;
				m_Effect = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.FreezePrefab, target.transform.position, Quaternion.identity) as GameObject;
				m_Effect.animation.Play("iceberg float up", PlayMode.StopAll);
				// Parented so the iceberg moves with the unit.
				m_Effect.transform.parent = unit.transform;
				SetAnimationStart();
				target.StartCoroutine(AnimationEndCoroutine(Utils.GetMaxParticleLifeTime(m_Effect.transform)));
				return true;
			}
			return false;
		}
		public override bool CanCast(BaseObject target) {
			return base.CanCast(target) && target.objType == ObjectType.Unit;
		}
		private bool OnEndBlockMove(object sender) {
			m_Effect.animation.Play("iceberg float down", PlayMode.StopAll);
			// Destroyed once the float-down clip has finished.
			GameObject.Destroy(m_Effect, m_Effect.animation["iceberg float down"].length);
			return true;
		}
	}
}
