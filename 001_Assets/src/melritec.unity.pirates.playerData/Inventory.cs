using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData
{
    public class Inventory
    {
        private readonly List<InventoryItem> m_Items = new List<InventoryItem>();

        public Inventory(ISFSArray inventoryItemsInfo, ISFSArray equipmentItemsInfo)
        {
            foreach (ISFSObject info in inventoryItemsInfo)
            {
                m_Items.Add(new InventoryItem(ParseItemType(info), InventoryItemClass.None, info.GetInt("dropChance"), 0, info.GetInt("crystalCost"), info.GetInt("goldCost")));
            }

            foreach (ISFSObject info in equipmentItemsInfo)
            {
                m_Items.Add(new EquipableInventoryItem(ParseItemType(info), 0, info.GetInt("crystalCost"),
                    (ResourceTypes)Enum.Parse(typeof(ResourceTypes), info.GetUtfString("currency")),
                    (CharacterData.HeroParams)Enum.Parse(typeof(CharacterData.HeroParams), info.GetUtfString("heroParamType")),
                    info.GetInt("boostedLevel"), info.GetInt("sellCost")));
            }
        }

        private static InventoryItemType ParseItemType(ISFSObject data)
        {
            return (InventoryItemType)Enum.Parse(typeof(InventoryItemType), data.GetUtfString("itemType"));
        }

        public InventoryItem GetInventoryItem(InventoryItemType itemType)
        {
            return m_Items.Find(item => item.ItemType == itemType);
        }

        // Reward ids count the item types from 1 (UIElement_DailyRewardItem).
        public InventoryItem GetInventoryItem(int itemId)
        {
            return GetInventoryItem((InventoryItemType)(itemId - 1));
        }

        public List<InventoryItem> GetInventoryItems(InventoryItemClass itemClass = InventoryItemClass.None)
        {
            return m_Items.FindAll(item => item.ItemClass == itemClass && item.Count > 0);
        }

        public bool ContainsItem(InventoryItemType itemType)
        {
            return GetInventoryItem(itemType).Count > 0;
        }

        public void AddItem(InventoryItemType itemType, int count = 1)
        {
            GetInventoryItem(itemType).Count += count;
        }

        public void AddItem(int itemId, int count)
        {
            GetInventoryItem(itemId).Count += count;
        }

        public void AddItems(ISFSArray items)
        {
            foreach (ISFSObject item in items)
            {
                AddItem(ParseItemType(item), item.GetInt("count"));
            }
        }

        public void RemoveItem(InventoryItemType itemType, int count = 1)
        {
            InventoryItem item = GetInventoryItem(itemType);
            item.Count = Math.Max(item.Count - count, 0);
        }
    }
}
