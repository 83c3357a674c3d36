/*
 * Shows one hero equipment item in the island shop and runs its purchase. Start fills the labels
 * through Init, which disables the item when it is already owned or its region is not yet reached,
 * and tints the price red when the player lacks the currency. OnItemBuy either shows a message,
 * opens a confirmation window or sends the buy request at once. BuyEquipmentReceived handles the
 * server reply: it updates inventory and balances, or offers to pay a gold price in crystals. That
 * crystal price is kept in m_CrystalCost for the analytics of the follow-up reply.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.island;
using melritec.unity.analytics;

// Предмет героя в магазине
namespace melritec.unity.pirates.island
{
    public class IslandHeroItemsShopItem : IslandShopItem
    {
        [Space(10)]
        public UILabel Name;

        public UILabel CostLabel;

        public UILabel CountLabel;

        public UILabel InfoShort;

        public UILabel CountAvailable;

        public UILabel BoostStat;

        public UISprite BoostIcon;

        public UISprite Icon;

        public UISprite CostTypeIcon;

        public InventoryItemType ItemType;

        public ResourceTypes ResourceType;

        public UIButtonClick InfoButton;

        public RegionTypes RegionType;

        public UIWidget[] ObjectToTransparentIfRegionRequire;

        /// <summary>
        /// Set true either by DisableItem for an owned item or by Init for a region lock; OnItemBuy
        /// tells the two apart by checking the region again.
        /// </summary>
        private bool m_ItemIsDisabled;
        private int m_ItemCost;
        private int m_ItemCount;

        private bool m_Click = false;

        /// <summary>
        /// Crystal price sent by the server after a failed gold purchase; kept so the later crystal
        /// purchase reply can report it to analytics.
        /// </summary>
        private int m_CrystalCost;

        /// <summary>
        /// Init reads ItemCost and ItemCount during Start, so both must be assigned before Start
        /// runs for the labels and checks to match.
        /// </summary>
        public int ItemCost
        {
            get { return m_ItemCost; }
            set { m_ItemCost = value; }
        }

        public int ItemCount
        {
            get { return m_ItemCount; }
            set { m_ItemCount = value; }
        }

        protected override void Start()
        {
            base.Start();
            Init();

            // The description key is the item type name plus "Description"; a missing label only
            // logs an error and Start goes on.
            if (InfoShort != null)
            {
                InfoShort.text = string.Format(LocalizationManager.GetText(ItemType.ToString() + "Description"));
            }
            else
            {
                Debug.LogError("ERROR. No localization text");
            }

            if (CountAvailable != null)
            {
                CountAvailable.text = LocalizationManager.GetText("CountAvailableTitle");
            }
            else
            {
                Debug.LogError("ERROR. CountAvailable == null ");
            }
        }

        private void Init()
        {
            string ItemName = ItemType.ToString();
            Icon.spriteName = ItemName;
            Name.text = LocalizationManager.GetText(ItemName);
            CostLabel.text = ItemCost.ToString();
            // The count is shown against a maximum of one; any count above zero means the item is
            // owned and disables it.
            CountLabel.text = ItemCount + "/1";

            if (ItemCount  > 0)
            {
                DisableItem();
            }
            else if (RegionType > GameSettings.Instance.Player.PlayerMissionsData.RegionType)
            {
                CostLabel.text = LocalizationManager.GetText("Region" + RegionType + "Title");
                CostLabel.color = new Color32(255, 79, 79, 255);
                CostTypeIcon.gameObject.SetActive(false);
                m_ItemIsDisabled = true;
            }

            // The price turns red when the balance of the item's currency is below the cost. The
            // item stays clickable, so OnItemBuy can still send the request and let the server's
            // reply decide.
            if (ResourceType == ResourceTypes.Gold)
            {
                CostTypeIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Gold);

                if (ItemCost > GameSettings.Instance.Player.PlayerResources.Gold)
                {
                    CostLabel.color = new Color32(255, 79, 79, 255);
                }
            }
            else if(ResourceType == ResourceTypes.Crystals)
            {
                CostTypeIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                CostTypeIcon.transform.localScale = Vector3.one;
                // The crystal icon gets unit scale and a fixed size, while the gold icon keeps its
                // existing size.
                CostTypeIcon.SetDimensions(60, 70);

                if (ItemCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                {
                    CostLabel.color = new Color32(255, 79, 79, 255);
                }
            }

            if (InfoButton != null)
            {
                InfoButton.AddCallback(InfoButtonHandler);
            }
        }

        public void OnItemBuy()
        {
            // Disabled items never reach the server: region-locked ones show the region
            // requirement message, owned ones the already-bought message.
            if (m_ItemIsDisabled)
            {
                if (RegionType > GameSettings.Instance.Player.PlayerMissionsData.RegionType)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.HeroItemReqRegion);
                    return;
                }
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.ItemBought);
                return;
            }
            if (ResourceType == ResourceTypes.Gold)
            {
                // A false result from the warehouse check stops the purchase before any
                // confirmation or request.
                if (IslandManager.Instance.CheckWarehouseStateGold(ItemCost, ResourceTypes.Gold) == false)
                {
                    return;
                }

                // Affordable items go through the confirmation window; in that case the request is
                // sent only from ConfirmOKHandler.
                if (ItemCost <= GameSettings.Instance.Player.PlayerResources.Gold)
                {
                    IslandWindowsManager.Instance.ShowWindowCurrencyButton(LocalizationManager.GetText("HeroItemTitle"), 
                            string.Format(LocalizationManager.GetText("ConfirmBuyItem"), Name.text) + "\n" + LocalizationManager.GetText(ItemType.ToString() + "Desc"),
                            ItemCost.ToString(), ConfirmOKHandler, ConfirmCancelHandler, ResourceType);
                    return;
                }
            }
            else if (ResourceType == ResourceTypes.Crystals)
            {
                if (ItemCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                {
                    IslandWindowsManager.Instance.ShowWindowCurrencyButton(LocalizationManager.GetText("HeroItemTitle"),
                            string.Format(LocalizationManager.GetText("ConfirmBuyItem"), Name.text) + "\n" + LocalizationManager.GetText(ItemType.ToString() + "Desc"),
                            ItemCost.ToString(), ConfirmOKHandler, ConfirmCancelHandler, ResourceType);
                    return;
                }
            }
            
            // Reached when the player cannot afford the item in its currency, or the currency is
            // neither gold nor crystals. The request goes out without confirmation, and the
            // reply's NoResources key decides what the shop shows next.
            GameSettings.Instance.Player.RequestBuyEquipment(BuyEquipmentReceived, ItemType, ResourceType);
        }

        private void ConfirmOKHandler(object sender)
        {
            GameSettings.Instance.Player.RequestBuyEquipment(BuyEquipmentReceived, ItemType, ResourceType);
            // Closes the confirmation window after the request is sent; the reply is handled by
            // BuyEquipmentReceived.
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        private void ConfirmCancelHandler(object sedner)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        private void BuyEquipmentReceived(SFSObject data)
        {
            // Currency reported by the server for this purchase. It tells a crystal payment apart
            // from a gold one, including the crystal payment of a gold-priced item.
            ResourceTypes resType = (ResourceTypes)data.GetInt("currency");

            if (data.ContainsKey("NoResources") == false)
            {
                InventoryItemType itemType = (InventoryItemType)System.Enum.Parse(typeof(InventoryItemType), data.GetUtfString("itemType"));
                GameSettings.Instance.Player.PlayerInventory.AddItem(itemType);
                // Gold balance before the reply's balances are applied; used below to work out how
                // much gold the crystal payment made up for.
                int crystalPlayer = GameSettings.Instance.Player.PlayerResources.Gold;

                if (data.ContainsKey("playerCrystals"))
                {
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("playerCrystals");
                }

                if (data.ContainsKey("playerGold"))
                {
                    GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("playerGold");
                }

                // Only crystal payments are tracked. A non-crystal item paid in crystals reports
                // m_CrystalCost and the gold shortfall, while a crystal item reports its own
                // price.
                if (resType == ResourceTypes.Crystals)
                {
                    if (ResourceType != ResourceTypes.Crystals)
                    {
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.HeroItemBuyGold), itemType.ToString(), m_CrystalCost.ToString(), GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());

                        if (ResourceType == ResourceTypes.Gold)
                        {
                            // With a price of 500 and 300 gold held before the reply, 500 - 300 =
                            // 200 gold is reported as purchased.
                            Analytics.TrackCurrencyAccrualAnalytics(m_ItemCost - crystalPlayer, "gold", Analytics.AccuralTypes.Purchased);
                        }
                    }
                    else
                    {
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.HeroItemBuy), itemType.ToString(), m_ItemCost.ToString(), GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                    }
                }


                // Every successful purchase refreshes the island resource display and closes the
                // shop.
                IslandUIManager.Instance.UpdateUIResources();
                IslandShopManager.Instance.CloseWindow();
                return;
            }

            // Not enough gold: the server's crystal price is stored, and a confirm overlay offers
            // to buy the item for crystals. This method is passed as the reply handler, so that
            // purchase's reply comes back here too.
            if (resType == ResourceTypes.Gold)
            {
                m_CrystalCost = data.GetInt("crystalCost");

                IslandConfirm cnonfirm = IslandUIManager.Instance.ShowConfirmScreenOverlay();
                cnonfirm.BuyEquipmentForPremiumCurrency(m_CrystalCost, ItemCost, BuyEquipmentReceived, ItemType, ResourceTypes.Crystals);
                cnonfirm.Show();
                return;
            }

            // Any other failure, such as too few crystals, switches the shop to the treasure tab.
            IslandShopManager.Instance.SelectTabTreasure();
        }


        /// <summary>
        /// Marks the item as bought through the base class and blocks further purchases; Init calls
        /// it for owned items, and it is public for outside callers.
        /// </summary>
        public void DisableItem()
        {
            SetItemAsBought();
            m_ItemIsDisabled = true;
        }

        private void InfoButtonHandler(object sender)
        {
            IslandWindowsManager.Instance.ShowInfoWindowWithClose(LocalizationManager.GetText("ItemsInShopInfoTitle"),
                                                                  LocalizationManager.GetText(ItemType.ToString() + "Description"),
                                                                  (a) => { IslandWindowsManager.Instance.HideWindowOnTop(); });
        }
    }
}
