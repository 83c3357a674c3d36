/*
 * Restores health to a damaged unit of the caster's faction by the amount the server returns,
 * shows a pop-up and an effect, then holds the animation flag for 2 s.
 */
using System.Collections;
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class RecoverySkill : AddHealthSkill {
		public RecoverySkill(Faction castFaction)
			: base(ActiveSkillType.Recovery, castFaction) {
		}

		public override bool GetCast(BaseObject target) {
			if (base.GetCast(target)) {
				RequestSkillData(target.Id);
				SetAnimationStart();
				target.StartCoroutine(WaitCast(2f, target));
				return true;
			}
			return false;
		}

		private IEnumerator WaitCast(float delay, BaseObject target) {
			while (m_RequestSended) {
				yield return null;
			}
			var unit = target as Unit;
			// Shows only what fits: with health 100, current 80 and a repair of 30, it shows +20.
			unit.ShowPopUpText("+" + Mathf.Min(unit.health - unit.CurHealth, m_RepairCount), new Color(0f, 230f, 0f));
			unit.AddHP(m_RepairCount);
			// Only the player's faction has its health GUI refreshed.
			if (target.factionId == Faction.Player) {
				UnitViewController.Instance.UpdateGUIHealth();
			}
			GameObject effect = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.RecoveryPrefab, unit.transform.position, Quaternion.identity) as GameObject;
			GameObject.Destroy(effect, Utils.GetMaxParticleLifeTime(effect.transform));
			yield return new WaitForSeconds(delay);
			SetAnimationEnd();
		}
	}
}
