using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J11_RepairStructuresTests
    {
        // Three damaged small bombs (ids 4, 5, 6, health 50 of 100).
        static PlayerData IslandWithDamagedBombs()
        {
            return IslandScene.Start(data =>
            {
                int id = 4;
                foreach (string cell in new[] { "\"pointX\": 9, \"pointY\": 12", "\"pointX\": 11, \"pointY\": 12", "\"pointX\": 10, \"pointY\": 13" })
                    data.GetSFSArray("structures").AddSFSObject(GameServer.FromJson("{\"id\": " + id++
                        + ", \"structureType\": \"SmallBomb\", \"level\": 1, \"currentHealth\": 50, \"health\": 100, \"isBuild\": 0, \"isUpgrade\": 0, " + cell + "}"));
            });
        }

        static void Ok(string request, string answer)
        {
            GameServer.AnswerOnce(request, GameServer.FromJson(answer));
            BaseWindow window = IslandWindowsManager.Instance.GetWindowOnTop();
            (window is IslandConfirm ? ((IslandConfirm)window).OK : ((InformationWindowOkClose)window).ButtonOkHandler).CallMouseUpEvent();
            EngineLoop.Run(5);
        }

        [Fact]
        public void RepairForGoldThenFinishForCrystalsAndRepairAllTheOthers()
        {
            PlayerData player = IslandWithDamagedBombs();
            IslandBuilding bomb = IslandManager.Instance.BuildingsInScene[4];
            Assert.True(bomb.BuildingIsDamaged);

            VillaIsland.ClickMenu(bomb, IslandBuilding.MenuIconTypes.RepairBuilding);
            Ok("RequestRepairStructure", "{\"currency\": 0, \"structureId\": 4, \"leftSeconds\": 50, \"gold\": 997}");
            Assert.Equal(new[] { 4, (int)ResourceTypes.Gold }, new[] { Game.Sent("RequestRepairStructure").GetInt("structureId"), Game.Sent("RequestRepairStructure").GetInt("currency") });
            Assert.Equal(997, player.PlayerResources.Gold);
            Assert.True(bomb.BuildingIsRepairing);

            VillaIsland.ClickMenu(bomb, IslandBuilding.MenuIconTypes.SpeedUpBuilding);
            Ok("RequestFinishRepairStructure", "{\"repairData\": {\"structureId\": 4, \"repairComplete\": true}, \"playerCrystals\": 48}");
            Assert.Equal(4, Game.Sent("RequestFinishRepairStructure").GetInt("structureId"));
            Assert.Equal(48, player.PlayerResources.CrystalMoney);
            Assert.False(bomb.BuildingIsDamaged || bomb.BuildingIsRepairing);
            Assert.Equal(100, player.PlayerBuildings[4].CurrentHealth);

            VillaIsland.ClickMenu(IslandManager.Instance.BuildingsInScene[5], IslandBuilding.MenuIconTypes.RepairAllBuildings);
            Ok("RequestRepairAllStructures", "{\"repairedStructures\": {\"5\": 100, \"6\": 100}, \"currency\": 2, \"crystals\": 40, \"gold\": 997}");
            Assert.Equal("SmallBomb", Game.Sent("RequestRepairAllStructures").GetUtfString("structureTypes"));
            Assert.Equal(40, player.PlayerResources.CrystalMoney);
            Assert.False(IslandManager.Instance.BuildingsInScene[5].BuildingIsDamaged || IslandManager.Instance.BuildingsInScene[6].BuildingIsDamaged);
        }
    }
}
