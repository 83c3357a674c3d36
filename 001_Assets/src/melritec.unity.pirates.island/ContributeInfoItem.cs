/*
 * Shows one resource or item that a guild contribution asks for: an icon plus the required amount.
 * It can also tint the amount red when the local player holds less than that amount. Init is
 * called first to pick the sprite and write the number. UpdateResourceState later reads the
 * player's gold, rum or inventory from GameSettings.Instance and only changes the label color.
 * Gold and rum keep the sprite's current atlas, while every other contribution type is drawn from
 * ItemAtlas and treated as an inventory item.
 */
using System;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.items;
using Random = System.Random;
using TMPro;
using melritec.unity.pirates;
using Sfs2X.Requests;


namespace melritec.unity.pirates.island
{
    public class ContributeInfoItem : MonoBehaviour
    {
        public UILabel Label;
        public UISprite Sprite;
        public UIAtlas ItemAtlas;
        public int Width = 200;

        public void Init(GuildBonusesData.ContributionType type, int amount)
        {

            switch (type)
            {
                case GuildBonusesData.ContributionType.Gold:
                    Sprite.spriteName = Utils.GOLD_SPRITE;
                    break;

                case GuildBonusesData.ContributionType.Rum:
                    Sprite.spriteName = Utils.RUM_SPRITE;
                    // The rum icon gets fixed 85x90 dimensions, while gold keeps whatever size the
                    // sprite already has.
                    Sprite.SetDimensions(85, 90);
                    break;

                default:                    
                    Sprite.atlas = ItemAtlas;
                    // The sprite name is the enum member's name, so each such member needs a
                    // sprite of the same name in ItemAtlas.
                    Sprite.spriteName = type.ToString();
                    break;
            }

            Label.text = amount.ToString();
        }
        
        public void UpdateResourceState(GuildBonusesData.ContributionType type, int amount)
        {

            switch (type)
            {
                case GuildBonusesData.ContributionType.Gold:
                    if (GameSettings.Instance.Player.PlayerResources.Gold < amount) {
                        Label.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
                    }
                    break;

                case GuildBonusesData.ContributionType.Rum:
                    if (GameSettings.Instance.Player.PlayerResources.Rum < amount)
                    {
                        Label.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
                    }
                    break;

                default:
                    // This cast relies on every ContributionType other than gold and rum having
                    // the same numeric value as the matching InventoryItemType.
                    InventoryItemType itemType = (InventoryItemType)type;
                    if (!GameSettings.Instance.Player.PlayerInventory.ContainsItem(itemType))
                    {
                        Label.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
                        // Returning here means GetInventoryItem is only reached for items the
                        // inventory contains.
                        return;                        
                    }                    
                    
                    InventoryItem invItem = GameSettings.Instance.Player.PlayerInventory.GetInventoryItem(itemType);
                    if (invItem.Count < amount)
                    {
                        Label.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
                    }
                    break;
            }
        }
    }
}
