using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J6_ConstructionEndSpeedUpCancelTests
    {
        static void ClickMenuAndConfirm(IslandBuilding building, IslandBuilding.MenuIconTypes icon, string request, string answer)
        {
            VillaIsland.ClickMenu(building, icon);
            GameServer.AnswerOnce(request, GameServer.FromJson(answer));
            ((IslandConfirm)IslandWindowsManager.Instance.GetWindowOnTop()).OK.CallMouseUpEvent();
            EngineLoop.Run(20);
        }

        [Fact]
        public void TimerEndAsksTheServerSpeedUpPaysCrystalsCancelRefunds()
        {
            PlayerData player = VillaIsland.StartGame("4 1 10 13 1", "5 1 12 12 1", "6 1 7 11 1");
            GameServer.Answer("RequestConstarctionStructures", GameServer.FromJson("{\"constructionsStructures\": ["
                + "{\"id\": 4, \"isBuild\": true, \"isUpgrade\": false, \"leftSeconds\": 30}, {\"id\": 5, \"isBuild\": true, \"isUpgrade\": false, \"leftSeconds\": 600}, "
                + "{\"id\": 6, \"isBuild\": true, \"isUpgrade\": false, \"leftSeconds\": 600}]}"));
            IslandScene.Load();
            IslandBuilding ending = IslandManager.Instance.BuildingsInScene[4];
            GameServer.AnswerOnce("RequestConstarctionStructure", GameServer.FromJson("{\"buildComplete\": true, \"id\": 4}"));
            EngineLoop.Run(300);
            Assert.Equal(4, Game.Sent("RequestConstarctionStructure").GetInt("structureId"));
            Assert.False(ending.BuildingIsConstructing);

            IslandBuilding speedUp = IslandManager.Instance.BuildingsInScene[5];
            ClickMenuAndConfirm(speedUp, IslandBuilding.MenuIconTypes.SpeedUpBuilding, "RequestFinishConstructionStructure",
                "{\"finishConstructions\": {\"id\": 5}, \"playerCrystals\": 45}");
            Assert.Equal(5, Game.Sent("RequestFinishConstructionStructure").GetInt("structureId"));
            Assert.Equal(45, player.PlayerResources.CrystalMoney);
            Assert.False(speedUp.BuildingIsConstructing);

            ClickMenuAndConfirm(IslandManager.Instance.BuildingsInScene[6], IslandBuilding.MenuIconTypes.CancelButton, "RequestCancelConstructionStructure",
                "{\"resourceBuildType\": \"Gold\", \"buildCancel\": true, \"newResourceValue\": 1500, \"structureId\": 6}");
            Assert.Equal(6, Game.Sent("RequestCancelConstructionStructure").GetInt("structureId"));
            Assert.Equal(1500, player.PlayerResources.Gold);
            Assert.False(IslandManager.Instance.BuildingsInScene.ContainsKey(6));
        }
    }
}
