/*
 * Contract for a user of the input controller: resetting clicks and checking range, picking and
 * releasing an object against a collider, and supplying the moving object's atlas and sprite.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
	public interface iPlayerCharacterInputControllerUser
	{
		void ResetClickData();

		bool ClickedObjectIsInRange();
		
		void PickObject();

		bool PickedObjectIsInRange();
		
		UIAtlas AssignMovingObjectAtlas();

		string AssignMovingObjectSprite();

		void ReleasePickedObject(Collider collider);

		void PickedObjectReleased();
	}
}
