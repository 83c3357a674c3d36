using UnityEngine;

namespace melritec.unity.pirates
{
	public class UnitCannonPlacement : MonoBehaviour
	{
		public Unit.ShootingPos[] CannonPlacements;
	}
}
