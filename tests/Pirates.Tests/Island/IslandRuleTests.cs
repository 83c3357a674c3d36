using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class IslandRuleTests
    {
        static IslandConfirm BuyVillaAnswered(string answer)
        {
            IslandBuilding villa = VillaIsland.BuyFromShop(StructureTypes.Villa);
            GameServer.AnswerOnce("RequestBuildStructure", GameServer.FromJson(answer));
            villa.BuildingPlaceMenu.OK.CallMouseUpEvent();
            EngineLoop.Run(5);
            return Assert.IsType<IslandConfirm>(IslandWindowsManager.Instance.GetWindowOnTop());
        }

        [Fact]
        public void NoFreeBuilderOffersToFinishTheBusyConstructionForCrystals()
        {
            VillaIsland.StartGame("4 1 10 13 1");
            GameServer.Answer("RequestConstarctionStructures", GameServer.FromJson(
                "{\"constructionsStructures\": [{\"id\": 4, \"isBuild\": true, \"isUpgrade\": false, \"leftSeconds\": 600}]}"));
            PlayerData player = IslandScene.Load();
            IslandConfirm offer = BuyVillaAnswered("{\"NoBuilders\": true, \"finishCost\": 5, \"finishStructureId\": 4}");
            Assert.Equal("5", offer.Cost.text);
            Assert.Equal(4, player.PlayerBuildings.Count);

            GameServer.AnswerOnce("RequestFinishConstructionStructure", GameServer.FromJson("{\"finishConstructions\": {\"id\": 4}, \"playerCrystals\": 45}"));
            offer.OK.CallMouseUpEvent();
            EngineLoop.Run(5);
            Assert.Equal(4, Game.Sent("RequestFinishConstructionStructure").GetInt("structureId"));
            Assert.False(IslandManager.Instance.BuildingsInScene[4].BuildingIsConstructing);
        }

        [Fact]
        public void GoldShortOffersToBuildForCrystalsAndAsksAgainInCrystals()
        {
            PlayerData player = VillaIsland.Start();
            IslandConfirm offer = BuyVillaAnswered("{\"NoResources\": true, \"currency\": 0, \"crystalCost\": 12}");
            Assert.Equal("12", offer.Cost.text);

            GameServer.AnswerOnce("RequestBuildStructure", GameServer.FromJson("{\"currency\": 2, \"playerCrystals\": 38, \"buildedStructure\": {\"id\": 4, "
                + "\"structureType\": \"Villa\", \"level\": 1, \"currentHealth\": 100, \"health\": 100, \"pointX\": 8, \"pointY\": 10, \"isBuild\": 1, \"isUpgrade\": 0, \"leftSeconds\": 60}}"));
            offer.OK.CallMouseUpEvent();
            EngineLoop.Run(5);
            Assert.Equal((int)ResourceTypes.Crystals, Game.Sent("RequestBuildStructure").GetInt("currency"));
            Assert.Equal(38, player.PlayerResources.CrystalMoney);
            Assert.True(IslandManager.Instance.BuildingsInScene.ContainsKey(4));
        }

        [Fact]
        public void FullStorageWarnsInsteadOfCollecting()
        {
            ResourceStructure villa = J10_CollectResourcesTests.VillaWithAnHoursGold();
            PlayerData player = GameSettings.Instance.Player;
            player.PlayerResources.Gold = player.MaxPlayerResourcesAmount.MaxGold;

            villa.CollectResourceButton.Button.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Null(Game.Sent("RequestCollectStructureResources"));
            Assert.True(IslandScene.Shows("RequestStorageNoWarehouse"));
        }

        [Fact]
        public void UpgradeNeedingAHigherPortLevelIsRefused()
        {
            VillaIsland.Start("4 2 10 13");
            VillaIsland.ClickMenu(IslandManager.Instance.BuildingsInScene[4], IslandBuilding.MenuIconTypes.UpgradeButton);
            var window = Assert.IsType<BuildingUpgrade>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal(LocalizationManager.GetText("UpgradePortLevel") + " 2", window.UpgradeCost.text);

            window.Upgrade.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Null(Game.Sent("RequestUpgradeStructure"));
            Assert.True(IslandScene.Shows("UpgradePortRequest"));
        }
        [Fact]
        public void UpgradeTablesNumberTheirLevelsFromOne()
        {
            Game.StartGame();
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 1 }, new[] { Port.GetPiratePorthUpgradeData(1).Level,
                Builder.GetBuilderHuthUpgradeData(1).Level, HeroHome.GetHeroHomeUpgradeData(1).Level, RumFactory.GetRumFactoryUpgradeData(1).Level,
                PirateStash.GetPirateStashUpgradeData(1).Level, Laboratory.GetLaboratoryhUpgradeData(1).Level,
                IslandBigBomb.GetBigBombUpgradeData(1).Level, SmallBomb.GetSmallBombUpgradeData(1).Level });
        }
    }
}
