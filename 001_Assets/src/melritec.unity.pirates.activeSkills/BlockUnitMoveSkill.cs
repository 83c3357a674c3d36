/*
 * Harmful skill that stops an enemy unit from moving for a set number of rounds. It can be cast
 * only on a live enemy unit that is not already move-blocked.
 */
using melritec.unity.pirates.units;

namespace melritec.unity.pirates.activeSkills {
	public class BlockUnitMoveSkill : BaseActiveSkill {
		public int MoveBlockRound = 1;
		public BlockUnitMoveSkill(ActiveSkillType skillType, int roundDuration, Faction castFaction)
			: base(skillType, castFaction, false) {
			MoveBlockRound = roundDuration;
		}
		public override bool GetCast(BaseObject target) {
			if (base.GetCast(target)) {
				Unit unit = target as Unit;
				// The counter is one more than the duration, so a duration of 2 stores 3. The cast
				// relies on CanCast having required ObjectType.Unit.
				unit.blockMoveRoundCount = MoveBlockRound + 1; //Instant cast
				return true;
			}
			return false;
		}
		public override bool CanCast(BaseObject target) {
			if (base.CanCast(target) && target.objType == ObjectType.Unit) {
				Unit unit = target as Unit;
				return !unit.isMoveBlock;
			}
			return false;
		}
	}
}
