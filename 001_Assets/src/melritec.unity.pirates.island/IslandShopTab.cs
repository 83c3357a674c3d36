using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.playerData.tables;

namespace melritec.unity.pirates.island
{
    // A shop page: its items are the children of its first child (the scrolled grid).
    public class IslandShopTab : MonoBehaviour
    {
        public IslandShopManager.TabTypes Type;
        public UILabel TitleLabel;

        public List<UIButtonClick> Items = new List<UIButtonClick>();

        private const float m_ITEM_WIDTH = 477f;
        private static readonly Color32 m_RequireColor = new Color32(255, 79, 79, 255);

        public virtual void Load()
        {
            Items = new List<UIButtonClick>();
            Transform grid = transform.GetChild(0);
            for (int i = 0; i < grid.childCount; i++)
            {
                UIButtonClick item = grid.GetChild(i).GetComponent<UIButtonClick>();
                if (item != null)
                {
                    item.AddCallback(ItemClickHandler);
                }
                Items.Add(item);
            }
        }

        public IslandTreasureShopItem InsertTreasureItem(int index, IslandTreasureShopItem prefab)
        {
            IslandTreasureShopItem item = Instantiate(prefab, transform.GetChild(0));
            Items.Insert(index, item.GetComponent<UIButtonClick>());
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] != null)
                {
                    Items[i].transform.localPosition = new Vector3(i * m_ITEM_WIDTH, 0f, 0f);
                }
            }
            return item;
        }

        protected void SetPortRequire(IslandBuildingShopItem item, StructuresBuildData data, int portLevel)
        {
            item.PortRequired = true;
            SetRequire(item, LocalizationManager.GetText("UpgradePortLevel") + " " + portLevel);
        }

        protected void SetGuildRequire(IslandBuildingShopItem item, StructuresBuildData data, int guildLevel)
        {
            item.GuildRequired = true;
            SetRequire(item, LocalizationManager.GetText("UpgradeGuildLevel") + " " + guildLevel);
        }

        protected void SetItemCount(IslandBuildingShopItem item)
        {
            int count = IslandManager.Instance.PossibleStructureCount[(int)item.StructureType].CurCount;
            item.CountLabel.text = string.Format("{0}/{1}", count, item.AvailableStructureCount);
            if (count >= item.AvailableStructureCount)
            {
                item.DisableItem();
            }
        }

        protected void SetAdditionalInfo(IslandBuildingShopItem item, StructuresBuildData data)
        {
            if (item.ItemIcon != null)
            {
                item.ItemIcon.spriteName = data.StructureType.ToString();
            }
        }

        private void SetRequire(IslandBuildingShopItem item, string text)
        {
            item.CostLabel.text = text;
            item.CostLabel.color = m_RequireColor;
            item.MoneyTypeIcon.gameObject.SetActive(false);
        }

        private void ItemClickHandler(object sender)
        {
            UIButtonClick button = (UIButtonClick)sender;

            IslandBuildingShopItem building = button.GetComponent<IslandBuildingShopItem>();
            if (building != null)
            {
                building.OnBuildingBuy(building.StructureType, building.ResourceType);
                return;
            }

            IslandHeroItemsShopItem heroItem = button.GetComponent<IslandHeroItemsShopItem>();
            if (heroItem != null)
            {
                heroItem.OnItemBuy();
                return;
            }

            IslandShieldShopItem shield = button.GetComponent<IslandShieldShopItem>();
            if (shield != null)
            {
                shield.OnShieldBuy();
                return;
            }

            IslandTreasureShopItem treasure = button.GetComponent<IslandTreasureShopItem>();
            if (treasure != null)
            {
                treasure.OnTreasureBuy();
            }
        }
    }
}
