/*
 * Empty MonoBehaviour that declares no fields or methods.
 */
using melritec.unity.pirates.ui;
using UnityEngine;

namespace melritec.unity.pirates.island {

public class BuildingEditor : MonoBehaviour {



}
	
} // namespace
