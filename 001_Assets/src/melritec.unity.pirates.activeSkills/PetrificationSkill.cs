/*
 * Turns an enemy unit to stone so it cannot move for the Petrification entry's SkillValue rounds.
 * CanCast comes from BlockUnitMoveSkill. A stone effect follows the unit and floats down when the
 * block ends.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class PetrificationSkill : BlockUnitMoveSkill {
		private GameObject m_Effect;
		public PetrificationSkill(Faction castFaction)
			: base(ActiveSkillType.Petrification, GetActiveSkillParam(ActiveSkillType.Petrification).SkillValue, castFaction) {
		}

		public override bool GetCast(BaseObject target) {
			if (base.GetCast(target)) {
				Unit unit = target as Unit;
				m_Effect = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.PetrificationPrefab, target.transform.position, Quaternion.identity) as GameObject;
				m_Effect.transform.parent = unit.transform;
				// Added with +=, so other handlers on the unit remain.
				unit.OnEndBlockMove += OnEndBlockMove;
				SetAnimationStart();
				// The animation flag clears after the effect's longest particle lifetime.
				unit.StartCoroutine(AnimationEndCoroutine(Utils.GetMaxParticleLifeTime(m_Effect.transform)));
				return true;
			}
			return false;
		}

		private bool OnEndBlockMove(object sender) {
			m_Effect.animation.Play("petrify stone float down", PlayMode.StopAll);
			// Destroyed once the float-down clip has finished.
			GameObject.Destroy(m_Effect, m_Effect.animation["petrify stone float down"].length);
			return true;
		}
	}
}
