/*
 * Strikes an enemy unit with lightning, applies the server's damage once the reply arrives, then
 * holds the animation flag for one more second.
 */
using System.Collections;
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class LightningSkill : DamagedSkill {
		public LightningSkill(Faction castFaction)
			: base(ActiveSkillType.Lightning, castFaction) {
		}
		public override bool GetCast(BaseObject target) {
			if (CanCast(target)) {
				RequestSkillData(target.Id);
				SetAnimationStart();
				GameObject prefab = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.LightningPrefab, target.transform.position, Quaternion.identity) as GameObject;
				GameObject.Destroy(prefab, Utils.GetMaxParticleLifeTime(prefab.transform));
				// Hosted on the effects library, so the coroutine keeps running if the target
				// object is destroyed or disabled.
				ActiveSkillEffectsLibrary.Instance.StartCoroutine(WaitCast(1f, target));
				return true;
			}
			return false;
		}

		private IEnumerator WaitCast(float delay, BaseObject target) {
			while (m_RequestSended) {
				yield return null;
			}
			// DamagedSkill.GetCast restarts the cooldown and applies the damage.
			base.GetCast(target);
			yield return new WaitForSeconds(delay);
			SetAnimationEnd();
		}
	}
}
