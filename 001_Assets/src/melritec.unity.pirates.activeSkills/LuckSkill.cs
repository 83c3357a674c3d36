/*
 * Grants extra shots to a live unit of the caster's faction. The number of shots comes from the
 * Luck entry's SkillValue.
 */
using melritec.unity.pirates.units;
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class LuckSkill : BaseActiveSkill {
		public int ShootCount = 1;
		public LuckSkill(Faction castFaction)
			: base(ActiveSkillType.Luck, castFaction, true) {
			ShootCount = GetActiveSkillParam(ActiveSkillType.Luck).SkillValue;
		}

		public override bool GetCast(BaseObject target) {
			if (base.GetCast(target)) {
				Unit unit = target as Unit;
				// Takes effect immediately, with no server request.
				unit.AddShootCount(ShootCount);
				GameObject effect = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.LuckPrefab, target.transform.position, Quaternion.identity) as GameObject;
				GameObject.Destroy(effect, Utils.GetMaxParticleLifeTime(effect.transform));
				SetAnimationStart();
				// The animation flag stays set for a fixed 2 s, independent of the particle
				// lifetime.
				target.StartCoroutine(AnimationEndCoroutine(2f));
				return true;
			}
			return false;
		}

		public override bool CanCast(BaseObject target) {
			// Unlike AddHealthSkill there is no health check, so any live unit of the caster's
			// faction qualifies.
			return target.factionId == CastFaction && !target.IsDead && target.objType == ObjectType.Unit;
		}
	}
}
