/*
 * A boss healer that uses the short object Init with the objective always required. It sets its
 * name, type, move radius and heal amount directly. It skips Support.Init, so no HealPower upgrade
 * is applied and m_HealPowerLevel stays 0.
 */
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Bonuses;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    public class SupportBossShip : Support
    {
        public void Init(int id, Point mapPos, int level, int health, int currentHealth, int expForDestroy,
            string shipName, ShipTypes shipType, int moveRadius, int addHp)
        {
            Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, true);
            m_ShipName = shipName;
            m_ShipType = shipType;
            m_MoveRadius = moveRadius;
            m_AddHP = addHp;
        }
    }
}
