using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.UI.Ships;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class BattleRuleTests
    {
        // A begun single mission with the enemy ship 101 at that cell.
        static ISFSObject EnemyAt(int x, int y)
        {
            ISFSObject data = BattleScene.Begun("SingleMission");
            ISFSObject enemy = data.GetSFSArray("playersData").GetSFSObject(1).GetSFSArray("objects").GetSFSObject(0);
            enemy.PutInt("ptX", x);
            enemy.PutInt("ptY", y);
            return data;
        }

        [Fact]
        public void OnlyCellsInMoveRangeAndShipsInShootRangeAct()
        {
            MissionCreateObjects mission = BattleScene.MyTurn(EnemyAt(5, 4));
            BattleScene.Tap(new Point(1, 3));
            BattleScene.Tap(new Point(7, 7));
            Assert.Null(Game.Sent("RequestMove"));

            BattleScene.Tap(new Point(5, 4));
            BattleScene.Tap(new Point(5, 4));
            Assert.Equal(new[] { 2 }, Game.Sent("RequestAttack").GetIntArray("attackerIDs"));
        }

        [Fact]
        public void DamageToZeroSinksTheShipAndNoEnemyIsLeft()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            BattleObject enemy = mission.Battle.GetBattleObject(101);
            BattleScene.Tap(enemy.MapPosition);
            BattleScene.Tap(enemy.MapPosition);
            GameServer.Push("ResponseAttack", GameServer.FromJson("{\"attackData\": [" +
                "{\"attackerID\": 1, \"targetID\": 101, \"attack\": {\"damageData\": {\"damage\": 60}}}," +
                "{\"attackerID\": 2, \"targetID\": 101, \"attack\": {\"damageData\": {\"damage\": 60}}}]}"));
            EngineLoop.Run(50);

            Assert.Equal(0, enemy.CurrentHealth);
            Assert.True(enemy.IsDestroyed());
            Assert.Equal(Constants.sOutOfScreen, enemy.transform.position);
            Assert.False(mission.Battle.IsAnyEnemyAlive(mission.Battle.GetPlayer(1)));
            Assert.Single(GameServer.Requests.FindAll(r => r.Name == "RequestStartNextRound"));
        }

        [Fact]
        public void ABonusNeedsItsCrystalsAndATargetItCanHelp()
        {
            ISFSObject data = EnemyAt(4, 3);
            data.GetSFSArray("playersData").GetSFSObject(0).PutInt("crystals", 4);
            BattleScene.MyTurn(data);
            var info = Object.FindObjectOfType<UIShipInfoBonuses>();
            Assert.All(info.BonusButtons, b => Assert.False(b.BuyButton.enabled));
            Assert.Equal(new[] { "Heal", "Resurections_inactive", "DoubleDamage", "Nitro", "Snuffout_inactive" },
                System.Array.ConvertAll(info.BonusButtons, b => b.BonusIcon.spriteName));
            Assert.Equal(Color.red, info.BonusButtons[0].CostText.color);

            BattleScene.Tap(new Point(1, 4));
            Assert.Equal("Heal_inactive", Object.FindObjectOfType<UIShipInfoBonuses>().BonusButtons[0].BonusIcon.spriteName);
        }

        [Fact]
        public void RoundsAlternateAndAnIdleFleetEndsMyRound()
        {
            MissionCreateObjects mission = BattleScene.MyTurn(EnemyAt(7, 7));
            BattlePlayer me = mission.Battle.GetPlayer(1);
            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 100}"));
            EngineLoop.Run(10);
            Assert.All(me.GetSkills(), s => Assert.False(s.GetComponent<Collider>().enabled));

            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 1}"));
            EngineLoop.Run(10);
            Assert.All(me.GetSkills(), s => Assert.True(s.GetComponent<Collider>().enabled));
            int rounds = GameServer.Requests.FindAll(r => r.Name == "RequestStartNextRound").Count;
            BattleScene.Tap(new Point(1, 3));
            BattleScene.Tap(new Point(2, 2));
            GameServer.Push("ResponseMove", GameServer.FromJson("{\"targetID\": 1, \"move\": {\"pointX\": 2, \"pointY\": 2}}"));
            EngineLoop.Run(30);
            Assert.Equal(0, me.GetShip(2).MoveRadiusLeft);
            Assert.Equal(rounds + 1, GameServer.Requests.FindAll(r => r.Name == "RequestStartNextRound").Count);
        }

        [Fact]
        public void EnemyAIUsesSkillsFirstThenSailsIntoRange()
        {
            ISFSObject data = EnemyAt(7, 7);
            data.GetSFSArray("playersData").GetSFSObject(1).PutSFSArray("skills", GameServer.FromJson("{\"a\": [{\"skillType\": 4, \"cooldown\": 3, \"cooldownLeft\": 0}]}").GetSFSArray("a"));
            MissionCreateObjects mission = BattleScene.MyTurn(data);
            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 100}"));
            EngineLoop.Run(10);
            Assert.Equal(new object[] { 100, "Lightning", 1 }, new object[] { Game.Sent("RequestUseSkill").GetInt("playerID"),
                Game.Sent("RequestUseSkill").GetUtfString("skillType"), Game.Sent("RequestUseSkill").GetInt("targetID") });

            GameServer.Push("ResponseUseSkill", GameServer.FromJson("{\"playerID\": 100, \"targetID\": 1, \"skillType\": 4, \"damageData\": {\"damage\": 10}}"));
            EngineLoop.Run(30);
            ISFSObject move = Game.Sent("RequestMove");
            Assert.Equal(101, move.GetInt("shipID"));
            Point to = new Point(move.GetInt("pointX"), move.GetInt("pointY"));
            Assert.InRange(MapManager.Instance.CellsDistance(new Point(7, 7), to), 1, 3);
            Assert.True(MapManager.Instance.CellsDistance(to, new Point(1, 3)) < MapManager.Instance.CellsDistance(new Point(7, 7), new Point(1, 3)));
        }

        [Fact]
        public void ToIslandExitsBeforeTheBattleAndLeavesAfterEntering()
        {
            BattleScene.Start(MissionTypes.SinglePlayer, BattleScene.Answer("SingleMission"));
            Object.FindObjectOfType<melritec.unity.pirates.Battle.UI.MainUIToIsland>().ButtonToIsland.CallMouseUpEvent();
            ((InformationWindowOkClose)BattleWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();
            Assert.NotNull(Game.Sent("RequestExitFromBattle"));
            GameServer.Push("ResponseExitFromBattle", GameServer.FromJson("{\"success\": true}"));
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Player_island", 10));

            BattleScene.Start(MissionTypes.SinglePlayer, BattleScene.Answer("SingleMission"));
            GameServer.Push("ResponseEnterToBattle", GameServer.FromJson("{\"id\": 1, \"beginData\": {\"endBattleDate\": 1700000600000}}"));
            EngineLoop.Run(5);
            Object.FindObjectOfType<melritec.unity.pirates.Battle.UI.MainUIToIsland>().ButtonToIsland.CallMouseUpEvent();
            ((InformationWindowOkClose)BattleWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();
            Assert.NotNull(Game.Sent("RequestLeaveBattle"));
        }
        [Fact]
        public void AnObjectWithASegmentOffTheMapIsRemovedWhole()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            BattleMapManager map = BattleMapManager.BattleInstance;
            BattleObject enemy = mission.Battle.GetBattleObject(101);
            map.RemoveObject(enemy, enemy.MapPosition);
            map.AddObject(enemy, new Point(0, 0), new Point(-1, 0), new Point(1, 0));
            map.RemoveObject(enemy, new Point(0, 0));
            Assert.Equal(ObstacleType.None, map.GetCellObstacleType(new Point(1, 0)));
        }
    }
}
