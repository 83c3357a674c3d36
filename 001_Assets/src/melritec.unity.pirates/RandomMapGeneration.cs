/*
 * Builds a random hex map for a match from the player count in IslandManager.MaxUnitsToAttack.
 * Awake picks the grid size and border prefab, sizes the collider, initializes MapManager and
 * records eight anchor cells at the grid's corners and edge midpoints. GenerateRespawnPoints later
 * picks one region for the user and the opposite one for the AI, places respawn points offset from
 * each region's anchor, and spawns the enemy units on the AI points. GenerateIslands places random
 * counts of tiny, small and medium islands at cells where each island reports that it fits. Awake
 * must run first, because respawn generation reads the anchors it stores.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.pirates.island;
using System;


namespace melritec.unity.pirates
{
	public class RandomMapGeneration: MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so the last instance to wake is the one exposed.
		/// </summary>
		public static RandomMapGeneration Instance;
		public bool PowerOfTwo = true;
		

		public List<GameObject> Borders = new List<GameObject>();
		/// <summary>
		/// Indexed in parallel with m_MapAnchors; region i supplies the offsets used around anchor
		/// i.
		/// </summary>
		public List<RespawnRegion> RespawnRegions = new List<RespawnRegion>();
		/// <summary>
		/// The generators read entry 0 as tiny, 1 as small and 2 as medium islands.
		/// </summary>
		public List<IslandsToSpawn> IslandToSpawn = new List<IslandsToSpawn>();

		public int SaveToRegion;

		/// <summary>
		/// Both region indices stay 0 until GenerateRespawnPoints runs, so UserRespawns and
		/// AIRespawns read region 0 before then.
		/// </summary>
		private int m_FactionUserSpawnRegionIndex;
		private int m_FactionAISpawnRegionIndex;

		private Land m_randomIsland;
		private Point m_AnchorCenter;
		private Point[] m_MapAnchors;
		/// <summary>
		/// The default of 18 remains only when the player count is not 2 to 5; in that case
		/// m_Border also stays null.
		/// </summary>
		private int m_HexWidth = 18;
		private int m_HexHeight = 18;
		private GameObject m_Border;


		/// <summary>
		/// Holds the same list object as an IslandToSpawn entry, not a copy, so CreateIsland's
		/// Remove also shrinks the configured list and a prefab is not picked twice.
		/// </summary>
		private List<Land> m_enableRandomIslands = new List<Land> ();
		private List<Land> m_IslandsInMission = new List<Land> ();

		/// <summary>
		/// Filled by AddIsland for one island at a time and cleared by CreateIsland after
		/// placement.
		/// </summary>
		private List<Point> m_enableToPlacePoints = new List<Point> ();

		/// <summary>
		/// World positions of the AI respawn points in creation order; the k-th enemy unit spawns
		/// at the k-th entry.
		/// </summary>
		private List<Vector3> EnemyPos = new List<Vector3> ();

		public Point AnchorCenter 
		{
			get{ return m_AnchorCenter;}
			set{ m_AnchorCenter = value;}
		}

		public List<RespawnPoint> UserRespawns
		{
			get{ return this.RespawnRegions [m_FactionUserSpawnRegionIndex].RespawnPoints;}
		}

		public List<RespawnPoint> AIRespawns
		{
			get{return this.RespawnRegions [m_FactionAISpawnRegionIndex].RespawnPoints;}
		}

		void Awake()
		{
			Instance = this;
			var playersCount = IslandManager.MaxUnitsToAttack;

			switch (playersCount) 
			{
				case 2:
					m_HexWidth = 8;
					m_HexHeight = 8;
					m_Border = this.Borders [0];
				break;
				case 3:
					m_HexWidth = 9;
					m_HexHeight = 9;
					m_Border = Borders [1];
				break;

				case 4:
					m_HexWidth = 12;
					m_HexHeight = 10;
					m_Border = Borders [2];
				break;
				case 5:
					m_HexWidth = 12;
					m_HexHeight = 11;
					m_Border = Borders [3];
				break;
			}

			GenerateMap();
		}

		private void GenerateMap() 
		{
			// Width is Part per column and height is Height per row, with half a cell height and H
			// added for the offset rows. For 8x8 this gives x = Part*8 + H and y = Height*8 +
			// Height/2.
			var border = new Vector2(HexagonCell.Part * m_HexWidth, (HexagonCell.Height ) * m_HexHeight);
			border.y += HexagonCell.Height/2;
			border.x += HexagonCell.H;

			var k = (GameObject)Instantiate (m_Border);
			k.transform.parent = this.gameObject.transform;
			k.transform.localPosition = Vector3.zero;

			var collider = this.GetComponent<BoxCollider> ();
			// The collider is a thin slab lying on the XZ plane and covering the whole border
			// area.
			collider.size = new Vector3 (border.x, 0.1f, border.y);

			// MapManager must be initialized here, before any GetPositionByCellIndex call made by
			// the later generation steps.
			MapManager.Instance.Init();
			MapManager.Instance.InitGridObjs();

			// Corners and edge midpoints in a fixed order. For a 12x10 grid they are (0,0), (6,0),
			// (11,0), (0,5), (11,5), (0,9), (6,9) and (11,9).
			m_MapAnchors = new Point[] 
			{
				new Point (0, 0), 
				new Point (m_HexWidth / 2, 0), 
				new Point (m_HexWidth - 1, 0),
				new Point (0, m_HexHeight / 2),
				new Point (m_HexWidth - 1, m_HexHeight / 2),
				new Point (0, m_HexHeight - 1),
				new Point (m_HexWidth / 2, m_HexHeight - 1),
				new Point (m_HexWidth - 1, m_HexHeight - 1)
			};
		}

		public void GenerateRespawnPoints() 
		{
			int unitCount = IslandManager.MaxUnitsToAttack;

			// Passing -1 excludes nothing, because the random index is never negative.
			m_FactionUserSpawnRegionIndex = GenerateRandomAnchorIndex (-1);
			// Mirrors the user index. With eight regions, 0 pairs with 7, 1 with 6 and 3 with 4,
			// so the two factions start at opposite anchors.
			m_FactionAISpawnRegionIndex = RespawnRegions.Count - 1 - m_FactionUserSpawnRegionIndex;
			var respawnPointPos = new List<Point> ();

			// Returns unitCount cells, the anchor plus one per delta, so the region needs at least
			// unitCount - 1 deltas of the matching parity.
			respawnPointPos = GetAnchorPointsList(m_MapAnchors[m_FactionUserSpawnRegionIndex], m_FactionUserSpawnRegionIndex, unitCount);

			for (int i = 0; i < unitCount; i++) 
			{
				var user = (GameObject)Instantiate(MapManager.Instance.RespawnPointPrefab, Vector3.zero, Quaternion.identity);
				user.transform.position = MapManager.Instance.GetPositionByCellIndex(respawnPointPos[i]);
				user.name = string.Format("RespawnPoint_User{0}", i);
				var respawnPoint = user.GetComponent<RespawnPoint>();
				respawnPoint.MapPoint = respawnPointPos[i];
				respawnPoint.faction = Faction.User;
				RespawnRegions[m_FactionUserSpawnRegionIndex].RespawnPoints.Add(respawnPoint);
				var respawnPointObj = user.GetComponent<RespawnPoint>();
				SceneManager.Instance.RespawnPoints.Add(respawnPointObj);
			}
			respawnPointPos.Clear ();


			// One AI point per enemy unit, computed around the mirrored anchor.
			respawnPointPos = GetAnchorPointsList(m_MapAnchors[m_FactionAISpawnRegionIndex], m_FactionAISpawnRegionIndex, Mission.EnemyPlayer.PlayerUnits.Count);

			for (int i = 0; i < Mission.EnemyPlayer.PlayerUnits.Count; i++) 
			{
				var ai = (GameObject)Instantiate(MapManager.Instance.RespawnPointPrefab, MapManager.Instance.GetPositionByCellIndex(respawnPointPos[i]), Quaternion.identity);
				ai.name = string.Format("RespawnPoint_AI{0}", i);

				var respawnPoint = ai.GetComponent<RespawnPoint>();
				respawnPoint.MapPoint = respawnPointPos[i];
				respawnPoint.faction = Faction.AI;
				RespawnRegions[m_FactionAISpawnRegionIndex].RespawnPoints.Add(respawnPoint);
				EnemyPos.Add (ai.transform.position);
				var respawnPointObj = ai.GetComponent<RespawnPoint>();
				SceneManager.Instance.RespawnPoints.Add(respawnPointObj);
			}

			var k = 0;

			// k walks EnemyPos in the same order as the unit dictionary is enumerated.
			foreach (var u in Mission.EnemyPlayer.PlayerUnits.Values) 
			{
				var unit = Unit.Instantiate (Mission.EnemyPlayer.GetUnit (u.id), EnemyPos [k], Quaternion.identity, Faction.AI);
				// The cell is derived back from the world position so the unit's map coordinates
				// match the respawn point it stands on.
				unit.MapPosition = MapManager.Instance.GetCellIndexByPosition(EnemyPos[k]);
				unit.factionId = Faction.AI;
				// An empty custom name falls back to localized text keyed by the unit type.
				unit.unitName = u.unitName == string.Empty ? LocalizationManager.GetText (u.unitType.ToString ()) : u.unitName;
				unit.Init ();
				SceneManager.Instance.factions [(int)Faction.AI].SetupUnit (unit, unit.MapPosition);
				k++;
			}

			Debug.Log ("User region " + m_FactionUserSpawnRegionIndex + " AIRegion " + m_FactionAISpawnRegionIndex + " unitsCount " + unitCount + " enemy Count " + 100500 + " Possible enemy point " + EnemyPos.Count);
				}

				public void GenerateIslands() 
				{
					// Player counts outside 2 to 5 place no islands.
					var playersCount = IslandManager.MaxUnitsToAttack;
					
					switch (playersCount)
					{
						case 2:
						{
							GenerateMapForTwoPlayers();
						break;
					}

						case 3:
						{
							GenerateMapForThreePlayers();
						break;
					}
					
						case 4:
						{
							GenerateMapForFourPlayers();
						break;
					}
					
						case 5:
						{
							GenerateMapForFivePlayers();
							break;
						}
					}
				}

				private void GenerateMapForTwoPlayers() 
				{
					// Random.Range with ints excludes the maximum, so this yields 1 or 2 tiny
					// islands.
					var tinyCount = UnityEngine.Random.Range (1, 3);

					m_enableRandomIslands = IslandToSpawn[0].IslandTypes;
					
					for (var i = 0; i < tinyCount; i++) 
					{
						AddIsland();
					}
				}
				
				private void GenerateMapForThreePlayers() 
				{
					// Tiny is always 2, and small is 1 or 2.
					var tinyCount = UnityEngine.Random.Range (2, 3);
					var smallCount = UnityEngine.Random.Range (1, 3);

					//TinyType
					m_enableRandomIslands = IslandToSpawn[0].IslandTypes;
					
					for (int i = 0; i < tinyCount; i++) 
					{
						AddIsland();
					}
					//SmallType
					m_enableRandomIslands = IslandToSpawn[1].IslandTypes;
					
					for (int i = 0; i < smallCount; i++) 
					{
						AddIsland();
					}
				}
				
				private void GenerateMapForFourPlayers() 
				{
					// Tiny is 2 to 3, small 1 to 3, and medium 1 to 2.
					var tinyCount = UnityEngine.Random.Range (2, 4);
					var smallCount = UnityEngine.Random.Range (1, 4);
					var mediumCount = UnityEngine.Random.Range (1, 3);

					//TinyType
					m_enableRandomIslands = IslandToSpawn[0].IslandTypes;
					
					for (var i = 0; i < tinyCount; i++) 
					{
						AddIsland();
					}

					//SmallType
					m_enableRandomIslands = IslandToSpawn[1].IslandTypes;
					
					for (var i = 0; i < smallCount; i++) 
					{
						AddIsland();
					}

					//medium
					m_enableRandomIslands = IslandToSpawn[2].IslandTypes;
					
					for (var i = 0; i < mediumCount; i++) 
					{
						AddIsland();
					}
				}
				
				private void GenerateMapForFivePlayers() 
				{
					// Tiny is 2 to 3, small 1 to 2, and medium always 1.
					var tinyCount = UnityEngine.Random.Range (2, 4);
					var smallCount = UnityEngine.Random.Range (1, 3);
					var mediumCount = UnityEngine.Random.Range (1, 2);
					

					//TinyType
					m_enableRandomIslands = IslandToSpawn[0].IslandTypes;
					
					for (var i = 0; i < tinyCount; i++) 
					{
						AddIsland();
					}

					//SmallType
					m_enableRandomIslands = IslandToSpawn[1].IslandTypes;
					
					for (var i = 0; i < smallCount; i++) 
					{
						AddIsland();
					}

					//medium
					m_enableRandomIslands = IslandToSpawn[2].IslandTypes;
					
					for (var i = 0; i < mediumCount; i++) 
					{
						AddIsland();
					}
				}
		
				/// <summary>
				/// Picks a random prefab from the active list, then scans every cell of mMapSize
				/// for cells where that prefab can be placed. If no cell fits, nothing is placed
				/// and the prefab stays in the list.
				/// </summary>
				private void AddIsland() 
				{
					m_randomIsland = m_enableRandomIslands [UnityEngine.Random.Range (0, m_enableRandomIslands.Count)];

					for (var i = 0; i < MapManager.Instance.mMapSize.X; i++) 
					{
						for (int j = 0; j < MapManager.Instance.mMapSize.Y; j++) 
						{
							var point = new Point(i, j);

							if(m_randomIsland.PossibleToPlace(point))
							{
								m_enableToPlacePoints.Add(point);
							}
						}
					}

					if (m_enableToPlacePoints.Count > 0) 
					{
						CreateIsland();	
					}
				}
				
				/// <summary>
				/// Chooses one candidate cell at random and instantiates the prefab there. The
				/// prefab is dropped from the pool and the candidates are reset before the next
				/// AddIsland. The island then marks as obstacles the cells it blocks relative to
				/// the chosen cell.
				/// </summary>
				private void CreateIsland() 
				{
					var placePoint = m_enableToPlacePoints [UnityEngine.Random.Range (0, m_enableToPlacePoints.Count)];
					var pos = MapManager.Instance.GetPositionByCellIndex (placePoint);

					var land = (Land)Instantiate(m_randomIsland, pos, Quaternion.identity);
					m_IslandsInMission.Add(land);

					m_enableRandomIslands.Remove(m_randomIsland);
					m_enableToPlacePoints.Clear();

					var unpassPoints = new List<Point>();
					
					unpassPoints = land.GetUnpassPoints(placePoint);
					
					land.SetIslandObtacles(unpassPoints);
				}

			/// <summary>
			/// The first point is the anchor itself. Each of the following count - 1 points is the
			/// anchor plus delta i, never the previous point plus a delta. For example, anchor
			/// (6,0) has an even X, so it uses DeltaPowerOfTwo, and a delta[0] of (1,1) gives
			/// (7,1). A count of 0 or 1 still returns just the anchor.
			/// </summary>
			private List<Point> GetAnchorPointsList(Point point, int index, int count) 
			{
				var respawnPoint = Point.Unspecified;
				var endRegionPoints = new List<Point> ();
				
				endRegionPoints.Add(point);
				
				for (int i = 0; i < count - 1; i++) 
				{
					if(IsPowerOfTwo(point))
					{
						respawnPoint = new Point (endRegionPoints[0].X + RespawnRegions[index].DeltaPowerOfTwo[i].DeltaX, 
						                          endRegionPoints[0].Y + RespawnRegions[index].DeltaPowerOfTwo[i].DeltaY);
					}
					else
					{
						respawnPoint = new Point (endRegionPoints[0].X + RespawnRegions[index].DeltaNonPowerOfTwo[i].DeltaX, 
						                          endRegionPoints[0].Y + RespawnRegions[index].DeltaNonPowerOfTwo[i].DeltaY);
					}

					endRegionPoints.Add(respawnPoint);
				}
				return endRegionPoints;
			}
			
			/// <summary>
			/// Debug view that puts a cube at each anchor and spheres, named by region and slot, at
			/// the points each region would produce.
			/// </summary>
			private void ShowRespawnPoints(int unitCount) 
			{
				var pointList = new List<Point> ();

				var index = 0;
				
				foreach (var p in this.m_MapAnchors) 
				{
					var k = GameObject.CreatePrimitive(PrimitiveType.Cube);
					k.transform.position = MapManager.Instance.GetPositionByCellIndex(p);
					
					pointList = GetAnchorPointsList(m_MapAnchors[index], index, unitCount);
					var j = 0;
					
					foreach (var h in pointList) 
					{
						var anchorPoint = GameObject.CreatePrimitive(PrimitiveType.Sphere);
						anchorPoint.transform.position = MapManager.Instance.GetPositionByCellIndex(h);
						anchorPoint.gameObject.name = "R " + index + " pos " + j;
						j++;
					}
					
					index++;
				}
			}

			/// <summary>
			/// Draws a uniform index over the regions and draws again whenever it equals c.
			/// </summary>
			private int GenerateRandomAnchorIndex(int c) 
			{
				var k = UnityEngine.Random.Range (0, this.RespawnRegions.Count);

				if(k == c)
				{
					k = GenerateRandomAnchorIndex(c);
				}

				return k;
			}

			/// <summary>
			/// True when X is even; this only chooses which of the two delta lists
			/// GetAnchorPointsList uses.
			/// </summary>
			private bool IsPowerOfTwo(Point p) 
			{
				return p.X%2 == 0;
			}
		}

		/// <summary>
		/// Stores one region's respawn points and its two offset tables; delta i produces point i +
		/// 1 of the region.
		/// </summary>
		[Serializable]
		public class RespawnRegion
		{
			public List<RespawnPoint> RespawnPoints = new List<RespawnPoint>();
			public List<DeltaPoint> DeltaPowerOfTwo = new List<DeltaPoint>();
			public List<DeltaPoint> DeltaNonPowerOfTwo = new List<DeltaPoint>();
		}

		/// <summary>
		/// Pairs a grid x/y with a tile object; the coordinates default to -1 when set by
		/// serialization instead of the constructor.
		/// </summary>
		[Serializable]
		public class SelectedTiles
		{
			public int x = -1;
			public int y = -1;
			public GameObject Tile;

			public SelectedTiles(int xPos, int yPox, GameObject tile)
			{
				this.x = xPos;
				this.y = yPox;
				this.Tile = tile;
			}
		}

		/// <summary>
		/// An offset in grid cells added to a region's anchor.
		/// </summary>
		[Serializable]
		public class DeltaPoint
		{
			public int DeltaX;
			public int DeltaY;

			public DeltaPoint(int x, int y) 
			{
				this.DeltaX = x;
				this.DeltaY = y;
			}
		}

		/// <summary>
		/// A labelled pool of island prefabs; CreateIsland removes entries from it as they are
		/// placed.
		/// </summary>
		[Serializable]
		public class IslandsToSpawn
		{
			public string Type;
			public List<Land> IslandTypes = new List<Land>();
		}
}
