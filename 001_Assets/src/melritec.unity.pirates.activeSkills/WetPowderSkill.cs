/*
 * Stops an enemy unit from shooting for the WetPowder entry's SkillValue rounds. A cast effect and
 * a lingering smoke effect are attached to the unit. The animation flag clears with the cast
 * effect's particles, and the smoke goes when the shoot block ends.
 */
using melritec.unity.pirates.units;
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class WetPowderSkill : BlockUnitShootSkill {
		private GameObject m_IdleEffect;
		public WetPowderSkill(Faction castFaction)
			: base(ActiveSkillType.WetPowder, GetActiveSkillParam(ActiveSkillType.WetPowder).SkillValue, castFaction) {
		}

		public override bool GetCast(BaseObject target) {
			if (base.GetCast(target)) {
				Unit unit = target as Unit;
				GameObject effect = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.WetPowderPrefab, target.transform.position, Quaternion.identity) as GameObject;
				// Parented so the effect moves with the unit.
				effect.transform.parent = target.transform;
				m_IdleEffect = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.WetPowderIdlePrefab, target.transform.position, Quaternion.identity) as GameObject;
				m_IdleEffect.transform.parent = target.transform;
				// Added with +=, leaving any other handlers on the unit in place.
				unit.OnEndBlockShoot += OnEndBlockShoot;
				SetAnimationStart();
				unit.StartCoroutine(AnimationEndCoroutine(Utils.GetMaxParticleLifeTime(effect.transform)));
				return true;
			}
			return false;
		}

		public override bool CanCast(BaseObject target) {
			return base.CanCast(target) && target.objType == ObjectType.Unit;
		}

		private bool OnEndBlockShoot(object sender) {
			ParticleSystem smoke = m_IdleEffect.GetComponentInChildren<ParticleSystem>();
			smoke.Stop();
			// Stopping emission first and delaying destruction by the particle lifetime lets the
			// puffs already emitted fade out.
			GameObject.Destroy(m_IdleEffect, smoke.startLifetime);
			return true;
		}
	}
}
