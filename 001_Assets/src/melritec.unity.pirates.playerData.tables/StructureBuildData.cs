/*
 * Keeps build rules for each structure type, loaded from the server: cost, build time, required
 * port level, available count and the resource that pays for the build. SetBuildStructureData
 * replaces the table and parses type names into enums. GetBuildStructureData returns the one
 * shared cached instance. For buoys and both bomb kinds, it first overwrites that instance's
 * AvailableCount with the current port upgrade's limit, so every holder of the object sees the new
 * value. ShowList writes each type and its count to the error log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using Sfs2X.Entities.Data;
namespace melritec.unity.pirates.playerData.tables
{
	public class StructuresBuildData
	{
		private static Dictionary<StructureTypes, StructuresBuildData> m_StructuresData = new Dictionary<StructureTypes, StructuresBuildData>();

		public int BuildCost;
		public int BuildTime;
		public int PortLevel;
		public int AvailableCount;
		public StructureTypes StructureType;
		public ResourceTypes ResourceType;
		
		public StructuresBuildData (int buildCost, int buildTime, int portLevel, int availableCount, StructureTypes structureType, ResourceTypes resourceType)
		{
			BuildCost = buildCost;
			BuildTime = buildTime;
			PortLevel = portLevel;
			AvailableCount = availableCount;
			StructureType = structureType;
			ResourceType = resourceType;
		}

		public static void SetBuildStructureData(ISFSArray data)
		{
				if(m_StructuresData.Count > 0)
					m_StructuresData.Clear ();
				foreach(SFSObject element in data)
				{
					// Enum.Parse throws on a name that is not in StructureTypes or ResourceTypes,
					// and Add throws if a type repeats.
					StructureTypes type = (StructureTypes)Enum.Parse(typeof(StructureTypes), element.GetUtfString ("structureType"));
					StructuresBuildData resourceData = new StructuresBuildData (element.GetInt ("buildCost"), element.GetInt ("buildTimeSeconds"), element.GetInt ("portLevel"), element.GetInt ("buildAvailableCount"), type, (ResourceTypes)Enum.Parse (typeof(ResourceTypes), element.GetUtfString ("buildResourceType")));
					m_StructuresData.Add (type, resourceData);
				}
		}

		public static StructuresBuildData GetBuildStructureData(StructureTypes structureType)
		{
			// Throws KeyNotFoundException if the type was never loaded.
			StructuresBuildData data = m_StructuresData [structureType];
			if (structureType == StructureTypes.Buoy)
			{
				// Changes the cached entry in place; other structure types keep the count the
				// server sent.
				data.AvailableCount = Port.Instance.CurrentUpgrade.BuoyAvaliable;
			} else if (structureType == StructureTypes.SmallBomb)
			{
                data.AvailableCount = Port.Instance.CurrentUpgrade.SmallBombAvailable;
			} else if (structureType == StructureTypes.BigBomb)
			{
				data.AvailableCount = Port.Instance.CurrentUpgrade.BigBombAvailable;
			}
			return data;
		}
		
		public static void ShowList()
		{
			foreach (StructuresBuildData data in m_StructuresData.Values)
			{
				Debug.LogError(data.StructureType+" "+data.AvailableCount);
			}
		}
	}
}
