/*
 * Holds three public inspector fields, typed PrefabsLibrary, MapGenerator and
 * BattlePrefabsLibrary, and defines no methods.
 */
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.island;
using melritec.unity.pirates.map;
using UnityEngine;

public class MapPointParser : MonoBehaviour
{
	public PrefabsLibrary PL;
	public MapGenerator MG;
	public BattlePrefabsLibrary BPL;
}
