/*
 * Holds one ship's cannon groups for UnitAnimationHelper to sort by direction.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
	public class UnitCannonPlacement : MonoBehaviour
	{
		public Battle.BattleObjects.Ships.ShootShip.ShootingPos[] CannonPlacements;
	}
}
