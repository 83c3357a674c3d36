/*
 * Adds one Unity GameObject reference, FireEffect, to the inherited cannon placement data.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
	public class ArtilleryCannonPlacement : UnitCannonPlacement
	{
		public GameObject FireEffect;
	}
}
