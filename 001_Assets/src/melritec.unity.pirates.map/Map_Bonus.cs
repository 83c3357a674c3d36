/*
 * Builds a random bonus map. It fixes a grid size, lays out eight spawn areas around the map
 * edges, and puts the user and the AI in opposite areas. Islands come from per-region, per-size
 * pools of land types. An island is placed only where its footprint avoids obstacles and every
 * faction's spawn cells. Each placement is written to PlayerPrefs, and LoadIslands reads those
 * keys back to recreate the islands. GetPlacePoints depends on GenerateMap having filled the spawn
 * areas and faction indices first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace melritec.unity.pirates.map
{
	public class MapGeneratorBonus : MapGenerator
	{
		/// <summary>
		/// Values double as indices into each region's pool array in m_LandTypes and as the class
		/// number in PlayerPrefs keys, so the order Small, Middle, Big must match the array order
		/// in the constructor.
		/// </summary>
		public enum LandClass
		{
			Small,
			Middle,
			Big
		}

		/// <summary>
		/// Eight spawn areas of seven cells each, filled by GenerateMap and indexed by the values
		/// stored in m_UnitSpawnIndex.
		/// </summary>
		Point[][] m_UnitPlacePoints = null;
		/// <summary>
		/// Indexed by the Faction value; holds which area of m_UnitPlacePoints that faction spawns
		/// in, as set by GenerateFactions.
		/// </summary>
		int[] m_UnitSpawnIndex = null;

		/// <summary>
		/// For each region, three land-type pools indexed by LandClass; GenerateRndIslands copies a
		/// pool and draws from the copy without repeats.
		/// </summary>
		private Dictionary<RegionTypes, Land.LandTypes[][]> m_LandTypes;

		public MapGeneratorBonus()
		{
			// Dictionary.Add throws on a duplicate key, so each region may be added only once
			// below.
			m_LandTypes = new Dictionary<RegionTypes, Land.LandTypes[][]>();
			#region Tropics
			m_LandTypes.Add
			(
				RegionTypes.Tropics,
				new Land.LandTypes[][]
					{
						new Land.LandTypes[]
						{
							Land.LandTypes.Tropics_3way,
							Land.LandTypes.Tropics_3way_v2,
							Land.LandTypes.Tropics_3way_v3
						},
						new Land.LandTypes[]
						{
							Land.LandTypes.Tropics_2_2,
							Land.LandTypes.Tropics_2_2v2,
							Land.LandTypes.Tropics_2_2v3
						},
						new Land.LandTypes[]
						{
							Land.LandTypes.Tropics_2_3,
							Land.LandTypes.Tropics_flower_waterful,
							Land.LandTypes.Tropics_flower,
							Land.LandTypes.Tropics_2_3v2,
							Land.LandTypes.Tropics_2_3v3
						}
					}
			);
			#endregion

			#region Volcano
			m_LandTypes.Add
			(
				RegionTypes.Volcanic,
				new Land.LandTypes[][]
				{
					new Land.LandTypes[]
					{
						Land.LandTypes.Volcano_3way,
						Land.LandTypes.Volcano_3way_crystals,
						Land.LandTypes.Volcano_3way_golem,
						Land.LandTypes.Volcano_3way_pyramid
					},
					new Land.LandTypes[]
					{
						Land.LandTypes.Volcano_2x2,
						Land.LandTypes.Volcano_2x2_fiery_crystals,
						Land.LandTypes.Volcano_2x2_trees,
					},
					new Land.LandTypes[]
					{
						Land.LandTypes.Volcano_2x3,
						Land.LandTypes.Volcano_2x3_ore_mine,
						Land.LandTypes.Volcano_2x3_pyramid,
						Land.LandTypes.Volcano_2x3_volcano_nest,
						Land.LandTypes.Volcano_empty_flower,
						Land.LandTypes.Volcano_flower,
						Land.LandTypes.Volcano_flower_aztec_tower,
						Land.LandTypes.Volcano_flower_pyramid_large,
						Land.LandTypes.Volcano_flower_pyramid_medium,
						Land.LandTypes.Volcano_flower_skull_cave,
						Land.LandTypes.Volcano_flower_volcano_active
					}
				}
			);
			#endregion

			#region Glacier
			m_LandTypes.Add
			(
				RegionTypes.Glacier,
				new Land.LandTypes[][]
				{
					new Land.LandTypes[]
					{
						Land.LandTypes.Arctic_island_3way,
						Land.LandTypes.Arctic_island_3way_crystals,
						Land.LandTypes.Arctic_island_3way_trees
					},
					new Land.LandTypes[]
					{
						Land.LandTypes.Arctic_island_2x2,
						Land.LandTypes.Arctic_island_2x2_crystals,
						Land.LandTypes.Arctic_island_2x2_snowman,
					},
					new Land.LandTypes[]
					{
						Land.LandTypes.Arctic_island_2x3,
						Land.LandTypes.Arctic_island_2x3_igloo,
						Land.LandTypes.Arctic_island_2x3_sword,
						Land.LandTypes.Arctic_island_big,
						Land.LandTypes.Arctic_island_bone,
						Land.LandTypes.Arctic_island_flower,
						Land.LandTypes.Arctic_island_flower_grot,
						Land.LandTypes.Arctic_island_flower_pyramid
					}
				}
			);
			#endregion
		}

		protected override void GenerateMap ()
		{
			int mapSizeX = -1;
			int mapSizeY = -1;

			// The switch value is the constant 3, so the 9 by 9 size is used; a value with no case
			// would leave both sizes at -1 and reach the exception below.
			switch(3)
			{
				case 2:
					mapSizeX = 8;
					mapSizeY = 8;
					break;

				case 3:
					mapSizeX = 9;
					mapSizeY = 9;
					break;

				case 4:
					mapSizeX = 12;
					mapSizeY = 10;
					break;

				case 5:
					mapSizeX = 12;
					mapSizeY = 11;
					break;

				case 6:
					mapSizeX = 14;
					mapSizeY = 12;
					break;
			}

			if(mapSizeX != -1 && mapSizeY != -1)
			{
				GenerateMap(mapSizeX, mapSizeY);
			}
			else
			{
				throw new UnityException("Wrong map Size");
			}

			// Integer halving: on the 9 by 9 grid centerPoint is (4,4) and lowerRightPt is (8,8),
			// so the top-center area covers X 3 to 5 on rows 0 to 2.
			Point centerPoint = new Point(mapSizeX / 2, mapSizeY / 2);
			Point lowerRightPt = new Point(mapSizeX - 1, mapSizeY - 1);
			// Areas run clockwise from the top-left corner, and GenerateFactions relies on that
			// order so that adding half the count lands on the opposite side.
			m_UnitPlacePoints = new Point[][]
			{
				// top-left
				new Point[] { new Point(0, 0), new Point(0, 1), new Point(1, 0), new Point(2, 0), new Point(0, 2), new Point(1, 1), new Point(2, 1) },
				// top-center
				new Point[] { new Point(centerPoint.X, 0), new Point(centerPoint.X + 1, 0), new Point(centerPoint.X - 1, 0), new Point(centerPoint.X, 1), new Point(centerPoint.X + 1, 1), new Point(centerPoint.X - 1, 1), new Point(centerPoint.X, 2) },
				// top-right
				new Point[] { new Point(lowerRightPt.X, 0), new Point(lowerRightPt.X - 1, 0), new Point(lowerRightPt.X, 1), new Point(lowerRightPt.X - 1, 1), new Point(lowerRightPt.X - 2, 0), new Point(lowerRightPt.X - 2, 1), new Point(lowerRightPt.X - 1, 2) },
				// mid-right
				new Point[] { new Point(lowerRightPt.X, centerPoint.Y), new Point(lowerRightPt.X, centerPoint.Y + 1), new Point(lowerRightPt.X, centerPoint.Y - 1), new Point(lowerRightPt.X - 1, centerPoint.Y), new Point(lowerRightPt.X - 1, centerPoint.Y + 1), new Point(lowerRightPt.X - 1, centerPoint.Y + 2), new Point(lowerRightPt.X - 1, centerPoint.Y - 1) },
				// bottom-right
				new Point[] { new Point(lowerRightPt.X, lowerRightPt.Y), new Point(lowerRightPt.X - 1, lowerRightPt.Y), new Point(lowerRightPt.X, lowerRightPt.Y - 1), new Point(lowerRightPt.X - 2, lowerRightPt.Y), new Point(lowerRightPt.X - 1, lowerRightPt.Y - 1), new Point(lowerRightPt.X - 2, lowerRightPt.Y - 1), new Point(lowerRightPt.X, lowerRightPt.Y - 2) },
				// bottom-center
				new Point[] { new Point(centerPoint.X, lowerRightPt.Y), new Point(centerPoint.X + 1, lowerRightPt.Y), new Point(centerPoint.X - 1, lowerRightPt.Y), new Point(centerPoint.X + 1, lowerRightPt.Y - 1), new Point(centerPoint.X - 1, lowerRightPt.Y - 1), new Point(centerPoint.X, lowerRightPt.Y - 1), new Point(centerPoint.X + 2, lowerRightPt.Y) },
				// bottom-left
				new Point[] { new Point(0, lowerRightPt.Y), new Point(1, lowerRightPt.Y), new Point(0, lowerRightPt.Y - 1), new Point(1, lowerRightPt.Y - 1), new Point(2, lowerRightPt.Y), new Point(1, lowerRightPt.Y - 2), new Point(2, lowerRightPt.Y - 1) },
				// mid-left
				new Point[]
				{
					new Point(0, centerPoint.Y), new Point(0, centerPoint.Y + 1), new Point(0, centerPoint.Y - 1),
					new Point(1, centerPoint.Y), new Point(1, centerPoint.Y - 1), new Point(1, centerPoint.Y + 1), new Point(1, centerPoint.Y - 2)
				}
			};

			// Must come after m_UnitPlacePoints is built, because it reads that array's length.
			GenerateFactions();
		}

		/// <summary>
		/// Valid only after GenerateMap; returns the seven cells of the area chosen for the
		/// faction.
		/// </summary>
		public override Point[] GetPlacePoints(Faction fact)
		{
			return m_UnitPlacePoints[m_UnitSpawnIndex[(int)fact]];
		}

		private void GenerateIslands(RegionTypes regionType)
		{
			// Clears the stored counts for all three classes, so a class not generated this time
			// reads back in LoadIslands as zero islands.
			for(int islandClassIndex = 0; islandClassIndex < 3; islandClassIndex++)
			{
				PlayerPrefs.DeleteKey("islandClass_" + islandClassIndex);
			}

			// Same constant switch as GenerateMap: case 3 runs, giving 2 to 3 small and 1 to 3
			// middle islands.
			switch(3)
			{
				case 2:
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Small, 1, 3);
					break;

				case 3:
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Small, 2, 3);
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Middle, 1, 3);
					break;
				
				case 4:
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Small,  2, 4);
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Middle, 1, 4);
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Big,    1, 3);
					break;

				case 5:
				case 6:
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Small,  2, 4);
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Middle, 1, 3);
					GenerateRndIslands(regionType, MapGeneratorBonus.LandClass.Big,    1, 2);
					break;

			}
		}

		private void LoadIslands()
		{
			for(int islandClassIndex = 0; islandClassIndex < 3; islandClassIndex++)
			{
				// A missing count defaults to 0, which skips the class.
				int islandCount = PlayerPrefs.GetInt("islandClass_" + islandClassIndex, 0);
				for(int i = 0; i < islandCount; i++)
				{
					// Entries have the form landType|x|y, as written by GenerateRndIslands; an
					// empty or missing entry is skipped.
					string islandData = PlayerPrefs.GetString(string.Format("island_{0}_{1}", islandClassIndex, i), string.Empty);
					if(islandData != string.Empty)
					{
						string[] data = islandData.Split(new[] { '|' });
						// int.Parse throws on a non-numeric field, so each entry must hold three
						// integer fields.
						Land.LandTypes landType = (Land.LandTypes)int.Parse(data[0]);
						Point mapPosition = new Point( int.Parse(data[1]), int.Parse(data[2]) );
						Land isl = CretaeIsland(MapManager.Instance, landType, mapPosition);
						isl.SetToMap(MapManager.Instance);
					}
				}
			}
		}

		private void GenerateFactions()
		{
			int spawnAreasCnt = m_UnitPlacePoints.Length;
			m_UnitSpawnIndex = new int[(int)Faction.Max];
			// Integer Random.Range excludes its upper bound, so the user gets an area from 0 to 7.
			m_UnitSpawnIndex[(int)Faction.User] = UnityEngine.Random.Range(0, spawnAreasCnt);
			// The AI takes the area half the count further round; for example, user area 6
			// (bottom-left) gives (6 + 4) % 8 = 2 (top-right).
			m_UnitSpawnIndex[(int)Faction.AI] = (m_UnitSpawnIndex[(int)Faction.User] + (spawnAreasCnt / 2)) % spawnAreasCnt;
		}

		private void GenerateRndIslands(RegionTypes regType, MapGeneratorBonus.LandClass islandClass, int minAmount, int maxAmount)
		{
			// Integer Random.Range excludes the maximum, hence the + 1: minAmount 2 and maxAmount
			// 3 give Range(2, 4), so 2 or 3 islands.
			int islandCnt = UnityEngine.Random.Range(minAmount, maxAmount + 1);
			List<Land.LandTypes> tmpCls = null;
			// The count is stored before placement, so it includes islands that later find no free
			// cell.
			PlayerPrefs.SetInt("islandClass_" + (int)islandClass, islandCnt);

			for(int i = 0; i < islandCnt; i++)
			{
				// Refills the pool from the region's class list once it is used up, so a land type
				// repeats only after every type in the class has been drawn.
				if(tmpCls == null || tmpCls.Count == 0)
				{
					tmpCls = new List<Land.LandTypes>(m_LandTypes[regType][(int)islandClass]);
				}
				int islandSpawn = UnityEngine.Random.Range(0, tmpCls.Count);
				// The footprint is taken from IslandToSpawn at the same random index as the pool
				// entry.
				List<Point> spawnPoints = GetPlacementPoints(IslandToSpawn[islandSpawn]);

				// With no free cell the island is skipped: its PlayerPrefs entry for this index is
				// not written, and its type stays in the pool.
				if(spawnPoints.Count > 0)
				{
					Point mapPos = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
					Land isl = CretaeIsland(MapManager.Instance, tmpCls[islandSpawn], mapPos);
					isl.SetToMap(MapManager.Instance);
					PlayerPrefs.SetString(string.Format("island_{0}_{1}", (int)islandClass, i), string.Format("{0}|{1}|{2}", (int)tmpCls[islandSpawn], mapPos.X, mapPos.Y));
					// Removing the used type is what keeps types from repeating within one pool
					// cycle.
					tmpCls.RemoveAt(islandSpawn);
				}
			}
			// Writes the keys set above to storage.
			PlayerPrefs.Save();
		}

		private List<Point> GetPlacementPoints(Land land)
		{
			List<Point> pnts = new List<Point>();
			Point mapPos = Point.Zero;

			// Tests every cell as an origin, for example 81 origins on a 9 by 9 map, checking at
			// each the land's blocked cells plus its delta cells.
			for(mapPos.X = 0; mapPos.X < MapManager.Instance.MapSizeX; ++mapPos.X)
			{
				for(mapPos.Y = 0; mapPos.Y < MapManager.Instance.MapSizeY; ++mapPos.Y)
				{
					List<Point> landUnpass = land.GetUnpassPoints(mapPos);
					landUnpass.AddRange(land.GetDeltaPoints(mapPos));
					
					if(CheckObstacle(landUnpass) == false)
						pnts.Add(mapPos);
				}
			}

			return pnts;
		}

		/// <summary>
		/// Returns true as soon as one point has a nonzero obstacle type or lies in any faction's
		/// spawn area, which keeps islands off spawn cells; an empty list gives false.
		/// </summary>
		private bool CheckObstacle(List<Point> landUnpass)
		{
			for(int i = 0; i < landUnpass.Count; i++)
			{
				if(MapManager.Instance.GetCellObstacleType(landUnpass[i]) != 0)
					return true;

				for(int fact = 0; fact < (int)Faction.Max; ++fact)
				{
					if(PointsInsideSpawnPoints((Faction)fact, new Point[] { landUnpass[i] }))
						return true;
				}

			}
			return false;
		}
	}
}
