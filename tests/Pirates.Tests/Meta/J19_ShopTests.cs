using melritec.unity;
using melritec.unity.localnotifications;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J19_ShopTests
    {
        internal static IslandShopManager OpenShop()
        {
            IslandUIManager.Instance.Shop.CallMouseUpEvent();
            EngineLoop.Run(10);
            return IslandShopManager.Instance;
        }

        internal static T ShopItem<T>(IslandShopManager shop, IslandShopManager.TabTypes tab) where T : Component
        {
            return shop.ContentTabs[(int)tab].GetComponentInChildren<T>();
        }

        static void BuyAndConfirm(Component item, string request, string answer)
        {
            item.GetComponent<UIButtonClick>().CallMouseUpEvent();
            var confirm = Assert.IsAssignableFrom<InformationWindowOkClose>(IslandWindowsManager.Instance.GetWindowOnTop());
            GameServer.AnswerOnce(request, GameServer.FromJson(answer));
            confirm.ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Run(20);
        }

        [Fact]
        public void ShopTabsFillGoldBuyAShieldAndAHeroItemForTheServersPrices()
        {
            PlayerData player = IslandScene.Start(d => d.Account().PutInt("crystals", 500));

            IslandShopManager shop;
            shop = OpenShop();
            shop.SelectTabHeroItems();
            BuyAndConfirm(ShopItem<IslandHeroItemsShopItem>(shop, IslandShopManager.TabTypes.HeroItems), "RequestBuyEquipment",
                "{\"currency\": 0, \"itemType\": \"Spyglass\", \"playerGold\": 980}");
            Assert.Equal("Spyglass", Game.Sent("RequestBuyEquipment").GetUtfString("itemType"));
            Assert.Equal(980, player.PlayerResources.Gold);
            Assert.Equal(1, player.PlayerInventory.GetInventoryItem(InventoryItemType.Spyglass).Count);

            shop = OpenShop();
            shop.SelectTabTreasure();
            BuyAndConfirm(ShopItem<IslandFillResourcesItem>(shop, IslandShopManager.TabTypes.Treasures), "RequestFillResources",
                "{\"resourceType\": \"Gold\", \"crystals\": 98, \"resourceCount\": 5000}");
            Assert.Equal("Gold", Game.Sent("RequestFillResources").GetUtfString("resourceType"));
            Assert.Equal(5000, player.PlayerResources.Gold);
            Assert.Equal(98, player.PlayerResources.CrystalMoney);

            shop = OpenShop();
            shop.SelectTabShields();
            BuyAndConfirm(ShopItem<IslandShieldShopItem>(shop, IslandShopManager.TabTypes.Shields), "RequestBuyShield",
                "{\"crystals\": 88, \"isShield\": true, \"shieldLeftSeconds\": 3600}");
            Assert.Equal((int)CharacterData.ShieldTypes.SmallShield, Game.Sent("RequestBuyShield").GetInt("shieldType"));
            Assert.True(player.PlayerCharacter.IsShield);
            Assert.Contains(LocalNotificationManager.Instance.Scheduled, n => n.Type == NotificationTypes.ShieldFinished);
            Assert.Null(IslandShopManager.Instance);
        }
    }
}
