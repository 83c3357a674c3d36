/*
 * A ship with its own miss handling. When the damage data holds a miss key, the base damage is
 * skipped and a red Miss popup is shown; otherwise damage goes through the base class.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class BlackPearl : ShootShipAnim
	{
		public BlackPearl() {}
		public void Init(int id, Point mapPos, int level, 
			int health, int currentHealth, int expForDestroy, bool objectiveReq, string shipName, ShipTypes shipType, 
			int exp, int bodyLevel, int sailLevel, int moveRadius, int cannonsLevel, int gunPowderLevel, 
			int shootRadius, int damage,
			int sailColor, int sailDecal, int sailDecalColor)
		{
			Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, shipType, 
				exp, bodyLevel, sailLevel, moveRadius, cannonsLevel, gunPowderLevel, shootRadius, damage,
				sailColor, sailDecal, sailDecalColor);
		}

		public override void TakeDamage(ISFSObject damageData)
		{
			if (damageData.ContainsKey("miss"))
			{
				// The popup rises from 2.5 to 8 units above the ship while growing from half to
				// full scale.
				PopUpTextManager.Instance.Show(transform.position + Vector3.up * 2.5f, transform.position + Vector3.up * 8, Vector3.one * 0.5f, Vector3.one, "Miss" , Color.red);
			}
			else
			{
				base.TakeDamage(damageData);
			}
		}
	}
}
