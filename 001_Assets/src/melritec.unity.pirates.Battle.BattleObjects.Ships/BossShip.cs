/*
 * A boss ship built from a short argument list. The base Init gets type Ship with the objective
 * flag true. Name, type, damage and both radii are then written straight into the inherited
 * fields.
 */
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class BossShip : ShootShipAnim
	{
		public BossShip() {}

		public void Init(int id, Point mapPos, int level, 
			int health, int currentHealth, int expForDestroy, string shipName, ShipTypes bossShipType, 
			int moveRadius, int shootRadius, int damage)
		{
			Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, true);
			m_ShipName		= shipName;
			m_ShipType		= bossShipType;
			m_Damage		= damage;
			m_MoveRadius	= moveRadius;
			m_ShootRadius	= shootRadius;
		}
	}
}
