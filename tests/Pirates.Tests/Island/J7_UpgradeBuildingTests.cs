using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J7_UpgradeBuildingTests
    {
        [Fact]
        public void UpgradeButtonShowsTheUpgradeWindowAndUpgradeAsksTheServer()
        {
            PlayerData player = VillaIsland.Start("4 1 10 13");
            IslandBuilding villa = IslandManager.Instance.BuildingsInScene[4];
            VillaIsland.ClickMenu(villa, IslandBuilding.MenuIconTypes.UpgradeButton);
            var window = Assert.IsType<BuildingUpgrade>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("700", window.UpgradeCost.text);

            GameServer.AnswerOnce("RequestUpgradeStructure", GameServer.FromJson("{\"currency\": 0, \"playerGold\": 300, \"playerCrystals\": 50}"));
            window.Upgrade.CallMouseUpEvent();
            EngineLoop.Run(5);

            Assert.Equal(4, Game.Sent("RequestUpgradeStructure").GetInt("structureId"));
            Assert.Equal((int)ResourceTypes.Gold, Game.Sent("RequestUpgradeStructure").GetInt("currency"));
            Assert.Equal(300, player.PlayerResources.Gold);
            Assert.True(villa.BuildingIsUpgrading);
            Assert.InRange(villa.StructureTimer.CurTime, 115, 120);
        }
    }
}
