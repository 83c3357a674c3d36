/*
 * Inspector holder for the prefab that ShellHoleEffect spawns on each hit.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class ShellHoleHit : MonoBehaviour
	{
		public GameObject HitPrefab;
	}
}
