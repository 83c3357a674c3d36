using System.Linq;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Start
{
    public class J1_StartTests
    {
        [Fact]
        public void StartConnectsLogsInLoadsPlayerDataAndThePlayerIsland()
        {
            PlayerData player = Game.StartGame();

            Assert.Equal(SystemInfo.deviceUniqueIdentifier, GameServer.Login.UserName);
            Assert.Equal("Pirates_1_TEST", GameServer.Login.ZoneName);
            Assert.Equal(1f, GameServer.Login.Params.GetFloat("version"));
            Assert.Equal("629", GameServer.Login.Params.GetUtfString("storeType"));
            Assert.Equal(new[] { "RequestFullPlayerData", "RequestServerTime" },
                GameServer.Requests.Select(r => r.Name).SkipWhile(r => r != "RequestFullPlayerData"));

            Assert.Equal("Captain", player.PlayerCharacter.characterName);
            Assert.True(player.PlayerCharacter.IsTutorialPassed);
            Assert.Equal(1000, player.PlayerResources.Gold);
            Assert.Equal(5000, player.MaxPlayerResourcesAmount.MaxGold);
            Assert.Equal(ShipTypes.Light, player.GetUnit(2).shipType);
            Assert.Equal((int)StructureTypes.PiratePort, player.PlayerBuildings[1].StructureType);
            Assert.Equal(500, ShipBuilder.GetShipParam(ShipTypes.Scout).BuildGoldCost);
            Assert.Equal(ResourceTypes.Rum, DataTableResources.GetResourceTypeByID(2));
            Assert.Equal(60, TimeLoginManager.GetTimeLoginData(1).Seconds);
            Assert.Equal("Player_island", EngineLoop.LoadedLevel);
        }
    }
}
