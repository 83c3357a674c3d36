using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.UIInfo;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J34_MultiplayerTests
    {
        [Fact]
        public void OnlineBattleRunsThePlacementAndTurnTimersAndShowsADisconnect()
        {
            MultiplayerMission mission = Modes.Start<MultiplayerMission>("Multiplayer_map", Modes.Data("Multiplayer"), typeof(UIMultiplayerInfo), typeof(MainUIAttackSelection));
            var info = Object.FindObjectOfType<UIMultiplayerInfo>();
            EngineLoop.Run(2);
            Assert.Equal("00:30", info.TimerLabel.text);
            EngineLoop.Run(10);
            Assert.StartsWith("00:2", info.TimerLabel.text);
            Assert.Equal(("10", "(-9)"), (info.TrophyText.text, info.TrophyLostText.text));

            GameServer.Push("ResponseEnterToBattle", GameServer.FromJson(@"{""id"": 8, ""objects"": [{""id"": 81, ""objectType"": 0, ""shipType"": 0,
                ""shipName"": ""Shark"", ""level"": 2, ""health"": 100, ""currentHealth"": 100, ""moveRadius"": 3, ""shootRadius"": 3, ""damage"": 20, ""ptX"": 9, ""ptY"": 5}]}"));
            GameServer.Push("ResponseEnterToBattle", GameServer.FromJson(@"{""id"": 1, ""beginData"": {""endBattleDate"": 1700000600000}}"));
            EngineLoop.Run(2);
            Assert.True(mission.Battle.IsBattleBegun);
            Assert.Equal(new Point(9, 5), mission.Battle.GetPlayer(8).GetShip(81).MapPosition);
            Assert.Equal("0%", info.ProgressText.text);

            GameServer.Push("ResponseStartNextRound", GameServer.FromJson(@"{""id"": 8}"));
            EngineLoop.Run(10);
            Assert.Equal("Enemy's turn: 20", info.TurnLeftTimeLabel.text);
            Assert.Equal(new Color32(233, 50, 50, 255), (Color32)info.TurnLeftTimeLabel.color);

            Assert.Null(Game.Sent("RequestStartNextRound"));   // my turn, with no ship placed nothing to do: it ends at once
            GameServer.Push("ResponseStartNextRound", GameServer.FromJson(@"{""id"": 1}"));
            EngineLoop.Run(10);
            Assert.Equal("Your turn: 20", info.TurnLeftTimeLabel.text);
            Assert.NotNull(Game.Sent("RequestStartNextRound"));

            GameServer.Push("ResponseBattleMessage", GameServer.FromJson(@"{""message"": 0, ""playerID"": 8, ""duration"": 30}"));
            EngineLoop.Step();
            var enemy = MainUI.Instance.GetPlayerInfo(8);
            Assert.True(enemy.DisconectIcon.gameObject.activeSelf);
            Assert.Equal("The enemy has 30 s to come back", info.ReconectionTimeLabel.text);
            GameServer.Push("ResponseBattleMessage", GameServer.FromJson(@"{""message"": 1, ""playerID"": 8}"));
            EngineLoop.Step();
            Assert.False(enemy.DisconectIcon.gameObject.activeSelf);
            Assert.Equal("", info.ReconectionTimeLabel.text);
            Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("Exception"));
        }
    }
}
