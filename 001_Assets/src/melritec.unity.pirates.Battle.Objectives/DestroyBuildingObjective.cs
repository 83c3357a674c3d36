using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.Battle.Objectives
{
    public class DestroyBuildingObjective : EnemyTargetsObjective
    {
        public DestroyBuildingObjective(BattleMission battle, BattlePlayer player) : base(battle, player, MissionObjectiveTypes.DestroyBuilding)
        {
        }

        protected override bool IsTarget(BattleObject obj)
        {
            return obj.ObjectType == ObjectTypes.Structure;
        }
    }
}
