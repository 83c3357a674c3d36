using System;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	/// <summary>
	/// класс описывает улучшения конкретного корабля
	/// </summary>
	[Serializable]
	public class ShipUpgrade
	{
		/// <summary>
		/// Instantiated upgrade objects, indexed by UpgradeTypes value.
		/// </summary>
		public GameObject[] Upgrades;

		public ShipUpgrade()
		{
	        Upgrades = new GameObject[5];
		}
	}
}
