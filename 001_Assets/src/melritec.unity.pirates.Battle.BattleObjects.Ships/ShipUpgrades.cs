using System;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	/// <summary>
	/// класс описывает все улучшения кораблей
	/// </summary>
	[Serializable]
	public class ShipUpgrades
	{
		/// <summary>
		/// Upgrade sets for all ships, stored by Unity serialization.
		/// </summary>
		public ShipUpgrade[] ShipUpgradesList;
	}
}
