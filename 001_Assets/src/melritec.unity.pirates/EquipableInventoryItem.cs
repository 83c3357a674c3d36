using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates
{
    public class EquipableInventoryItem : InventoryItem
    {
        public CharacterData.HeroParams BoostedStat;
        public int BoostedLevel;
        public int SellCost;
        public ResourceTypes BuyResourceType;

        public EquipableInventoryItem(InventoryItemType itemType, int itemCount, int cost, ResourceTypes buyResourceType,
            CharacterData.HeroParams boostedStat, int boostedLevel, int sellCost)
            : base(itemType, InventoryItemClass.Equipable, 0, itemCount, cost, 0)
        {
            BuyResourceType = buyResourceType;
            BoostedStat = boostedStat;
            BoostedLevel = boostedLevel;
            SellCost = sellCost;
        }
    }
}
