/*
 * Extends the hex map manager with editable lists of lands, buildings and spawn points, each tied
 * to a map cell. Adds do not check for duplicates, so one cell can hold several entries; lookups
 * and removals scan linearly and act on the first match. SetMapSize repeats the base sizing but
 * hides rather than overrides it, so a call through a MapManager reference runs the base version.
 */
using System.Collections.Generic;
using melritec.unity.pirates.island;
using UnityEngine;

namespace melritec.unity.pirates {
	public class MapManagerSave : MapManager {
		public List<Land> Lands    = new List<Land>();
		public List<IslandBuilding> Buildings = new List<IslandBuilding>();
		
		public List<SpawnPointData> SpawnPoints = new List<SpawnPointData>();
		
		/// <summary>
		/// Stores the cell as two ints next to the faction and scene object.
		/// </summary>
		[System.Serializable]
		public class SpawnPointData
		{
			public Faction SpawnFaction;
			public int     PointX;
			public int     PointY;
            public GameObject Obj;
			public SpawnPointData(Faction fact, Point pt, GameObject obj)
			{
				SpawnFaction = fact;
				PointX = pt.X;
				PointY = pt.Y;
				Obj = obj;
			}
		}
		
		public void SetMapSize(int sizeX, int sizeY){
			MapSizeX   = sizeX;
			MapSizeY   = sizeY;
			HexagonCell.Init(HexagonOrientation.Flat, 1.44f);
			Vector2 v = new Vector2(HexagonCell.Part * sizeX, HexagonCell.Height * sizeY);
			v.y += HexagonCell.Height/ 2;
			v.x += HexagonCell.H;
			BoxCollider box = GetComponent<BoxCollider>();
			box.size = new Vector3(v.x, 0.1f, v.y);
			
			Init();
		}
		
		
		public Land GetIslandAtPoing(Point pt)
		{
			for (int i = 0; i < Lands.Count; i++) {
				if(pt == Lands[i].MapPosition) {
					return Lands[i];
				}
			}
			return null;
		}
		
		public void AddIsland(Land land)
		{
			Lands.Add(land);
		}

		public void RemoveIslandAtPoint(Point pt)
		{
			for (int i = 0; i < Lands.Count; i++) {
				if(pt == Lands[i].MapPosition) {
					Lands.RemoveAt(i);
					break;
				}
			}
		}
		
		public void AddSpawnPoint(Faction faction, Point pt, GameObject spawnObj)
		{
			SpawnPoints.Add(new SpawnPointData(faction, pt, spawnObj));
		}
		
		public void RemoveSpawnPoint(Point pt)
		{
			for (int i = 0; i < SpawnPoints.Count; i++) {
				if(SpawnPoints[i].PointX == pt.X && SpawnPoints[i].PointY == pt.Y) {
					SpawnPoints.RemoveAt(i);
					break;
				}
			}
		}
		
		/// <summary>
		/// Returns null when no spawn point sits on the cell.
		/// </summary>
		public SpawnPointData GetSpawnPointAtPointOrNull(Point pt)
		{
			for (int i = 0; i < SpawnPoints.Count; i++) {
				if (SpawnPoints[i].PointX == pt.X && SpawnPoints[i].PointY == pt.Y) {
					return SpawnPoints[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps list order and returns an empty array when the faction has no spawn points.
		/// </summary>
		public Point[] GetSpawnPoints(Faction fact) {
			List<Point> res = new List<Point>();
			foreach(SpawnPointData spd in SpawnPoints) {
				if(spd.SpawnFaction == fact) {
					res.Add(new Point(spd.PointX, spd.PointY));
				}
			}
			return res.ToArray();
		}

		
		public IslandBuilding GetBuidingAtPoing(Point pt)
		{
			for (int i = 0; i < Buildings.Count; i++) {
				if(pt == Buildings[i].MapPosition) {
					return Buildings[i];
				}
			}
			return null;
		}
		
		public void AddBuilding(IslandBuilding land)
		{
			Buildings.Add(land);
		}

		public void RemoveBuildingAtPoint(Point pt)
		{
			for (int i = 0; i < Buildings.Count; i++) {
				if(pt == Buildings[i].MapPosition) {
					Buildings.RemoveAt(i);
					break;
				}
			}
		}
	}
}
