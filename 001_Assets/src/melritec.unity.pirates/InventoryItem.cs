using System;

namespace melritec.unity.pirates
{
    public class InventoryItem : BaseInventoryItem
    {
        public int CrystalCost;
        public int GoldCost;

        public InventoryItem(InventoryItemType itemType, InventoryItemClass itemClass, int dropChance, int itemCount, int crystalCost, int goldCost)
            : base(itemType, itemClass, dropChance, itemCount)
        {
            CrystalCost = crystalCost;
            GoldCost = goldCost;
        }

        // Items as the server sends them in one string: "ItemType,Count|ItemType,Count".
        public static InventoryItem[] Parse(string data)
        {
            string[] items = data.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            InventoryItem[] result = new InventoryItem[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                string[] pair = items[i].Split(',');
                InventoryItemType type = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), pair[0].Trim());
                result[i] = new InventoryItem(type, InventoryItemClass.None, 0, int.Parse(pair[1].Trim()), 0, 0);
            }
            return result;
        }
    }
}
