/*
 * A serializable record of an inventory item's type, class, drop chance and count, copied straight
 * from the constructor arguments without checks.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
	[System.Serializable]
	public class BaseInventoryItem
	{
		public InventoryItemType ItemType;
		public InventoryItemClass ItemClass;
		public int DropChance;
		public int Count;

		public BaseInventoryItem (InventoryItemType itemType, InventoryItemClass itemClass, int dropChance, int itemCount)
		{
			ItemType = itemType;
			ItemClass = itemClass;
			DropChance = dropChance;
			Count = itemCount;

		}
	}
}
