/*
 * Heals a damaged unit of the caster's faction by the amount the server returns, then keeps the
 * animation flag set for two more seconds.
 */
using melritec.unity.pirates.units;
using System.Collections;
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class HealingSkill : AddHealthSkill {
		public HealingSkill(Faction castFaction)
			: base(ActiveSkillType.Healing, castFaction) {
		}
		public override bool GetCast(BaseObject target) {
			// Goes through BaseActiveSkill.GetCast, so the cooldown starts before the reply
			// arrives.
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
			// Runs only after the reply has set m_RepairCount.
			RepairUnit.GetHeal(target as Unit, m_RepairCount);
			yield return new WaitForSeconds(delay);
			SetAnimationEnd();
		}
	}
}
