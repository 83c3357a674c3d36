using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class ShipCannonPlacement : MonoBehaviour
	{
		/// <summary>
		/// Shooting positions for a ship's cannons, set on the ship's model.
		/// </summary>
		public ShootShip.ShootingPos[] CannonPlacements;
	}
}
