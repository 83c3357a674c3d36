using System.Linq;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J36_TutorialBattleTests
    {
        [Fact]
        public void NewPlayerStartsWithTheTutorialBattleAndItsShipsEnterByThemselves()
        {
            Modes.StartGame(d =>
            {
                d.GetSFSObject("account_data").PutInt("tutorialPassed", 0);
                d.GetSFSArray("ships").AddSFSObject(GameServer.FromJson(@"{""id"": 3, ""shipName"": ""Wind"", ""shipType"": ""Scout"",
                    ""experience"": 0, ""level"": 1, ""health"": 100, ""currentHealth"": 100, ""isDefence"": 0, ""pointX"": 0, ""pointY"": 0}"));
            }, () => Game.Sent("RequestStartTutorialBattle") != null);
            GameServer.Push("ResponseStartBattle", Modes.Data("Tutorial"));
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Tutorial_map", 5));
            TutorialMission mission = Modes.Scene<TutorialMission>(typeof(UITutorialInfo), typeof(MainUIAutocontrol));
            ISFSObject enter = Game.Sent("RequestEnterToBattle");
            Assert.Equal(new[] { (6, 9), (5, 9), (4, 10) }, new[] { "1", "2", "3" }.Select(id => (enter.GetSFSObject(id).GetInt("ptX"), enter.GetSFSObject(id).GetInt("ptY"))));
            Assert.Same(mission.Battle.GetPlayer(1).GetShip(3), BattleMapManager.BattleInstance.GetObjectByCellIndex(new Point(4, 10)));
            var ui = Object.FindObjectOfType<MainUIAutocontrol>();
            Assert.False(ui.EnableAutoControlButton);

            GameServer.Push("ResponseEnterToBattle", GameServer.FromJson("{\"id\": 1, \"beginData\": {\"endBattleDate\": 1700000600000}}"));
            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 1}"));
            EngineLoop.Run(10);
            Assert.Equal(LocalizationManager.GetText("Tutorial_1IslandAttack"), Object.FindObjectOfType<TutorialInformation>().Text.text);

            Input.MouseButtonsDown.Add(0);
            EngineLoop.Step();
            Input.MouseButtonsDown.Clear();
            Assert.Equal(LocalizationManager.GetText("TutorialAutoBattle"), Object.FindObjectOfType<TutorialInformation>().Text.text);
            Assert.True(ui.EnableAutoControlButton);

            ui.ButtonAutoControl.CallMouseUpEvent();
            EngineLoop.Run(30);
            Assert.Null(Object.FindObjectOfType<TutorialInformation>());
            Assert.Equal(1, PlayerPrefs.GetInt("autobattle"));
            Assert.True(Game.Sent("RequestMove") != null || Game.Sent("RequestAttack") != null);
            Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void SecondTutorialBattleGuidesTheNearestShipToAShootingCell()
        {
            BattleScene.StartGame();
            ISFSObject data = BattleScene.Answer("SingleMission");
            data.GetSFSArray("playersData").GetSFSObject(1).GetSFSArray("objects").GetSFSObject(0).PutInt("ptX", 7);
            MissionCreateObjects.BattleData = data;
            Application.LoadLevel("Tutorial2_map");
            EngineLoop.Step();
            TutorialMission2 mission = BattleScene.Build<TutorialMission2>(typeof(UITutorial2Info), typeof(MainUIAttackSelection));
            mission.ParentRoot = mission.ParentRoot.GetComponentInChildren<Camera>().gameObject;
            EngineLoop.Step();
            var selection = UIAttackUnitSelection.AttackSelectionInstance;
            Assert.True(EngineLoop.RunUntil(() => selection.EnableInput, 100));
            BattleScene.PlaceShip(selection, new Point(1, 3));
            BattleScene.PlaceShip(selection, new Point(1, 4));
            selection.StartBattleButton.CallMouseUpEvent();
            ((InformationWindowOkCancelClose)InformationWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();
            GameServer.Push("ResponseEnterToBattle", GameServer.FromJson("{\"id\": 1, \"beginData\": {\"endBattleDate\": 1700000600000}}"));
            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 1}"));
            EngineLoop.Run(10);
            Assert.Equal(LocalizationManager.GetText("TipTimeInBattle"), Object.FindObjectOfType<TutorialInformation>().Text.text);
            Click();

            // Out of range of the enemy Scout at (7,3): the girl asks to select the ship nearest to it, shown by the tutorial hex.
            var hexes = InputManager.Instance.HexController;
            Assert.Equal(LocalizationManager.GetText("SelectUnitIngame"), Object.FindObjectOfType<TutorialInformation>().Text.text);
            var ship = mission.Battle.GetPlayer(1).GetShip(hexes.checkIfPointInsideSelection(HexType.Tutorial, new Point(1, 3)) ? 1 : 2);
            Assert.True(hexes.checkIfPointInsideSelection(HexType.Tutorial, ship.MapPosition));
            BattleScene.Tap(ship.MapPosition);

            // Then to move it, within its move radius, to the nearest free cell from which it can shoot the enemy.
            Assert.Equal(LocalizationManager.GetText("MoveInGame"), Object.FindObjectOfType<TutorialInformation>().Text.text);
            Point target = new Point(0, 0);
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    if (hexes.checkIfPointInsideSelection(HexType.Tutorial, new Point(x, y)))
                        target = new Point(x, y);
            Assert.InRange(MapManager.Instance.CellsDistance(target, new Point(7, 3)), 1, 3);
            Assert.InRange(MapManager.Instance.CellsDistance(target, ship.MapPosition), 1, 3);
            EngineLoop.Run(20);   // the camera glides to the cell first
            BattleScene.Tap(target);
            ISFSObject move = Game.Sent("RequestMove");
            Assert.Equal((ship.ID, target.X, target.Y), (move.GetInt("shipID"), move.GetInt("pointX"), move.GetInt("pointY")));
        }

        static void Click()
        {
            Input.MouseButtonsDown.Add(0);
            EngineLoop.Step();
            Input.MouseButtonsDown.Clear();
            EngineLoop.Run(5);
        }
    }
}
