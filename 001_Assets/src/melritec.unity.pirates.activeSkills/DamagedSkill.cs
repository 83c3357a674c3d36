/*
 * Harmful skill that deals the damage the server returned. GetCast restarts the cooldown and
 * applies the damage immediately.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.activeSkills {
	public class DamagedSkill : BaseActiveSkill {
		protected int m_Damage;
		public DamagedSkill(ActiveSkillType skillType, Faction castFaction) : base(skillType, castFaction, false) {
			m_Damage = 0;
		}
		public override bool GetCast(BaseObject target) {
			if (base.GetCast(target)) {
				TakeDamage(target);
				return true;
			}
			return false;
		}

		protected override void UseActiveSkillReciveHandler(SFSObject data) {
			// Set before the base clears the request flag, so waiting coroutines see it.
			m_Damage = data.GetInt("value");
			base.UseActiveSkillReciveHandler(data);
		}

		protected void TakeDamage(BaseObject target) {
			// The pop-up is capped at current health: 50 damage to a unit with 30 left shows -30,
			// while the full 50 is passed on.
			target.ShowPopUpText(string.Format("-{0}", Mathf.Min(m_Damage, target.CurHealth)), Color.red);
			target.TakeDamage(m_Damage);
		}
	}
}
