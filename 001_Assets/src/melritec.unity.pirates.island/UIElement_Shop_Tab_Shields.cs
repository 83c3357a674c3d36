/*
 * Fills in the shields tab of the island shop after the base tab has loaded. Each item that has no
 * IslandBuildingShopItem but has an IslandShieldShopItem gets its localized name, cost and shield
 * duration from the ShieldsData entry for its shield type. Its icon is then chosen by the item's
 * resource type, and the cost text turns red when the player holds less of that resource than the
 * price.
 */
using melritec.unity.pirates.ui;
using melritec.unity.pirates.ui.island;
using UnityEngine;
using melritec.unity.pirates.networking;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.global;

namespace melritec.unity.pirates.island
{
    public class UIElement_Shop_Tab_Shields : IslandShopTab
    {
        public override void Load()
        {
            base.Load();

            // Null entries and items carrying an IslandBuildingShopItem are left untouched by this
            // loop.
            for (int i = 0; i < Items.Count; ++i)
            {
                if (Items[i] == null) continue;

                 IslandBuildingShopItem shopItem = Items[i].GetComponent<IslandBuildingShopItem>();

                if (shopItem == null) 
                {
                    IslandShieldShopItem shieldShopItem = Items[i].GetComponent<IslandShieldShopItem>();

                    if (shieldShopItem != null)
                    {
                        ShieldsData data = ShieldsData.GetShieldData(shieldShopItem.ShieldType);

                        // The localization key is the enum name of the shield type.
                        shieldShopItem.Name.text = LocalizationManager.GetText(shieldShopItem.ShieldType.ToString());
                        shieldShopItem.Cost.text = data.Cost.ToString();
                        shieldShopItem.ShieldCost = data.Cost;
                        // The shield duration is shown as a day-based string built by
                        // Utils.TimeToStringDays.
                        shieldShopItem.ShieldTime.text = Utils.TimeToStringDays(data.ShieldTime);

                        // Items with any other resource type keep their current icon and cost
                        // colour.
                        if (shieldShopItem.ResourceType == ResourceTypes.Gold)
                        {
                            shieldShopItem.Icon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Gold);

                            // The comparison is strict, so a cost of 100 with exactly 100 gold
                            // keeps the normal colour.
                            if (data.Cost > GameSettings.Instance.Player.PlayerResources.Gold)
                                shieldShopItem.Cost.color = Color.red;
                        }
                        else if (shieldShopItem.ResourceType == ResourceTypes.Crystals)
                        {
                            shieldShopItem.Icon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                            // Crystal and rum icons get explicit sizes of 60 by 70 and 70 by 80,
                            // while the gold icon keeps its existing dimensions.
                            shieldShopItem.Icon.SetDimensions(60, 70);

                            if (data.Cost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                                shieldShopItem.Cost.color = Color.red;
                        }
                        else if (shieldShopItem.ResourceType == ResourceTypes.Rum)
                        {
                            shieldShopItem.Icon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Rum);
                            shieldShopItem.Icon.SetDimensions(70, 80);

                            if (data.Cost > GameSettings.Instance.Player.PlayerResources.Rum)
                                shieldShopItem.Cost.color = Color.red;
                        }
                    }

                    continue;
                }
            }
        }
    }
}
