/*
 * Describes one mission objective: its type, serialized scene references, status and an optional
 * localization ID. Both constructors set every serialized array to empty and EndWhenFailed to
 * true, and the second also attaches a building list. MissionDescription looks up the custom ID
 * when one is set; otherwise it builds the key from the type name, so a type named X uses the key
 * "XObjective".
 */
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
	[System.Serializable]
	public class MissionObjective
	{
		public MissionObjectiveTypes missionObjectiveType;
		public RespawnPoint[] unitsRespawn;
		public GameObject[] unitsObjects;
		public GameObject[] buildingsObjects;
		public GameObject[] points;
		public MissionObjectiveStatus status; 
		public string MissionDesriptionID;

		/// <summary>
		/// These runtime lists are not serialized and stay null unless a constructor sets them.
		/// </summary>
		[System.NonSerialized]
		public List<Unit> units;
		[System.NonSerialized]
		public List<Building> buildings;
		[System.NonSerialized]
		public List<GameObject> effectMarkers;
		public bool EndWhenFailed;
		public MissionObjective(MissionObjectiveTypes MissionObjectiveType)
		{
			missionObjectiveType = MissionObjectiveType;
			unitsRespawn = new RespawnPoint[0];
			unitsObjects = new GameObject[0];
			buildingsObjects = new GameObject[0];
			points = new GameObject[0];
			EndWhenFailed = true;
		}
		
		public MissionObjective(MissionObjectiveTypes MissionObjectiveType, System.Collections.Generic.List<Building> Buildings)
		{
			missionObjectiveType = MissionObjectiveType;
			unitsRespawn = new RespawnPoint[0];
			unitsObjects = new GameObject[0];
			buildingsObjects = new GameObject[0];
			points = new GameObject[0];
			buildings = Buildings;
			EndWhenFailed = true;
		}

		public string MissionDescription {
			get {
				if (string.IsNullOrEmpty(MissionDesriptionID)) {
					return LocalizationManager.GetText((missionObjectiveType.ToString()+"Objective"));
				}
				else
					return LocalizationManager.GetText (MissionDesriptionID);
			}
		}
	}
}
