/*
 * Fills each building item in the shop tab with price, currency icon, name, build time and count
 * from the structure build tables. Guild bonus structures unlock by comparing the value
 * GetGuildLvl returns for 0 with the tavern level, and all other structures by comparing the
 * required port level with the port level; locked items get a requirement display from
 * SetGuildRequire or SetPortRequire instead of a price. Prices above the player's stock of that
 * currency are tinted red.
 */
using melritec.unity.pirates.ui;
using melritec.unity.pirates.ui.island;
using UnityEngine;
using melritec.unity.pirates.networking;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.global;

namespace melritec.unity.pirates.island
{
    public class UIElement_Shop_Tab_Buildings : IslandShopTab
    {
        public override void Load()
        {
            base.Load();
            
            for (int i = 0; i < Items.Count; ++i)
            {
                // Empty slots in Items are skipped.
                if (Items[i] == null) continue;

                IslandBuildingShopItem shopItem = Items[i].GetComponent<IslandBuildingShopItem>();

                // The prefab and the build data are both looked up by the item's structure type.
                IslandBuilding building = PrefabsLibrary.Instance.GetIslandStructure(shopItem.StructureType);
                StructuresBuildData structureData = StructuresBuildData.GetBuildStructureData(shopItem.StructureType);

                shopItem.ResourceType = structureData.ResourceType;
                shopItem.BuildCost = structureData.BuildCost;

                if (building is GuildBonusStructures)
                {
                    int guildLvl = building.GetComponent<GuildBonusStructures>().GetGuildLvl(0);

                    // With no Tavern instance, guild bonus structures always show the guild
                    // requirement.
                    if (Tavern.Instance != null && guildLvl <= Tavern.Instance.CurLevel)
                    {
                        if (shopItem.ResourceType == ResourceTypes.Gold)
                        {
                            shopItem.MoneyTypeIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Gold);

                            // 255, 79, 79 is the red tint for a cost the player cannot pay.
                            if (structureData.BuildCost > GameSettings.Instance.Player.PlayerResources.Gold)
                                shopItem.CostLabel.color = new Color32(255, 79, 79, 255);
                        }
                        else if (shopItem.ResourceType == ResourceTypes.Crystals)
                        {
                            shopItem.MoneyTypeIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                            // Crystal and rum icons get fixed sizes; the gold icon keeps its own.
                            shopItem.MoneyTypeIcon.SetDimensions(60, 70);

                            if (structureData.BuildCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                                shopItem.CostLabel.color = new Color32(255, 79, 79, 255);
                        }
                        else if (shopItem.ResourceType == ResourceTypes.Rum)
                        {
                            shopItem.MoneyTypeIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Rum);
                            shopItem.MoneyTypeIcon.SetDimensions(70, 80);

                            if (structureData.BuildCost > GameSettings.Instance.Player.PlayerResources.Rum)
                                shopItem.CostLabel.color = new Color32(255, 79, 79, 255);
                        }

                        // The cost text is set for every resource type, including one that matched
                        // none of the three branches and so got no icon.
                        shopItem.CostLabel.text = structureData.BuildCost.ToString();
                    }
                    else
                        SetGuildRequire(shopItem, structureData, guildLvl);
                }
                else
                {
                    // Port.Instance is read without a null check, so a port must exist when this
                    // tab loads.
                    if (structureData.PortLevel <= Port.Instance.CurLevel)
                    {
                        if (shopItem.ResourceType == ResourceTypes.Gold)
                        {
                            shopItem.MoneyTypeIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Gold);

                            if (structureData.BuildCost > GameSettings.Instance.Player.PlayerResources.Gold)
                                shopItem.CostLabel.color = new Color32(255, 79, 79, 255);
                        }
                        else if (shopItem.ResourceType == ResourceTypes.Crystals)
                        {
                            shopItem.MoneyTypeIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                            shopItem.MoneyTypeIcon.SetDimensions(60, 70);

                            if (structureData.BuildCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                                shopItem.CostLabel.color = new Color32(255, 79, 79, 255);
                        }
                        else if (shopItem.ResourceType == ResourceTypes.Rum)
                        {
                            shopItem.MoneyTypeIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Rum);
                            shopItem.MoneyTypeIcon.SetDimensions(70, 80);

                            if (structureData.BuildCost > GameSettings.Instance.Player.PlayerResources.Rum)
                                shopItem.CostLabel.color = new Color32(255, 79, 79, 255);
                        }

                        shopItem.CostLabel.text = structureData.BuildCost.ToString();
                    }
                    else
                        SetPortRequire(shopItem, structureData, structureData.PortLevel);
                }

                // The localization key is the building class name followed by the building type
                // name.
                shopItem.Name.text = LocalizationManager.GetText(building.CurBuildingClass.ToString() + building.CurBuildingType.ToString());
                shopItem.BuildingTime.text = Utils.TimeToStringDays(structureData.BuildTime).ToString();

                shopItem.AvailableStructureCount = structureData.AvailableCount;
                shopItem.StructureClass = building.CurBuildingClass;
                // Count and extra info are set for locked and unlocked items alike.
                SetItemCount(shopItem);
                SetAdditionalInfo(shopItem, structureData);
            }
        }
    }
}
