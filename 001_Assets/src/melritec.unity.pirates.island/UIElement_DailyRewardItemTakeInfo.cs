/*
 * Shows one daily reward popup. Init scales it up, writes the amount and turns on the icon for the
 * reward kind. A later mouse release hides its effects, starts its scale tween and destroys it one
 * second later.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class UIElement_DailyRewardItemTakeInfo : MonoBehaviour
    {
        public UILabel Label_Amount;

        [Header("RewardIcons")]
        public UISprite Sprite_Gold;
        public UISprite Sprite_Rum;
        public UISprite Sprite_Crystals;
        public UISprite Sprite_Item;
        public UISprite Sprite_Experiance;

        public GameObject RewardInfoFX;
        public GameObject BackgroundLight;
        public GameObject BackgroundShadow;

        /// <summary>
        /// Init only enables icons and never disables any, so sprites that start enabled stay
        /// visible beside the chosen one.
        /// </summary>
        public void Init(DataTableMonthyReward.RewardTypes type, int rewardID, int amount)
        {
            transform.localScale = new Vector3(1.6f, 1.6f, 1f);
            Label_Amount.text = amount.ToString();
            switch (type)
            {
                case DataTableMonthyReward.RewardTypes.Resource:
                    var resourceType = DataTableResources.GetResourceTypeByID(rewardID);
                    // Resource types other than gold, rum and crystals turn on no icon, so only
                    // the amount is shown.
                    switch (resourceType)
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
                    }
                    break;
                case DataTableMonthyReward.RewardTypes.Item:
                    Sprite_Item.enabled = true;
                    // The icon is looked up by the name of the InventoryItemType value whose
                    // number equals rewardID, so the atlas sprite must carry exactly that enum
                    // name.
                    Sprite_Item.spriteName = ((InventoryItemType)rewardID).ToString();
                    break;
                case DataTableMonthyReward.RewardTypes.Experiance:
                    Sprite_Experiance.enabled = true;
                    break;
            }
        }

        void Update()
        {
            if (Input.GetMouseButtonUp(0))
            {
                RewardInfoFX.SetActive(false);
                BackgroundLight.SetActive(false);
                BackgroundShadow.SetActive(false);

                GetComponent<TweenScale>().enabled = true;

                Destroy(gameObject, 1);
            }
        }
    }
}
