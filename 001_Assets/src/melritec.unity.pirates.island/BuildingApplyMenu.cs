/*
 * Component holding two inspector-assigned button references, OK and Cancel, for a building apply
 * menu; it has no behaviour of its own.
 */
using UnityEngine;

//======================================================================

namespace melritec.unity.pirates.island {

	public class BuildingApplyMenu : MonoBehaviour {

	public  UIButtonClick OK;
	public  UIButtonClick Cancel;

	//======================================================================
}

//======================================================================
	
} // namespace
