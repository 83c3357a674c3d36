using System.Collections.Generic;
using System.Linq;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.Objectives
{
    // Fails when one of the player's ships is sunk; succeeds when the enemy has nothing left while all of them are afloat.
    public class SaveAllUnitsObjective : BattleObjective
    {
        private List<BattlePlayer> m_Enemies = new List<BattlePlayer>();
        private bool m_Done;

        public SaveAllUnitsObjective(BattleMission battle, BattlePlayer player) : base(battle, player)
        {
        }

        public override void Initalize()
        {
            foreach (int playerID in m_Battle.GetPlayerIDs())
            {
                BattlePlayer other = m_Battle.GetPlayer(playerID);
                if (m_Player.ItsEnemy(other))
                {
                    m_Enemies.Add(other);
                    foreach (BattleObject obj in other.GetObjects().Values)
                        obj.OnDestroy += EnemyObject_OnDestroy;
                }
            }
            foreach (Ship ship in m_Player.GetShips().Values)
                ship.OnDestroy += OwnShip_OnDestroy;
        }

        private void EnemyObject_OnDestroy(BattleObject sender)
        {
            if (!m_Done && m_Enemies.All(enemy => !enemy.IsAnyObjectAlive()))
            {
                m_Done = true;
                SetStatus(MissionObjectiveTypes.SaveAllUnits, MissionObjectiveStatus.Succeeded);
            }
        }

        private void OwnShip_OnDestroy(BattleObject sender)
        {
            if (!m_Done)
            {
                m_Done = true;
                SetStatus(MissionObjectiveTypes.SaveAllUnits, MissionObjectiveStatus.Failed);
            }
        }
    }
}
