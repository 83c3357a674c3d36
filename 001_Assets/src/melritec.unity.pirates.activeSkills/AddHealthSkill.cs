/*
 * Base for skills that restore health to damaged units of the caster's own faction, keeping the
 * amount the server returns for each cast.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class AddHealthSkill : BaseActiveSkill {
		protected int m_RepairCount;
		public AddHealthSkill(ActiveSkillType skillType, Faction castFaction)
			: base(skillType, castFaction, true) {
			m_RepairCount = 0;
		}

		public override bool CanCast(BaseObject target) {
			return target.factionId == CastFaction &&
				!target.IsDead &&
				target.objType == ObjectType.Unit &&
				target.CurHealth < target.health;
		}

		protected override void UseActiveSkillReciveHandler(SFSObject data) {
			// Stored before the base clears the request flag, so coroutines polling that flag read
			// the new amount.
			m_RepairCount = data.GetInt("value");
			base.UseActiveSkillReciveHandler(data);
		}
	}
}
