using System.Linq;
using melritec.unity;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.UIInfo;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class ModeRuleTests
    {
        // A raid the game comes back to after it began: my Scout 1 at (2,5) faces the enemy's port 71 and Light 72 at (4,5).
        static (PvPMission, UIPvPInfo) BegunRaid()
        {
            ISFSObject data = Modes.Data("PvPMission");
            data.GetSFSObject("missionParam").PutBool("battleBegun", true);
            data.GetSFSObject("missionParam").PutInt("round", 1);
            data.PutLong("endBattleDate", 1700000180000);
            ISFSObject enemy = data.GetSFSArray("playersData").GetSFSObject(1);
            enemy.GetSFSArray("objects").GetSFSObject(1).PutInt("ptX", 4);
            data.GetSFSArray("playersData").GetSFSObject(0).PutSFSArray("objects", GameServer.FromJson(@"{""o"": [{""id"": 1, ""objectType"": 0,
                ""shipType"": 0, ""shipName"": ""Sea Gull"", ""level"": 1, ""health"": 100, ""currentHealth"": 100, ""moveRadius"": 3,
                ""shootRadius"": 3, ""damage"": 20, ""ptX"": 2, ""ptY"": 5}]}").GetSFSArray("o"));
            var mission = Modes.Start<PvPMission>("Enemy_island", data, typeof(UIPvPInfo), typeof(PvPUI));
            return (mission, Object.FindObjectOfType<UIPvPInfo>());
        }

        static void Shot(int attacker, int target, int damage)
        {
            GameServer.Push("ResponseAttack", GameServer.FromJson("{\"attackData\": [{\"attackerID\": " + attacker + ", \"targetID\": " + target +
                ", \"attack\": {\"damageData\": {\"damage\": " + damage + "}}}]}"));
            EngineLoop.Run(50);
        }

        [Fact]
        public void SinkingTheLastEnemyShipObtainsTheKillAllUnitsStar()
        {
            var (mission, info) = BegunRaid();
            Assert.All(info.Stars.Concat(info.LostStars).Concat(info.UnobtainedStars), s => Assert.False(s.activeSelf));

            Shot(1, 72, 150);

            Assert.True(mission.Battle.GetBattleObject(72).IsDestroyed());
            Assert.True(info.Stars[0].activeSelf);
            Assert.Equal(LocalizationManager.GetText("KillAllUnitsObjective"), info.StarLabels[0].text);
            Assert.False(info.Stars[1].activeSelf);
        }

        [Fact]
        public void LosingMyOnlyShipLosesTheSaveStarAndLeavesTheOthersUnobtainable()
        {
            var (mission, info) = BegunRaid();

            Shot(72, 1, 100);

            Assert.Equal(new[] { true, true, false }, info.UnobtainedStars.Take(3).Select(s => s.activeSelf));
            Assert.True(info.LostStars[2].activeSelf);
            Assert.Equal(LocalizationManager.GetText("SaveAllUnitsObjective"), info.LostStarLabels[2].text);
            Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("Exception"));
        }

        // An online battle the game comes back to: my Scout 1 at (2,5), the enemy's Scout 81 at (9,5); my turn lasts 20 s of
        // my own time: the clock stops while a ship of the battle moves, and at 0 the game ends my turn.
        [Fact]
        public void MyTurnEndsAfterTwentySecondsNotCountingShipMoves()
        {
            ISFSObject data = Modes.Data("Multiplayer");
            data.GetSFSObject("missionParam").PutBool("battleBegun", true);
            data.GetSFSObject("missionParam").PutInt("round", 1);
            data.PutLong("endBattleDate", 1700000600000);
            ISFSArray players = data.GetSFSArray("playersData");
            players.GetSFSObject(0).PutSFSArray("objects", Objects(1, 2));
            players.GetSFSObject(1).PutSFSArray("objects", Objects(81, 9));
            Modes.Start<MultiplayerMission>("Multiplayer_map", data, typeof(UIMultiplayerInfo), typeof(MainUIAttackSelection));
            int Ends() => GameServer.Requests.Count(r => r.Name == "RequestStartNextRound");
            int resumed = Ends();

            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 1}"));
            EngineLoop.Run(6);
            float start = Time.time;
            EngineLoop.Run(50);
            GameServer.Push("ResponseMove", GameServer.FromJson("{\"targetID\": 1, \"move\": {\"pointX\": 4, \"pointY\": 5}}"));
            Assert.True(EngineLoop.RunUntil(() => Ends() > resumed, 400));

            float moving = Time.time - start - 20;
            Assert.InRange(moving, 0.5f, 5f);
            Assert.Equal(new melritec.unity.Point(4, 5), Object.FindObjectOfType<MultiplayerMission>().Battle.GetBattleObject(1).MapPosition);
        }

        // Against the AI the server sends the AI's ships at once; the game keeps them hidden 8-20 s, as if the AI placed them.
        [Fact]
        public void AIOpponentsShipsShowUpOnlyAfterItsPlacingTime()
        {
            ISFSObject data = Modes.Data("Multiplayer");
            data.GetSFSArray("playersData").GetSFSObject(1).PutSFSArray("objects", Objects(81, 9));
            var mission = Modes.Start<MultiplayerMissionAI>("MultiplayerAI_map", data, typeof(UIMultiplayerInfo), typeof(MainUIAttackSelection));
            var ship = mission.Battle.GetPlayer(8).GetShip(81);
            float start = Time.time;
            Assert.False(ship.gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => ship.gameObject.activeSelf, 250));
            Assert.InRange(Time.time - start, 7.9f, 20.1f);
            Assert.True(ship.HealthBarController.gameObject.activeSelf);
        }

        static ISFSArray Objects(int id, int x)
        {
            return GameServer.FromJson("{\"o\": [{\"id\": " + id + ", \"objectType\": 0, \"shipType\": 0, \"shipName\": \"S\", \"level\": 1, " +
                "\"health\": 100, \"currentHealth\": 100, \"moveRadius\": 3, \"shootRadius\": 2, \"damage\": 20, \"ptX\": " + x + ", \"ptY\": 5}]}").GetSFSArray("o");
        }
    }
}
