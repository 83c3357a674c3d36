/*
 * Puts one ad object on the island after it loads and takes it away on request. Spawn runs once
 * from IslandManager's OnIslandLoaded, picks a random cell, places a copy of AdObjectPrefab there
 * and marks the cell Hill. Remove hides the object and restores the saved cell type. The reward
 * windows read and clear LauchFromSpawner, and SaveTime stores a timestamp in PlayerPrefs that
 * CanSpawn checks against a 180-second cooldown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates;

namespace melritec.unity.pirates.island.adspawner {
	public class AdSpawner : MonoBehaviour {

		public static AdSpawner Instance;

		public AdObject AdObjectPrefab;

		private bool m_LauchFromSpawner = false;

		private AdObject m_Object;
		private Point m_SpawnPoint = Point.Unspecified;
		/// <summary>
		/// Cell type as it was before Spawn overwrote it with Hill; Remove writes it back.
		/// </summary>
		private ObstacleType m_SpawnPointObstacle;

		const int m_SPAWN_TIME_SEC = 180;
		const string m_SPAWN_TIME_KEY = "ad_spawned_time";

		public bool LauchFromSpawner {
			get {
				return m_LauchFromSpawner;
			}

			set {
				m_LauchFromSpawner = value;
			}
		}

		void Awake()
		{
			Instance = this;
		}

		void Start() {
			IslandManager.Instance.OnIslandLoaded += Spawn;
		}

		private void Spawn() {

			// Unsubscribes first, so a later raise of the event does not place a second object.
			IslandManager.Instance.OnIslandLoaded -= Spawn;
			List<Point> spawnPoints = CalculateSpawnPoints();

			if(spawnPoints.Count == 0) {
				return;
			}

			m_Object = Instantiate(AdObjectPrefab);

			m_SpawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
			Vector3 spawnPos = MapManager.Instance.GetPositionByCellIndex(m_SpawnPoint);
			m_SpawnPointObstacle = MapManager.Instance.GetCellObstacleType(m_SpawnPoint);

			// On a build cell the height comes from the prefab's YAxisAligment instead of the cell
			// position.
			if(m_SpawnPointObstacle == ObstacleType.Build) {
				spawnPos = new Vector3(spawnPos.x, m_Object.YAxisAligment, spawnPos.z);
			}

			m_Object.transform.position = spawnPos;

			MapManager.Instance.SetCellObstacleType(m_SpawnPoint, ObstacleType.Hill);
		}

		/// <summary>
		/// Needs Spawn to have created the object and recorded its cell.
		/// </summary>
		public void Remove() {
			m_Object.HideObj();
			MapManager.Instance.SetCellObstacleType(m_SpawnPoint, m_SpawnPointObstacle);
		}

		public void SaveTime() {
			Debug.Log("Save time");
			PlayerPrefs.SetString(m_SPAWN_TIME_KEY, DateTime.Now.Ticks.ToString());
		}

		private bool CanSpawn() {

			string timeStr = PlayerPrefs.GetString(m_SPAWN_TIME_KEY, string.Empty);

			if(timeStr.Equals(string.Empty)) {
				return true;
			}

			// Example: a time saved 200 s ago gives delay 200 > 180, so true; a time saved 100 s
			// ago gives false.
			DateTime savedTime = new DateTime(long.Parse(timeStr));
			double delay = (DateTime.Now - savedTime).TotalSeconds;

			return delay > m_SPAWN_TIME_SEC;
		}


		private List<Point> CalculateSpawnPoints() {
			List<Point> res = new List<Point>();

			foreach(Point item in IslandManager.Instance.BuildTypeCells) {
				if(MapManager.Instance.GetCellObstacleType(item) == ObstacleType.Build) {
					res.Add(item);
				}
			}

			foreach(Point item in IslandManager.Instance.UnitPlacementPointList) {
				if(MapManager.Instance.GetCellObstacleType(item) == ObstacleType.UnitPlacement) {
					res.Add(item);
				}
			}

			List<Point> emptyCells = new List<Point>();
			emptyCells = MapManager.Instance.GetCellsListOfType(ObstacleType.None);

			foreach(Point item in emptyCells) {
				if(MapManager.Instance.GetCellObstacleType(item) == ObstacleType.None) {
					res.Add(item);
				}
			}

			return res;
		}

    }
}
