using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.Battle.Objectives
{
    public class KillAllUnitsObjective : EnemyTargetsObjective
    {
        public KillAllUnitsObjective(BattleMission battle, BattlePlayer player) : base(battle, player, MissionObjectiveTypes.KillAllUnits)
        {
        }

        protected override bool IsTarget(BattleObject obj)
        {
            return obj.ObjectType == ObjectTypes.Ship;
        }
    }
}
