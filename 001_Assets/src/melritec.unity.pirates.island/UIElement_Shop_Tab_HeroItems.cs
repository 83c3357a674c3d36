/*
 * Copies each hero item slot's buy currency, crystal cost, owned count and boost stat from the
 * player's inventory entry of the same item type.
 */
using melritec.unity.pirates.global;

namespace melritec.unity.pirates.island
{
    public class UIElement_Shop_Tab_HeroItems : IslandShopTab
    {
        public override void Load()
        {
            base.Load();

            for (int i = 0; i < Items.Count; i++)
            {
                IslandHeroItemsShopItem item = Items[i].GetComponent<IslandHeroItemsShopItem>();
				
				// The cast requires that entry to be an EquipableInventoryItem; any other type
				// throws here.
				EquipableInventoryItem playerEquipItem = (EquipableInventoryItem)GameSettings.Instance.Player.PlayerInventory.GetInventoryItem(item.ItemType);
				item.ResourceType = playerEquipItem.BuyResourceType;
				item.ItemCost = playerEquipItem.CrystalCost;
				item.ItemCount = playerEquipItem.Count;
				item.BoostStat.text = "+"+playerEquipItem.BoostedLevel;
				item.BoostIcon.spriteName = playerEquipItem.BoostedStat.ToString();
            }
        }
    }
}
