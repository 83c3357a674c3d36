/*
 * A ship debris object built on Ship that keeps only an id, map position, level, type and name,
 * and returns the animation manager assigned in the inspector.
 */
using UnityEngine;

using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Island
{
	public class ShipDebris : Ship
	{
		public ShipAnimationManager AnimManager;

		public void Init(int id, Point mapPt, ShipTypes shipType, string shipName, int level)
		{
			// Zeros and false fill the remaining base Init parameters.
			Init (id, ObjectTypes.Ship, mapPt, level, 0, 0, 0, false);
			m_ShipType = shipType;
			m_ShipName = shipName;
		}

		public override ShipAnimationManager GetShipAnimManager ()
		{
			return AnimManager;
		}
	}
}
