using System;
using System.Collections.Generic;
using melritec.unity;
using melritec.unity.advertising;
using melritec.unity.billing;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.tabs.dailyLogin;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class MetaRuleTests
    {
        [Fact]
        public void CrystalPackFromTheShopAndTheIOSStoreStayUnpaidAndCreditNothing()
        {
            PlayerData player = IslandScene.Start();
            int crystals = player.PlayerResources.CrystalMoney;
            IslandShopManager shop = J19_ShopTests.OpenShop();
            shop.SelectTabTreasure();
            J19_ShopTests.ShopItem<IslandCrystalPackItem>(shop, IslandShopManager.TabTypes.Treasures).GetComponent<UIButtonClick>().CallMouseUpEvent();
            EngineLoop.Run(5);
            Assert.NotNull(Game.Sent("RequestServerTime"));
            Assert.Contains("in_app_error param1=googleplay_market param2=1 param3=4.99", SA.AndroidNative.Firebase.Analytics.Events);
            Assert.Equal(crystals, player.PlayerResources.CrystalMoney);
            Assert.True(IslandUIManager.Instance == null);
            Assert.Equal("Player_island", EngineLoop.LoadedLevel);

            var results = new List<string>();
            var ios = new IOSBilling();
            ios.OnTransactionCompleteError += () => results.Add("error");
            ios.OnTransactionCompletePurchased += (id, currency, price) => results.Add("paid " + id);
            ios.Connect();
            Assert.True(ios.IsConnected());
            ios.Purchase("piratebattles.pack_01");
            Assert.Equal(new[] { "error" }, results);
            Assert.Equal(crystals, player.PlayerResources.CrystalMoney);
        }

        [Fact]
        public void MonthlyRewardTakenWithinADayIsNotOfferedAndNextDayNotPassedCreditsNothing()
        {
            PlayerData player = IslandScene.Start(d => d.Account().PutLong("monthlyRewardDate", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 3600000L));
            TabObjectMonthlyLogin tab = IslandScene.DailyTab<TabObjectMonthlyLogin>();
            Assert.False(tab.IsActionAvailable());
            Assert.False(tab.Button_TakeReward.enabled);

            GameServer.AnswerOnce("RequestGetMonthlyLoginReward", GameServer.FromJson("{\"NextDayNotPassed\": true}"));
            tab.Button_TakeReward.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal(1000, player.PlayerResources.Gold);
            Assert.Equal(0, player.PlayerCharacter.MonthlyLogin);
            Assert.IsType<DailyLoginTabsManager>(IslandWindowsManager.Instance.GetWindowOnTop());
        }

        [Fact]
        public void QuestTheServerSaysIsNotPassedKeepsItsRewardAndStaysListed()
        {
            PlayerData player = J48_QuestsTests.QuestDoneInBattle();
            GameServer.AnswerOnce("RequestObtainQuestReward", GameServer.FromJson("{\"NotPassed\": true}"));
            J48_QuestsTests.ShownQuest().ClaimBtn.CallMouseUpEvent();
            EngineLoop.Run(20);
            Assert.NotNull(Game.Sent("RequestObtainQuestReward"));
            Assert.Equal(1000, player.PlayerResources.Gold);
            Assert.True(player.PlayerQuests.PlayerQuestsController.HasData());
            Assert.NotNull(J48_QuestsTests.ShownQuest());
        }

        [Fact]
        public void ShowMeOnAnUnfinishedQuestClosesTheWindowAndPointsAtTheShopButton()
        {
            IslandScene.Start();
            GameObject shopButton = IslandUIManager.Instance.Shop.gameObject;
            IslandScene.DailyTab<TabObjectQuests>();
            EngineLoop.Run(5);
            UIQuestItem quest = J48_QuestsTests.ShownQuest();
            Assert.False(quest.ClaimBtn.gameObject.activeSelf);

            quest.ShowBtn.CallMouseUpEvent();
            EngineLoop.Run(20);
            Assert.Null(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.NotNull(shopButton.transform.Find("TutorialArrow"));
        }

        [Fact]
        public void TutorialWithOneShipWelcomesFirstThenPointsAtTheShipyardNotAtTheName()
        {
            Game.StartGame(d =>
            {
                d.Account().PutUtfString("heroName", "Default");
                d.Account().PutInt("tutorialPassed", 0);
                d.GetSFSObject("player_region_data").PutInt("singleMissionsPassed", 1);
                ISFSObject ships = GameServer.FromJson("{\"ships\": []}");
                ships.GetSFSArray("ships").AddSFSObject(d.GetSFSArray("ships").GetSFSObject(0));
                d.PutSFSArray("ships", ships.GetSFSArray("ships"));
            });
            IslandScene.Load(null, () => J51_TutorialTests.Girl() == LocalizationManager.GetText("ShowWelcomeIslandText1"));
            Assert.Equal(TutorialManager.TutorialTypes.StartWithBuilding, TutorialManager.TutorialType);

            J51_TutorialTests.Tap();
            Assert.Equal(LocalizationManager.GetText("SelectShipyardBuild1"), J51_TutorialTests.Girl());
            Assert.NotNull(Shipyard.Instance.transform.Find("TutorialArrow"));
            Assert.Null(Game.Sent("RequestRenameHero"));
        }

        [Fact]
        public void InterstitialWaitsForTheServersSessionLengthThenKeepsItsInterval()
        {
            Game.StartGame();
            AdvertisingManager ads = AdvertisingManager.Instance;
            ads.InitInterstitial(100, "interstitial");
            Assert.True(ads.CantShowAd());
            ads.ShowAd();
            Assert.False(PlayerPrefs.HasKey("show_ad_after"));

            Game.StartGame();
            ads = AdvertisingManager.Instance;
            ads.InitInterstitial(700, "interstitial");
            Assert.False(ads.CantShowAd());
            ads.ShowAd();
            Assert.Equal(1000, PlayerPrefs.GetInt("show_ad_after"));
            Assert.True(ads.CantShowAd());
        }
        [Fact]
        public void AHeroWithExactlyALevelsExperienceHasThatLevel()
        {
            Game.StartGame();
            Assert.Equal(new[] { 1, 2 }, new[] { PlayerTables.GetHeroLevelByExp(99), PlayerTables.GetHeroLevelByExp(PlayerTables.MaxHeroExp) });
        }
    }
}
