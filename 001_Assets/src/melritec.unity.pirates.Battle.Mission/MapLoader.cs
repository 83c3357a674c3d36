/*
 * Saves and loads battle maps in a flat binary format. A map holds its size, land tiles,
 * structures and spawn points grouped by side. SaveMapToFile writes a .bytes file under
 * Assets/Resources/Maps. LoadMapFromFile reads it back through Resources.Load as a TextAsset.
 * Every field is a 32-bit integer, so the reader must consume them in exactly the writer's order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace melritec.unity.pirates.Battle.Mission
{
	public class MapLoader {

		static string MAPS_DIRECTORY = "Maps";

		public enum SpawnSide 
		{
			One,
			Two
		}

		public class MapData
		{
			public int MapSizeX;
			public int MapSizeY;

			List<LandData> m_LandData;
			List<StructureData> m_Structures;
			/// <summary>
			/// Each side's list is created on its first AddSpawnPoint. A side that was never added
			/// has no key at all.
			/// </summary>
			Dictionary<SpawnSide, List<Point>> m_SpawnPoints;

			public MapData(int mapSizeX, int mapSizeY)
			{
				MapSizeX = mapSizeX;
				MapSizeY = mapSizeY;
				m_LandData = new List<LandData>();
				m_Structures = new List<StructureData>();
				m_SpawnPoints = new Dictionary<SpawnSide, List<Point>>();
			}

			public void AddLand(LandData land)
			{
				m_LandData.Add(land);
			}

			public LandData[] GetLandData()
			{
				return m_LandData.ToArray();
			}

			public void AddStructure(StructureData structure)
			{
				m_Structures.Add(structure);
			}
				
			public StructureData[] GetStructureData()
			{
				return m_Structures.ToArray();
			}

			public void AddSpawnPoint(SpawnSide side, Point pt)
			{
				List<Point> sPts = null;
				if (m_SpawnPoints.ContainsKey(side))
				{
					sPts = m_SpawnPoints[side];
				}
				else
				{
					sPts = new List<Point>();
					m_SpawnPoints.Add(side, sPts);
				}

				sPts.Add(pt);
			}

			/// <summary>
			/// Returns the live dictionary rather than a copy, so callers that change it change the
			/// map.
			/// </summary>
			public Dictionary<SpawnSide, List<Point>> GetSpawnPoints()
			{
				return m_SpawnPoints;
			}

			/// <summary>
			/// Throws KeyNotFoundException when the side has no points. Otherwise it returns a new
			/// array.
			/// </summary>
			public Point[] GetSpawnPoints(SpawnSide side)
			{
				return m_SpawnPoints[side].ToArray();
			}
		}

		public class LandData
		{
			public Land.LandTypes LandType;
			public Point MapPosition;

			public LandData(Land.LandTypes landType, Point mapPt)
			{
				LandType = landType;
				MapPosition = mapPt;
			}
		}

		public class StructureData
		{
			public StructureTypes StructureType;
			public int Level;
			public Point MapPosition;

			public StructureData(StructureTypes structureType, int level, Point mapPt)
			{
				StructureType = structureType;
				Level = level;
				MapPosition = mapPt;
			}
		}


		public static void SaveMapToFile(string fileName, MapData data)
		{
			string mapsDirectory = "Assets/Resources/" + MAPS_DIRECTORY;
			if (!Directory.Exists(mapsDirectory))
				Directory.CreateDirectory(mapsDirectory);
			
			string filePath = string.Format("{0}/{1}.bytes", mapsDirectory, fileName);
			FileStream fs = File.Open(filePath, FileMode.OpenOrCreate); 
			BinaryWriter writer = new BinaryWriter(fs);

			// The layout is: sizeX and sizeY; the land count, then type, x and y for each land;
			// the structure count, then type, level, x and y for each structure; the side count,
			// then side, point count and each point's x and y.
			writer.Write(data.MapSizeX);
			writer.Write(data.MapSizeY);
			LandData[] lands = data.GetLandData();
			writer.Write(lands.Length);
			for (int i = 0; i < lands.Length; i++)
			{
				writer.Write((int)lands[i].LandType);
				writer.Write(lands[i].MapPosition.X);
				writer.Write(lands[i].MapPosition.Y);
			}
			StructureData[] structures = data.GetStructureData();
			writer.Write(structures.Length);
			for (int i = 0; i < structures.Length; i++)
			{
				writer.Write((int)structures[i].StructureType);
				writer.Write(structures[i].Level);
				writer.Write(structures[i].MapPosition.X);
				writer.Write(structures[i].MapPosition.Y);
			}
			Dictionary<SpawnSide, List<Point>> spawnPoints = data.GetSpawnPoints();
			writer.Write(spawnPoints.Count);
			foreach (SpawnSide side in spawnPoints.Keys)
			{
				List<Point> spawnPts = spawnPoints[side];
				writer.Write((int)side);
				writer.Write(spawnPts.Count);
				foreach (Point pt in spawnPts)
				{
					writer.Write(pt.X);
					writer.Write(pt.Y);
				}
			}
			writer.Close(); 

			Debug.Log("Map saved: " + filePath);
		}
			
		public static MapData LoadMapFromFile(string fileName)
		{
			string path = string.Format("{0}/{1}", MAPS_DIRECTORY, fileName);

			// The path has no extension because Resources.Load takes names relative to a Resources
			// folder. A missing file raises a UnityException.
			var file = Resources.Load(path) as TextAsset;

			if (file == null)
				throw new UnityException(path + " map not found");
					
			MemoryStream ms = new MemoryStream(file.bytes);

			BinaryReader reader = new BinaryReader(ms); 
			int mapSizeX = reader.ReadInt32();
			int mapSizeY = reader.ReadInt32();
			MapData data = new MapData(mapSizeX, mapSizeY);

			int landsCount = reader.ReadInt32();
			for (int i = 0; i < landsCount; i++)
			{
				Land.LandTypes type = (Land.LandTypes)reader.ReadInt32();
				Point pt = new Point(reader.ReadInt32(), reader.ReadInt32());
				LandData land = new LandData(type, pt);
				data.AddLand(land);
			}

			int structCount = reader.ReadInt32();
			for (int i = 0; i < structCount; i++)
			{
				StructureTypes structType = (StructureTypes)reader.ReadInt32();
				int level = reader.ReadInt32();
				Point pt = new Point(reader.ReadInt32(), reader.ReadInt32());
				StructureData structure = new StructureData(structType, level, pt);
				data.AddStructure(structure);
			}

			// Points for a side are appended in file order. A side listed twice simply extends the
			// same list.
			int spawnsCount = reader.ReadInt32();
			for (int i = 0; i < spawnsCount; i++)
			{
				SpawnSide side = (SpawnSide)reader.ReadInt32();
				int spawnPtsCount = reader.ReadInt32();
				for(int j = 0; j < spawnPtsCount; j++)
				{
					Point spawnPt = new Point(reader.ReadInt32(), reader.ReadInt32());
					data.AddSpawnPoint(side, spawnPt);
				}
			}

			Debug.Log("Map loaded: " + path);
			return data;
		}
	}
}
