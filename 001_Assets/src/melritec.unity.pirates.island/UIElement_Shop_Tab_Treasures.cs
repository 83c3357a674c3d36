/*
 * Fills each crystal pack item from the pack table, then, for a player with IsPayment false, puts
 * a starter pack at the front while its offer time has not run out.
 */
using melritec.unity.pirates.ui.island;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.global;

namespace melritec.unity.pirates.island
{
    public class UIElement_Shop_Tab_Treasures : IslandShopTab
    {
        public override void Load()
        {
            base.Load();
            
            for (int i = 0; i < Items.Count; ++i)
            {
                IslandCrystalPackItem item = Items[i].GetComponent<IslandCrystalPackItem>();

                // Items without a crystal pack component are left as they are.
                if (item != null)
                {
                    CrystallPacksData.CrystalPackData data = CrystallPacksData.GetCrystallPackData(item.PackType);

                    item.AmountLabel.text = data.CrystalsAmount.ToString();
                    item.CostLabel.text = data.Price;
                    item.MarketCost = data.Price;
                    
                    item.EnableSale(data.SalePercent);
                    item.EnablePackType(data.SpecialOffer);
                }
            }

            if (!GameSettings.Instance.Player.PlayerCharacter.IsPayment)
            {
				// No starter pack is added while StartGameServerTime is zero or below.
				if (IslandUIManager.Instance.StartGameServerTime <= 0) return;

                CrystallPacksData.CrystalPackTypes packType = CrystallPacksData.CrystalPackTypes.Android_Pack_Starter;

                // Both times are in milliseconds, so dividing by 1000 gives seconds since account
                // creation; example: 600000 ms apart gives 600 seconds.
                long avSeconds = ((IslandUIManager.Instance.StartGameServerTime - (long)GameSettings.Instance.Player.PlayerCharacter.CreateAccountDate) / 1000);
                // Example: AvailableSeconds 3600 minus 600 elapsed leaves 3000 above zero, so the
                // pack is shown.
                if (CrystallPacksData.GetCrystallPackData(packType).AvailableSeconds - avSeconds > 0)
                {
                    CrystallPacksData.CrystalPackData data = CrystallPacksData.GetCrystallPackData(packType);

                    // Index 0 puts the pack first; the cast requires the inserted item to be an
                    // IslandBeginnersSetCrystalPackItem.
                    IslandBeginnersSetCrystalPackItem beginnerSetItem = (IslandBeginnersSetCrystalPackItem)InsertTreasureItem(0, IslandShopManager.Instance.BeginnerSetItem);
                    beginnerSetItem.PackType = packType;
                    beginnerSetItem.AmountLabel.text = data.CrystalsAmount.ToString();
                    beginnerSetItem.CostLabel.text = data.Price;

                    
                    beginnerSetItem.GetComponent<UIButtonClick>().AddCallback(beginnerSetItem.ButtonClickHandler);
                }
            }
        }
    }
}
