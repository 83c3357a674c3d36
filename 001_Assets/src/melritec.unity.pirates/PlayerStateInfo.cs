/*
 * Serializable data holders. Upgrade pairs a type and level with its gold and item costs, a value
 * and a duration in seconds; ShipUpgrade holds a GameObject array.
 */
using System;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates
{
	[Serializable]
	public class Upgrade
	{
		public UpgradeTypes UpgradeType;
		public int UpgradeLevel;
		public int GoldCost;
		public BaseInventoryItem[] ItemsRequired;
		public int Value;
		public int UpgradeSeconds;

		public Upgrade(UpgradeTypes upgrType, int level, int goldCost, BaseInventoryItem[] items, int value, int upgradeSeconds )
		{
			UpgradeType = upgrType;
			UpgradeLevel = level;
			GoldCost = goldCost;
			// The array reference is stored as given, not copied.
			ItemsRequired = items;
			Value = value;
			UpgradeSeconds = upgradeSeconds;    // this is the time
		}

	}

	[Serializable]
	public class ShipUpgrade
	{
		public GameObject[] Upgrades;
	}
}
