using melritec.unity;
using melritec.unity.pirates;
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

            Drag(selection, new Point(1, 3));
            Drag(selection, new Point(1, 4));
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

        // Mouse down on the first ship card, over the map cell, up: the placer puts the ship there.
        static void Drag(UIAttackUnitSelection selection, Point to)
        {
            Camera ui = selection.SelectionPanel.root.GetComponentInChildren<Camera>();
            Input.mousePosition = ui.WorldToScreenPoint(selection.CellsList[0].transform.position);
            Input.MouseButtons.Add(0);
            Input.MouseButtonsDown.Add(0);
            EngineLoop.Step();
            Input.MouseButtonsDown.Clear();
            Input.mousePosition = Camera.main.WorldToScreenPoint(MapManager.Instance.GetPositionByCellIndex(to));
            EngineLoop.Step();
            Input.MouseButtons.Clear();
            Input.MouseButtonsUp.Add(0);
            EngineLoop.Step();
            Input.MouseButtonsUp.Clear();
            Input.mousePosition = Vector3.zero;
            EngineLoop.Run(10);
        }
    }
}
