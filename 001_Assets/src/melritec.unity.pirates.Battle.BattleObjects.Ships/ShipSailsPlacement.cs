using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class ShipSailsPlacement : MonoBehaviour
	{
		/// <summary>
		/// The renderer whose material Ship.Init uses for sail colour and decal.
		/// </summary>
		public Renderer SailsRenderer;
	}
}
