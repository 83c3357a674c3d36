/*
 * Applies an attack through the base ship logic, then replays any return fire carried in the same
 * attack data: each listed attacker shoots its listed target with its own attack payload. Each
 * distinct player who owns a returning attacker of object type Ship then loses one shot on every
 * non-healer ship, and a ship whose shots run out also loses its remaining shoot radius. For such
 * a player who is not the local one, the camera moves to this ship if its collider is out of view.
 */
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using melritec.unity.pirates.island;
using System.Collections.Generic;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class Assault : ShootShipAnim
	{
		public Assault() {}
		/// <summary>
		/// Forwards every setting to the base Init, with the object type fixed to Ship.
		/// </summary>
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
		protected override void GiveDamage(BattleObject target, ISFSObject attackData)
		{
			base.GiveDamage(target, attackData);
			// Each backshootData entry carries an attacker ID, a target ID and an attack object of
			// its own.
			if (attackData.ContainsKey("backshootData"))
			{
				BattleMission battlemission = GetPlayer().PlayerBattle;
				ISFSArray backShootDataArray = attackData.GetSFSArray("backshootData");
				// Holds distinct owner IDs so that each player is charged once. For example, two
				// returning ships of player 5 give {5}, so each of that player's ships loses one
				// shot, not two.
				HashSet<int> ids = new HashSet<int>();
				foreach(SFSObject backShootData in backShootDataArray)
				{
					int attackerId 	= backShootData.GetInt ("attackerID");
					int targetId 	= backShootData.GetInt ("targetID");
					// The cast requires every listed attacker to be a ShootShip.
					ShootShip attacker = (ShootShip)battlemission.GetBattleObject(attackerId);
					BattleObject attackingTarget = battlemission.GetBattleObject(targetId);
					BattlePlayer player = attacker.GetPlayer();
					if (!ids.Contains(player.ID) && attacker.ObjectType == ObjectTypes.Ship)
					{
						ids.Add(player.ID);
					}
					ISFSObject backShootAttackData = backShootData.GetSFSObject("attack");
					attacker.Shoot(attackingTarget, null, backShootAttackData);
				}
				foreach (int id in ids)
				{
					BattlePlayer player = battlemission.GetPlayer(id);
					Dictionary<int, Ship> playerShip = player.GetShips();
					foreach (Ship ship in playerShip.Values)
					{
						if (!Shipyard.IsHealShip(ship.ShipType))
						{
							ShootShip shootShip = (ShootShip)ship;
							// For example, ShootCountLeft 1 becomes 0, so the next line zeroes the
							// shoot radius.
							shootShip.SetShootCountLeft(shootShip.ShootCountLeft - 1);
							if (shootShip.ShootCountLeft <= 0)
								shootShip.SetShootRadiusLeft(0);
						}
					}
					if(!player.ItsMe() && !CameraManager.Instance.MeshIsInCamera(GetComponent<UnityEngine.Collider>().bounds))
					{
						// A camera height below 20 is raised to 20 during the move.
						if(CameraManager.Instance.transform.localPosition.y < 20)
						{
							CameraManager.Instance.MoveCameraToPosition(transform.position, 20);
						}
						else
						{
							CameraManager.Instance.MoveCameraToPosition(transform.position);
						}
					}
				}
			}
		}
	}
}
