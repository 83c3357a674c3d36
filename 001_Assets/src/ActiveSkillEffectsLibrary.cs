/*
 * Scene singleton holding the effect prefabs that the active skills instantiate. Awake stores the
 * latest instance in Instance, and Lightning and Meteorite also use that instance to host their
 * coroutines.
 */
using UnityEngine;

public class ActiveSkillEffectsLibrary : MonoBehaviour {
	public static ActiveSkillEffectsLibrary Instance;
	public GameObject MeteoriteCastPrefab;
	public GameObject MeteoriteContactPrefab;
	public GameObject FreezePrefab;
	public GameObject LightningPrefab;
	public GameObject WetPowderPrefab;
	public GameObject WetPowderIdlePrefab;
	public GameObject LuckPrefab;
	public GameObject RecoveryPrefab;
	public GameObject PetrificationPrefab;
	public GameObject KrakenPrefab;
	public GameObject InfluencePrefab;
	public GameObject DevilFishPrefab;

	private void Awake() {
		Instance = this;
	}
}
