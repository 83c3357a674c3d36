/*
 * Loads a fixed single-player mission map from file and fills it in. It sizes the grid, places
 * each stored land, registers user and AI spawn points, then puts the enemy player's buildings on
 * the structure slots the map defines. Living tagged buildings join the AI faction and become
 * targets of an added destroy-building objective; destroyed ones show debris and are removed. Some
 * structure types also get bomb, big-bomb or buoy behaviour, or scaffolding.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace melritec.unity.pirates.map
{
	using island;

	public class MapGeneratorSingle : MapGenerator
	{
		private static string MAP_NAME_PATTERN = "Single";

		/// <summary>
		/// Every instantiated structure GameObject; destroyed buildings are taken out again.
		/// </summary>
		private List<GameObject> m_EnemyPlayerStructures = new List<GameObject>();
		/// <summary>
		/// Living tagged buildings; a non-empty list triggers the destroy-building objective.
		/// </summary>
		private List<GameObject> m_TargetBuilding = new List<GameObject>();
		/// <summary>
		/// Living buoys, collected first so that each can update its rope against the full list at
		/// the end of CreateStructures.
		/// </summary>
		private List<Buoy> m_BuoyList = new List<Buoy>();

		public MapGeneratorSingle() : base()
		{

		}

		protected override void GenerateMap()
		{
			MapLoader.MapData md = MapLoader.LoadMapFromFile(string.Format("{0}_{1}_{2}", MAP_NAME_PATTERN, SelectMissionPath.RegionSelected, Mission.MissionSelected));
			LoadMap(md);
		}

		/// <summary>
		/// Also used by MapGeneratorBoss. The grid is sized first because the lands are placed into
		/// it.
		/// </summary>
		protected void LoadMap(MapLoader.MapData mapData)
		{
			GenerateMap(mapData.MapSizeX, mapData.MapSizeY);

			MapLoader.LandData[] land = mapData.GetLandData();
			for(int i = 0; i < land.Length; i++)
			{
				Land isl = CretaeIsland(MapManager.Instance, land[i].LandType, land[i].MapPosition);
				isl.SetToMap(MapManager.Instance);
			}

			m_SpawnPoints.Add(Faction.User, mapData.GetSpawnPoints(Faction.User));
			m_SpawnPoints.Add(Faction.AI, mapData.GetSpawnPoints(Faction.AI));

			CreateStructures(mapData);
		}

		private void CreateStructures(MapLoader.MapData mapData)
		{
			// Copies the map's structure slots so that matched ones can be removed without
			// changing the map data.
			List<MapLoader.StructureData> structuresFromMap = new List<MapLoader.StructureData>(mapData.GetStructureData());

			foreach(playerData.BuildingData building in Mission.EnemyPlayer.PlayerBuildings.Values)
			{
				for(int j = 0; j < structuresFromMap.Count; j++)
				{
					// A building takes the first slot with the same type and level, and removing
					// that slot stops two buildings from sharing it; buildings with no matching
					// slot are not created.
					if(building.StructureType == (int)structuresFromMap[j].StructureType && building.StructureLevel == structuresFromMap[j].Level)
					{
						building.PointX = structuresFromMap[j].MapPosition.X;
						building.PointY = structuresFromMap[j].MapPosition.Y;

						CreateBuilding(building);
						structuresFromMap.RemoveAt(j);
						break;
					}
				}
			}

			// Any slots left over had no enemy building of that type and level.
			for(int k = 0; k < structuresFromMap.Count; k++)
			{
				Debug.LogError("Structure: " + structuresFromMap[k].StructureType + " " + structuresFromMap[k].Level + " not found in player structures");
			}

			// Keeps the first existing objective and replaces the rest with one destroy-building
			// objective over all living targets; this needs at least one objective to be present
			// already.
			if(m_TargetBuilding.Count > 0)
			{
				Mission.GetMissionObjectives.Clear();
				MissionObjective missionObj = Mission.Instance.missionObjectives[0];
				Mission.Instance.missionObjectives = new MissionObjective[2];
				Mission.Instance.missionObjectives[0] = missionObj;
				Mission.Instance.missionObjectives[1] = new MissionObjective(MissionObjectiveTypes.DestroyBuilding);
				Mission.Instance.missionObjectives[1].buildingsObjects = m_TargetBuilding.ToArray();
			}

			// Runs after all buildings exist, so every buoy sees the complete list.
			foreach(Buoy buoy in m_BuoyList)
			{
				buoy.UpdateRopeStateInGame(m_BuoyList);
			}

			// Called last, once the objectives are final.
			Mission.Instance.Init();
		}

		public void CreateBuilding(playerData.BuildingData buildingData)
		{
			int structureType = buildingData.StructureType;
			int structureLevel = buildingData.StructureLevel;
			int pointX = buildingData.PointX;
			int pointY = buildingData.PointY;

			// The prefab index is the level minus one, so a level 3 structure uses index 2.
			IslandBuilding tmpBuilding = UnityEngine.Object.Instantiate(PrefabsLibrary.Instance.GetIslandStructure((StructureTypes)structureType, structureLevel - 1),
				Vector3.zero, Quaternion.identity);

			m_EnemyPlayerStructures.Add(tmpBuilding.gameObject);
			tmpBuilding.MapPosition = new Point(pointX, pointY);

			tmpBuilding.CurID = buildingData.Id;

			// Beach and water structures sit at the plain cell position; all others use the
			// overload with 1.75f.
			if(tmpBuilding.BuildingOnBeach == true || tmpBuilding.BuildingOnWater == true)
			{
				tmpBuilding.gameObject.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(pointX, pointY));
			}
			else 
			{
				tmpBuilding.gameObject.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(pointX, pointY), 1.75f);
			}

			SetAdditionalTypes(tmpBuilding, buildingData, structureType, structureLevel, pointX, pointY);

			// Only tagged objects get a Building component; the origin cell is cleared here, and
			// the footprint is marked below.
			if(tmpBuilding.gameObject.tag == "Building")
			{
				MapManager.Instance.SetCellObstacleType(tmpBuilding.MapPosition, ObstacleType.None);
				Building building = tmpBuilding.gameObject.AddComponent<Building>();
				// In both cases below, Init runs before health is set and RestoreHP runs after it;
				// other structure types get only Init.
				if(buildingData.CurrentHealth > 0)
				{
					building.Init();
					switch((StructureTypes)structureType)
					{
						case StructureTypes.PiratePort:
							building.Id = buildingData.Id;
							building.BuildingType = StructureTypes.PiratePort;
							building.BuildingLevel = structureLevel;
							building.health = buildingData.Health;
							building.RestoreHP(buildingData.CurrentHealth);
							building.ExperienceForDestruction = Port.GetPiratePorthUpgradeData(structureLevel).ExperienceForDestruction;
						break;

						case StructureTypes.Shipyard:
							building.Id = buildingData.Id;
							building.BuildingType = StructureTypes.Shipyard;
							building.BuildingLevel = structureLevel;
							building.health = buildingData.Health;
							building.RestoreHP(buildingData.CurrentHealth);
							building.ExperienceForDestruction = Shipyard.GetShipyardUpgradeData(structureLevel).ExperienceForDestruction;
						break;
					}

					// Every tile of the building's footprint is then marked as a Hill obstacle.
					building.OccupiedTiles = tmpBuilding.GetBuildingPointsList(tmpBuilding.MapPosition);
					building.ObstacleKind = ObstacleType.Hill;

					for(int bldCount = 0; bldCount < building.OccupiedTiles.Count; bldCount++)
					{
						MapManager.Instance.SetCellObstacleType(building.OccupiedTiles[bldCount], ObstacleType.Hill);
					}
					
					m_TargetBuilding.Add(tmpBuilding.gameObject);
					SceneManager.Instance.factions[(int)Faction.AI].SetupBuilding(building, tmpBuilding.MapPosition);
				}
				else
				{
					// A building with zero or less health is removed from its faction again, shown
					// as debris, and its GameObject destroyed.
					SceneManager.Instance.factions[(int)building.factionId].Buildings.Remove(building);
					tmpBuilding.ShowDebris();
					m_EnemyPlayerStructures.Remove(tmpBuilding.gameObject);
					UnityEngine.Object.Destroy(tmpBuilding.gameObject);
				}
			}
		}

		/// <summary>
		/// Adds behaviour by raw structure type number: 40 adds a Bomb, 41 a BigBomb, and 50 a
		/// Building that is registered as a buoy, while 51 and 52 show scaffolding. For 40, 41 and
		/// 50, a structure with no health left has its GameObject destroyed.
		/// </summary>
		private void SetAdditionalTypes(IslandBuilding building, playerData.BuildingData data, int structureType, int buildingLevel, int pointX, int pointY)
		{
			if(structureType == 40)
			{
				if(data.CurrentHealth > 0)
				{
					Bomb tmpBomb = building.gameObject.AddComponent<Bomb>();
					tmpBomb.Id = building.CurID;
					tmpBomb.health = 1;
					tmpBomb.Init(new Point(pointX, pointY));
					tmpBomb.ObstacleKind = ObstacleType.Hill;
					SceneManager.Instance.AddObject(tmpBomb);
				}
				else
				{
					UnityEngine.Object.Destroy(building.gameObject);
				}
			}
			else if(structureType == 41)
			{
				if(data.CurrentHealth > 0)
				{
					BigBomb bigBomb = building.gameObject.AddComponent<BigBomb>();
					// The blast radius comes from the upgrade table for this level.
					playerData.tables.structures.BigBombUpgradesData bigBombData = IslandBigBomb.GetBigBombUpgradeData(buildingLevel);
					bigBomb.Id = building.CurID;
					bigBomb.BlowRadius = bigBombData.BlowRadius;
					bigBomb.health = 1;
					// Unlike the single-cell Bomb, BigBomb is initialised with the whole
					// footprint.
					bigBomb.Init(building.GetBuildingPointsList(new Point(pointX, pointY)));
					bigBomb.ObstacleKind = ObstacleType.Hill;
					SceneManager.Instance.AddObject(bigBomb);
				}
				else
				{
					UnityEngine.Object.Destroy(building.gameObject);
				}
			}
			else if(structureType == 50)
			{
				Building bld = building.gameObject.AddComponent<Building>();
				if(data.CurrentHealth > 0)
				{
					m_BuoyList.Add(building as Buoy);
					playerData.tables.structures.BuoyUpgradesData buoyData = Buoy.GetBuoyUpgradeData(buildingLevel);
					bld.Id = building.CurID;
					bld.BuildingType = StructureTypes.Max;
					bld.Init();
					bld.health = buoyData.Health;
					bld.RestoreHP(data.CurrentHealth);
					bld.ObstacleKind = ObstacleType.Hill;
					SceneManager.Instance.factions[(int)Faction.AI].SetupBuilding(bld, new Point(pointX, pointY));
				}

				if(data.CurrentHealth <= 0)
				{
					UnityEngine.Object.Destroy(building.gameObject);
				}
			}
			else if(structureType == 51)
			{
				// Types 51 and 52 change the map only while being built or upgraded; the
				// scaffolding shows and the cell is blocked as a Hill.
				if(data.IsBuilding == false && data.IsUpgrading == false)
				{
					return;
				}
				building.ShowScaffoldingOnAttack();
				MapManager.Instance.SetCellObstacleType(new Point(pointX, pointY), ObstacleType.Hill);
			}
			else if(structureType == 52)
			{
				if(data.IsBuilding == false && data.IsUpgrading == false)
				{
					return;
				}
				building.ShowScaffoldingOnAttack();
				MapManager.Instance.SetCellObstacleType(new Point(pointX, pointY), ObstacleType.Hill);
			}
		}
	}
}
