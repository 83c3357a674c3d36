using melritec.unity;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J24_PlaceShipsTests
    {
        [Fact]
        public void ShipsDraggedOntoPlacementCellsEnterTheBattle()
        {
            MissionCreateObjects mission = BattleScene.Start(MissionTypes.SinglePlayer, BattleScene.Answer("SingleMission"));
            var selection = UIAttackUnitSelection.AttackSelectionInstance;
            Assert.True(EngineLoop.RunUntil(() => selection.EnableInput, 100));

            BattleScene.PlaceShip(selection, new Point(1, 3));
            BattleScene.PlaceShip(selection, new Point(1, 4));
            selection.StartBattleButton.CallMouseUpEvent();
            ((InformationWindowOkCancelClose)InformationWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();

            ISFSObject sent = Game.Sent("RequestEnterToBattle");
            Assert.Equal(new[] { 1, 3, 1, 4 }, new[] { sent.GetSFSObject("1").GetInt("ptX"), sent.GetSFSObject("1").GetInt("ptY"),
                sent.GetSFSObject("2").GetInt("ptX"), sent.GetSFSObject("2").GetInt("ptY") });
            Assert.Same(mission.Battle.GetPlayer(1).GetShip(2), BattleMapManager.BattleInstance.GetObjectByCellIndex(new Point(1, 4)));
            Assert.False(mission.Battle.IsBattleBegun);

            GameServer.Push("ResponseEnterToBattle", GameServer.FromJson("{\"id\": 1, \"beginData\": {\"endBattleDate\": 1700000600000}}"));
            EngineLoop.Run(5);
            Assert.True(mission.Battle.IsBattleBegun);
        }
    }
}
