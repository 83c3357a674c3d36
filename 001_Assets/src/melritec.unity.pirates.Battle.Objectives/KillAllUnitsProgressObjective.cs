using System.Linq;
using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.Battle.Objectives
{
    // Also reports the share of enemy ships sunk.
    public class KillAllUnitsProgressObjective : EnemyTargetsObjective
    {
        public delegate void ProgressHandler(float progress);
        public event ProgressHandler OnProgressChanged;

        public KillAllUnitsProgressObjective(BattleMission battle, BattlePlayer player) : base(battle, player, MissionObjectiveTypes.KillAllUnitsProgress)
        {
        }

        protected override bool IsTarget(BattleObject obj)
        {
            return obj.ObjectType == ObjectTypes.Ship;
        }

        public override void Initalize()
        {
            base.Initalize();
            RaiseProgress();
        }

        protected override void Target_OnDestroy(BattleObject sender)
        {
            RaiseProgress();
            base.Target_OnDestroy(sender);
        }

        private void RaiseProgress()
        {
            if (OnProgressChanged != null && m_Targets.Count > 0)
                OnProgressChanged((float)m_Targets.Count(target => target.IsDestroyed()) / m_Targets.Count);
        }
    }
}
