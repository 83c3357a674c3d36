using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J14_DockRepairQueueTests
    {
        [Fact]
        public void DamagedShipsDraggedIntoTheQueueAreRepairedInOrderAndCrystalsFinishTheQueue()
        {
            PlayerData player = ShipIsland.Start(d =>
            {
                ShipIsland.AddShips(d, 4, 40);
                ShipIsland.AddStructure(d, "Dock", 7, 12);
            });
            IslandUnitRepair window = ShipIsland.RepairQueue();
            Camera cam = IslandUIManager.Instance.cam;
            UnitViewQueue[] damaged = ShipIsland.Views(window, false);
            Assert.Equal(2, damaged.Length);
            ShipIsland.Drag(cam, damaged[0], ShipIsland.Views(window, true)[0]);
            ShipIsland.Drag(cam, damaged[1], ShipIsland.Views(window, true)[1]);
            Assert.True(window.RepairButton.gameObject.activeSelf);

            GameServer.AnswerOnce("RequestRepairShipsInOrder", GameServer.FromJson("{\"currency\": 0, \"gold\": 950, \"ships\": "
                + "[{\"id\": 3, \"leftSeconds\": 60, \"status\": \"OrderRepair\"}, {\"id\": 4, \"leftSeconds\": 60, \"status\": \"OrderRepair\"}]}"));
            window.RepairButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            ISFSObject sent = Game.Sent("RequestRepairShipsInOrder");
            Assert.Equal(new[] { 3, 4 }, sent.GetIntArray("shipIDs"));
            Assert.Equal((int)ResourceTypes.Gold, sent.GetInt("currency"));
            Assert.Equal(950, player.PlayerResources.Gold);
            Assert.Equal(UnitStatus.OrderRepair, player.GetUnit(4).status);
            Assert.True(RepairQueueBuilder.Instance.IsFirstUnitInQueue(3));

            EngineLoop.Run(61, 1f);
            Assert.Equal(UnitStatus.Available, player.GetUnit(3).status);
            Assert.Equal(100, player.GetUnit(3).currentHealth);
            Assert.True(RepairQueueBuilder.Instance.IsFirstUnitInQueue(4));

            window.RepairAllButton.CallMouseUpEvent();
            var speedUp = Assert.IsType<InformationWindowOkClose>(IslandWindowsManager.Instance.GetWindowOnTop());
            GameServer.AnswerOnce("RequestFinishRepairingOrder", GameServer.FromJson("{\"crystals\": 49}"));
            speedUp.ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.NotNull(Game.Sent("RequestFinishRepairingOrder"));
            Assert.Equal(UnitStatus.Available, player.GetUnit(4).status);
            Assert.Equal(100, player.GetUnit(4).currentHealth);
            Assert.Equal(49, player.PlayerResources.CrystalMoney);
            Assert.False(RepairQueueBuilder.Instance.QueueStarted);
        }
    }
}
