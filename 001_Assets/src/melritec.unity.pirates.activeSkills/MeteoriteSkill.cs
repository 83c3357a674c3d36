/*
 * Drops a meteorite on an enemy unit. Damage lands when the cast animation has finished and the
 * server reply is in, then the contact effect plays until the animation ends.
 */
using System.Collections;
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class MeteoriteSkill : DamagedSkill {
		public MeteoriteSkill(Faction castFaction)
			: base(ActiveSkillType.Meteorite, castFaction) {
		}
		public override bool GetCast(BaseObject target) {
			if (CanCast(target)) {
				RequestSkillData(target.Id);
				GameObject prefab = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.MeteoriteCastPrefab,
					target.transform.position,
					Quaternion.identity) as GameObject;
				float flyTime = prefab.animation.clip.length;
				// With a 1.5 s clip and a 2 s particle lifetime, damage lands at 1.5 s and the
				// animation ends at 3.5 s.
				float totalTime = flyTime + Utils.GetMaxParticleLifeTime(prefab.transform);
				SetAnimationStart();
				// Hosted on the effects library rather than the target, so the coroutine outlives
				// the target object.
				ActiveSkillEffectsLibrary.Instance.StartCoroutine(WaitCastFly(target, totalTime, flyTime, prefab));
				return true;
			}
			return false;
		}

		private IEnumerator WaitCastFly(BaseObject target, float totalTime, float waitSec, GameObject shootEffect) {
			yield return new WaitForSeconds(waitSec);

			while (m_RequestSended) {
				yield return null;
			}

			base.GetCast(target);
			GameObject blowEffect = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.MeteoriteContactPrefab,
				target.transform.position,
				Quaternion.identity) as GameObject;
			GameObject.Destroy(blowEffect, Utils.GetMaxParticleLifeTime(blowEffect.transform));

			// Waits only the particle part of totalTime; any time spent waiting for the reply adds
			// to the total.
			yield return new WaitForSeconds(totalTime - waitSec);
			SetAnimationEnd();
			GameObject.Destroy(shootEffect);
		}
	}
}
