/*
 * Writes a map's size, land tiles, structures and per-faction spawn points to a little-endian
 * binary file, and reads them back. Callers fill a MapData by adding entries. SaveMapToFile then
 * writes it under Assets/Resources/Maps with a .bytes extension. LoadMapFromFile later fetches the
 * same data through Unity's Resources system as a TextAsset and rebuilds a MapData. Both methods
 * follow one fixed field order, so a change to what one writes or reads must be mirrored in the
 * other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using melritec.unity;
using melritec.unity.pirates;
using pirates = melritec.unity.pirates;

public class MapLoader
{
	/// <summary>
	/// Both methods use this folder: saving prefixes Assets/Resources/, and Resources.Load paths
	/// are relative to a Resources folder, so both resolve to the same place.
	/// </summary>
	private static string MAPS_DIRECTORY = "Maps";
	public class MapData
	{
		public int MapSizeX;
		public int MapSizeY;
		private List<LandData> m_LandData;
		private List<StructureData> m_Structures;
		/// <summary>
		/// Spawn points are grouped by faction, and a faction gets a key only when its first point
		/// is added.
		/// </summary>
		private Dictionary<pirates.Faction, List<Point>> m_SpawnPoints;
		public MapData(int mapSizeX, int mapSizeY)
		{
			MapSizeX = mapSizeX;
			MapSizeY = mapSizeY;
			m_LandData = new List<LandData>();
			m_Structures = new List<StructureData>();
			m_SpawnPoints = new Dictionary<pirates.Faction, List<Point>>();
		}

		public void AddLand(LandData land)
		{
			m_LandData.Add(land);
		}

		/// <summary>
		/// ToArray returns a new array, so callers cannot change the stored list through it.
		/// </summary>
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

		public void AddSpawnPoint(pirates.Faction faction, Point pt)
		{
			List<Point> fact = null;
			if(m_SpawnPoints.ContainsKey(faction))
			{
				fact = m_SpawnPoints[faction];
			}
			else
			{
				fact = new List<Point>();
				m_SpawnPoints.Add(faction, fact);
			}
			fact.Add(pt);
		}

		/// <summary>
		/// Returns the live dictionary, so a caller's changes alter this MapData.
		/// </summary>
		public Dictionary<pirates.Faction, List<Point>> GetSpawnPoints()
		{
			return m_SpawnPoints;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a faction that never received a spawn point.
		/// </summary>
		public Point[] GetSpawnPoints(pirates.Faction faction)
		{
			return m_SpawnPoints[faction].ToArray();
		}
	}

	public class LandData
	{
		public pirates.Land.LandTypes LandType;
		public Point MapPosition;
		public LandData(pirates.Land.LandTypes landType, Point mapPt)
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
		string dataDirectory = "Assets/Resources/" + MAPS_DIRECTORY;
		if(!Directory.Exists(dataDirectory))
		{
			Directory.CreateDirectory(dataDirectory);
		}
		
		// The .bytes extension lets Unity import the file as a TextAsset, whose raw bytes the
		// loader reads.
		string data_path = String.Format("{0}/{1}.bytes", dataDirectory, fileName);
		using (BinaryWriter writer = new BinaryWriter(File.Open(data_path, FileMode.OpenOrCreate)))
		{
			// The layout is sizeX, sizeY, then three count-prefixed sections (lands, structures,
			// spawns), with each enum stored as its int value.
			writer.Write(data.MapSizeX);
			writer.Write(data.MapSizeY);

			LandData[] lands = data.GetLandData();
			writer.Write(lands.Length);
			for(int i = 0; i < lands.Length; i++)
			{
				writer.Write((int)lands[i].LandType);
				writer.Write(lands[i].MapPosition.X);
				writer.Write(lands[i].MapPosition.Y);
			}

			StructureData[] structures = data.GetStructureData();
			writer.Write(structures.Length);
			for(int i = 0; i < structures.Length; i++)
			{
				writer.Write((int)structures[i].StructureType);
				writer.Write(structures[i].Level);
				writer.Write(structures[i].MapPosition.X);
				writer.Write(structures[i].MapPosition.Y);
			}

			Dictionary<pirates.Faction, List<Point>> spawnData = data.GetSpawnPoints();
			// The spawn section is the faction count, then for each faction its id, its point
			// count and that many X,Y pairs; for example, one faction with 3 points gives 1, id,
			// 3, then 6 coordinates.
			writer.Write(spawnData.Count);

			foreach(pirates.Faction fact in spawnData.Keys)
			{
				List<Point> spawns = spawnData[fact];
				writer.Write((int)fact);
				writer.Write(spawns.Count);
				foreach(Point pt in spawns)
				{
					writer.Write(pt.X);
					writer.Write(pt.Y);
				}
			}
		}

		Debug.Log("Map saved: " + data_path);
	}

	public static MapData LoadMapFromFile(string fileName)
	{
		// The path has no extension because Resources.Load expects none, so a file saved as
		// Maps/level1.bytes loads as Maps/level1.
		string data_path = String.Format("{0}/{1}", MAPS_DIRECTORY, fileName);
		TextAsset tt = Resources.Load(data_path) as TextAsset;
		if(tt == null)
		{
			throw new UnityException(data_path + " map not found");
		}
		// Disposing the BinaryReader at the end of the using block also closes this stream.
		Stream stream = new MemoryStream(tt.bytes);

		using (BinaryReader reader = new BinaryReader(stream))
		{
			int mapSizeX = reader.ReadInt32();
			int mapSizeY = reader.ReadInt32();
			MapData mdata = new MapData(mapSizeX, mapSizeY);

			int len = reader.ReadInt32();
			for(int i = 0; i < len; i++)
			{
				// Ints are cast back to enums without a check, so a value with no matching member
				// still loads.
				pirates.Land.LandTypes type = (pirates.Land.LandTypes)reader.ReadInt32();
				Point pt = new Point(reader.ReadInt32(), reader.ReadInt32());
				LandData land = new LandData(type, pt);

				mdata.AddLand(land);
			}

			len = reader.ReadInt32();
			for(int i = 0; i < len; i++)
			{
				StructureTypes structureType = (StructureTypes)reader.ReadInt32();
				int level = reader.ReadInt32();
				Point pt = new Point(reader.ReadInt32(), reader.ReadInt32());
				StructureData struct_data = new StructureData(structureType, level, pt);
				
				mdata.AddStructure(struct_data);
			}

			
			// Spawn points go through AddSpawnPoint, which rebuilds the per-faction grouping.
			len = reader.ReadInt32();
			for(int i = 0; i < len; i++)
			{
				pirates.Faction fact = (pirates.Faction)reader.ReadInt32();
				int spawnsCnt = reader.ReadInt32();
				for(int spawnCnt = 0; spawnCnt < spawnsCnt; ++spawnCnt)
				{
					mdata.AddSpawnPoint(fact, new Point(reader.ReadInt32(), reader.ReadInt32()));
				}
			}

			Debug.Log("Map loaded: " + data_path);
			return mdata;
		}
	}
}
