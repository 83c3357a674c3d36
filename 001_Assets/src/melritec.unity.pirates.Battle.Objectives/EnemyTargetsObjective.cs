using System.Collections.Generic;
using System.Linq;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.Objectives
{
    // Succeeds when every enemy target is destroyed; can't be completed once all the player's ships are sunk.
    public abstract class EnemyTargetsObjective : BattleObjective
    {
        protected List<BattleObject> m_Targets = new List<BattleObject>();

        private MissionObjectiveTypes m_Type;
        private bool m_Done;

        protected EnemyTargetsObjective(BattleMission battle, BattlePlayer player, MissionObjectiveTypes type) : base(battle, player)
        {
            m_Type = type;
        }

        protected abstract bool IsTarget(BattleObject obj);

        public override void Initalize()
        {
            foreach (int playerID in m_Battle.GetPlayerIDs())
            {
                BattlePlayer other = m_Battle.GetPlayer(playerID);
                if (m_Player.ItsEnemy(other))
                    m_Targets.AddRange(other.GetObjects().Values.Where(IsTarget));
            }
            foreach (BattleObject target in m_Targets)
                target.OnDestroy += Target_OnDestroy;
            foreach (Ship ship in m_Player.GetShips().Values)
                ship.OnDestroy += OwnShip_OnDestroy;
        }

        protected virtual void Target_OnDestroy(BattleObject sender)
        {
            if (m_Targets.All(target => target.IsDestroyed()))
                Finish(MissionObjectiveStatus.Succeeded);
        }

        private void OwnShip_OnDestroy(BattleObject sender)
        {
            if (m_Player.GetShips().Values.All(ship => ship.IsDestroyed()))
                Finish(MissionObjectiveStatus.CantComplete);
        }

        private void Finish(MissionObjectiveStatus status)
        {
            if (!m_Done)
            {
                m_Done = true;
                SetStatus(m_Type, status);
            }
        }
    }
}
