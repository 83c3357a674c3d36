using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J10_CollectResourcesTests
    {
        // A villa (id 4) that has produced for an hour (100 gold).
        internal static ResourceStructure VillaWithAnHoursGold()
        {
            VillaIsland.StartGame("4 1 10 13");
            GameServer.Answer("RequestStructuresCollectedResources", GameServer.FromJson(
                "{\"structures_resources_collected\": [{\"id\": 4, \"collectedSeconds\": 3600}]}"));
            IslandScene.Load();
            return (ResourceStructure)IslandManager.Instance.BuildingsInScene[4];
        }

        [Fact]
        public void TheVillasCollectButtonAsksTheServerAndAddsTheGold()
        {
            ResourceStructure villa = VillaWithAnHoursGold();
            PlayerData player = GameSettings.Instance.Player;
            Assert.NotNull(villa.CollectResourceButton);

            GameServer.AnswerOnce("RequestCollectStructureResources", GameServer.FromJson("{\"gold\": 1100, \"storedRecourceCount\": 0}"));
            villa.CollectResourceButton.Button.CallMouseUpEvent();
            EngineLoop.Run(5);

            Assert.Equal(4, Game.Sent("RequestCollectStructureResources").GetInt("structureId"));
            Assert.Equal(1100, player.PlayerResources.Gold);
            Assert.Equal(0, player.PlayerBuildings[4].StoredResourceCount);
            Assert.True(villa.CollectResourceButton == null);
        }

        [Fact]
        public void AVillaOverAThirdFullComesUpShowingItsFirstFillModel()
        {
            // A villa that has produced for four hours: 400 of its 1000 gold.
            VillaIsland.StartGame("4 1 10 13");
            GameServer.Answer("RequestStructuresCollectedResources", GameServer.FromJson(
                "{\"structures_resources_collected\": [{\"id\": 4, \"collectedSeconds\": 14400}]}"));
            IslandScene.Load();

            IslandBuilding villa = IslandManager.Instance.BuildingsInScene[4];
            Assert.Equal(new[] { true, false, false }, villa.StateList.ConvertAll(s => s.activeSelf));
        }
    }
}
