/*
 * Spawns marker prefabs at world positions and keeps every spawned instance so that ClearMarkers
 * can destroy them all together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.pirates.Battle.BattleObjects
{
	public class MarkersController : MonoBehaviour
	{
		public enum MarkerTypes
		{
			AttackMarker = 0,
			SelfMarker = 1,
			/// <summary>
			/// Enemy and Own share values with AttackMarker and SelfMarker, so they select the same
			/// prefabs.
			/// </summary>
			Enemy = AttackMarker,
			Own = SelfMarker,
		}

		public static MarkersController Instance;
		public  GameObject[] 				Markers;
		private List<GameObject>			m_AttackMarkers = new List<GameObject>();

		private void Awake()
		{
			Instance = this;
		}

		public void ShowMarkers(List<Vector3> posList, MarkersController.MarkerTypes markerType)
		{
			foreach (Vector3 pos in posList)
				ShowMarker(pos, markerType);
		}

		public void ShowMarker(Vector3 pos, MarkersController.MarkerTypes markerType)
		{
			// The enum value indexes Markers, so the array needs at least two prefabs.
			GameObject marker = Object.Instantiate(Markers[(int)markerType], pos, Quaternion.identity) as GameObject;
			m_AttackMarkers.Add(marker);
		}

		public void ClearMarkers()
		{
			for (int i = 0; i < m_AttackMarkers.Count; i++)
			{
				Destroy(m_AttackMarkers[i]);	
			}
			// Emptying the list keeps destroyed markers from being destroyed again on a later
			// clear.
			m_AttackMarkers.Clear();
		}
	}
}
