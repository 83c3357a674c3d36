/*
 * Fills one day cell of a daily reward calendar. Init looks up that day's reward in
 * DataTableMonthyReward, writes the day and amount labels, and turns on the icon that matches the
 * reward type. SetCurrentDay and SetPassedDay are called afterwards to show the current-day
 * highlight or the received overlay.
 */
using melritec.unity.pirates.island;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class UIElement_DailyRewardItem : MonoBehaviour
    {
        [Header("General")]
        public UILabel Label_Day;
        public UILabel Label_Amount;
        public UISprite Sprite_BG;
        [Header("Current Day")]
        public UISprite Sprite_CurrentDaySelection;
        [Header("Special Day")]
        public UISprite Sprite_SpecialDayBG;
        [Header("Passed Day")]
        public UISprite Sprite_Received;
        public UISprite Sprite_ReceivedBG;
        [Header("RewardIcons")]
        public UISprite Sprite_Gold;
        public UISprite Sprite_Rum;
        public UISprite Sprite_Crystals;
        public UISprite Sprite_Item;
        public UISprite Sprite_Experiance;

        public void Init(int day)
        {
            var daylyRewardData = DataTableMonthyReward.GetRewardDataByDay(day);
            // If the day has no reward data, the cell is left exactly as it was.
            if(daylyRewardData == null)
            {
                return;
            }

            Label_Day.text = string.Format("Day {0}", day);
            Label_Amount.text = daylyRewardData.Amount.ToString();
            // Every seventh day (7, 14, 21, 28) gets the special background, and nothing here
            // turns it off again.
            if (day % 7 == 0) Sprite_SpecialDayBG.gameObject.SetActive(true);
            switch (daylyRewardData.RType)
            {
                case DataTableMonthyReward.RewardTypes.Resource:
                    var resourceTypes =  DataTableResources.GetResourceTypeByID(daylyRewardData.RewardID);
                    // Only gold, rum and crystals have icons; any other resource type shows no
                    // reward icon.
                    switch (resourceTypes)
                    {
                        case ResourceTypes.Gold:
                            Sprite_Gold.enabled = true;
                            break;

                        case ResourceTypes.Rum:
                            Sprite_Rum.enabled = true;
                            break;

                        case ResourceTypes.Crystals:
                            Sprite_Crystals.enabled = true;
                            break;

                        default:
                            break;
                    }
                    break;

                case DataTableMonthyReward.RewardTypes.Item:
                    Sprite_Item.enabled = true;
                    // The sprite name is the InventoryItemType name for RewardID minus one, so
                    // RewardID 1 uses enum value 0; an ID with no matching member gives its number
                    // as the name.
                    Sprite_Item.spriteName = ((InventoryItemType)(daylyRewardData.RewardID - 1)).ToString();
                    break;

                case DataTableMonthyReward.RewardTypes.Experiance:
                    Sprite_Experiance.enabled = true;
                    break;

                default:
                    break;
            }
        }

        public void SetCurrentDay()
        {
            Sprite_CurrentDaySelection.gameObject.SetActive(true);
        }

        public void SetPassedDay()
        {
            // The highlight is hidden only if it is showing, so a passed day never looks like the
            // current day.
            if(Sprite_CurrentDaySelection.isActiveAndEnabled)Sprite_CurrentDaySelection.gameObject.SetActive(false);
            Sprite_Received.gameObject.SetActive(true);
            Sprite_ReceivedBG.gameObject.SetActive(true);
        }
    }
}
