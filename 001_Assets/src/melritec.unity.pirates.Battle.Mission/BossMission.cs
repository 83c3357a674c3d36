/*
 * Runs a boss battle as a variant of BaseSingleMission. The overrides prepare the map when a
 * battle starts and build boss ships from server data that carries a bossType. They show boss
 * reward info and a random opponent portrait. At the end they apply the win or loss rewards before
 * passing control to the base class. Rewards and the mission number come from the server objects
 * winReward, loseReward and mission.
 */
using System;
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.Battle.UI.Character.Params;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.island;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.UI.Character.Params;
using melritec.unity.analytics;
namespace melritec.unity.pirates.Battle.Mission
{
	public class BossMission : BaseSingleMission
	{
		/// <summary>
		/// Server data is cast straight to this enum, so declaration order fixes the mapping.
		/// LightBoss is 0 and VampireBoss3 is 14. Inserting or reordering members changes which
		/// boss an incoming number selects.
		/// </summary>
		public enum BossTypes{
			LightBoss,
			SupportBoss,
			HeavyBoss,
			AssaultBoss,
			ArtilleryBoss,
			//Region 2
			ScoutBoss2,
			LightBoss2,
			HeavyBoss2,
			AssaultBoss2,
			ArtilleryBoss2,
			//Region 3
			SharkBoss3,
			BlackPearlBoss3,
			ArtilleryBoss3,
			DragonBoss3,
			VampireBoss3
		}

		public BossMission():base()
		{
				
		}

		protected override BattleMission CreateBattle(ISFSObject battleParams, RegionTypes regionType, int missionNum)
		{
			BattleMission battle = base.CreateBattle(battleParams, regionType, missionNum);
			// The map file and placement cells are only set up for a battle that has not begun.
			// The file name follows the pattern Boss_<region>_<mission>. LoadMapFromFile throws
			// when no such resource exists.
			if (!battle.IsBattleBegun)
			{
				MapLoader.MapData map = MapLoader.LoadMapFromFile("Boss_" + regionType + "_" + missionNum);
				// Every side One spawn point is marked as a UnitPlacement obstacle.
				// GetSpawnPoints(side) indexes a dictionary, so a map with no side One points
				// throws KeyNotFoundException.
				Point[] spawnPoints = map.GetSpawnPoints(MapLoader.SpawnSide.One);
				foreach (Point pt in spawnPoints)
				{
					MapManager.Instance.SetCellObstacleType(pt, ObstacleType.UnitPlacement);
				}

				PlayerPrefs.DeleteKey(SelectMissionPath.BONUS_MISSION_WIN_KEY + regionType);
			}
			return battle;
		}

		protected override Ship CreateShip(int id, SFSObject data)
		{
			if (data.ContainsKey("bossType"))
			{
				int level = data.GetInt("level");
				int health = data.GetInt("health");
				int currentHealth = data.GetInt("currentHealth");
				int expForDestroy = data.GetInt("expForDestroy");
				ShipTypes shipType = (ShipTypes)data.GetInt("shipType");
				BossTypes bossType = (BossTypes)data.GetInt("bossType");
				string shipName = data.GetUtfString("shipName");
				int moveRadius = data.GetInt("moveRadius");
				Point pt = new Point(data.GetInt("ptX"), data.GetInt("ptY"));

				GameObject inst = null;
				inst = BattlePrefabsLibrary.Instance.GetBossPrefab(bossType);
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(inst, 
					MapManager.Instance.GetPositionByCellIndex(pt), Quaternion.identity);

				// Heal ship types become a SupportBossShip, which reads addHp. Every other type
				// becomes a BossShip, which reads shootRadius and damage. Both kinds are
				// registered on the battle map at pt and start idling.
				if (Shipyard.IsHealShip(shipType))
				{
					int addHp = data.GetInt("addHp");
					SupportBossShip ship = go.GetComponent<SupportBossShip>();
					ship.Init(id, pt, level, health, currentHealth, expForDestroy, shipName, shipType, moveRadius, addHp);
					BattleMapManager.BattleInstance.AddObject(ship, pt);
					ship.GetAnimationManager().Idle();
					return ship;
				}
				else
				{
					int shootRadius = data.GetInt("shootRadius");
					int damage = data.GetInt("damage");
					BossShip ship = go.GetComponent<BossShip>();
					ship.Init(id, pt, level, health, currentHealth, expForDestroy, shipName, shipType, moveRadius, shootRadius, damage);
					BattleMapManager.BattleInstance.AddObject(ship, pt);
					ship.GetAnimationManager().Idle();
					return ship;
				}
			}
			else
			{
				return base.CreateShip(id, data);
			}
		}

		protected override BaseUIInfo ShowMissionInfo(ISFSObject data, string[] objectives, int duration)
		{
			ISFSObject	winReward = data.GetSFSObject("winReward");
			int 		goldForMission = winReward.GetInt("gold");
			int 		trophyForMission = winReward.GetInt("trophy");

			ISFSObject 	loseReward = data.GetSFSObject("loseReward");
			int 		trophyForLose = loseReward.GetInt("trophy");

			GameObject go = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);
			UIBossInfo info = go.GetComponent<UIBossInfo>();
			info.ShowInfo(objectives, goldForMission, trophyForMission, trophyForLose, duration);
			return info;
		}

		protected override IUICharacterParams GetPlayerParams(BattlePlayer player)
		{
			if (player.ItsMe())
				return new UIPlayerCharacterParams(player.AvatarID); 
			else
				return new UIBossCharacterParams(UnityEngine.Random.Range(1, 3));
		}

		protected override void FinishBattle(ISFSObject data, MissionActions.FinishResult result, MissionActions.FinishReason reason, melritec.unity.pirates.Battle.UI.UIResultScreen resultScreen)
		{
			PlayerData playerData = GameSettings.Instance.Player;

			switch (result)
			{
				case MissionActions.FinishResult.BattleWin: //win					

					//Host sends reward
					ISFSObject 		winReward = data.GetSFSObject("winReward");
					int 			goldForMission = winReward.GetInt("gold");
					int 			trophyForMission = winReward.GetInt("trophy");

					// Gold is capped at the player's maximum. For example, 900 held plus 200
					// earned with MaxGold 1000 gives 1000. Trophies are added with no cap.
					playerData.PlayerResources.Gold = Mathf.Min(playerData.PlayerResources.Gold + goldForMission, playerData.MaxPlayerResourcesAmount.MaxGold);
					playerData.PlayerResources.Trophy += trophyForMission;

					//Host sends number of mission
					playerData.PlayerMissionsData.BossMissionsOpen = data.GetInt("mission");

					// The region counts as passed once the opened single and boss missions
					// together equal the total missions minus the per-region counts of both lists.
					if ( playerData.PlayerMissionsData.SingleMissionsOpen + playerData.PlayerMissionsData.BossMissionsOpen 
						== RegionData.SingleMissionsData.Count - RegionData.Single_Missions_RegionsCount()
						+ RegionData.BossMissionsData.Count - RegionData.Boss_Missions_RegionsCount() )
					{
						playerData.PlayerMissionsData.PassRegion();
						AchivementData.AddProgressToAchivement(AchivementTypes.LordOfTheSeas);
						AchivementData.AddProgressToAchivement(AchivementTypes.Braveheart);
					}
						
					//UI
					resultScreen.SetBossReward(true, goldForMission, trophyForMission);

					//Achivements
					AchivementData.AddProgressToAchivement(AchivementTypes.SuccessfulPirate, goldForMission);
					AchivementData.AddProgressToAchivement(AchivementTypes.Conquer, trophyForMission);

					//Analytics
					Analytics.TrackCurrencyAccrualAnalytics(goldForMission, "gold", Analytics.AccuralTypes.Earned);
					break;

				case MissionActions.FinishResult.Draw:
				// A draw is treated as a loss. Trophies drop but never below zero, so 5 held minus
				// 8 gives 0, although the screen still shows -8. Any other result skips both
				// reward branches.
				case MissionActions.FinishResult.BattleLose: //lose
					ISFSObject 		loseReward = data.GetSFSObject("loseReward");
					int 			trophyForLose = loseReward.GetInt("trophy");
					playerData.PlayerResources.Trophy = Mathf.Max(playerData.PlayerResources.Trophy - trophyForLose, 0);
					resultScreen.SetBossReward(false, 0, -trophyForLose);
					break;
			}
			// Analytics and the base finish run for every result, after the rewards have been
			// applied.
			TrackMissionAnalytics(result, AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE, AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeBoss);
            base.FinishBattle(data, result, reason, resultScreen);
		}
			
	}
}
