using melritec.unity;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J26_AttackTests
    {
        [Fact]
        public void SecondTapOnAnEnemyShootsItFromEveryShipInRange()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            BattleObject enemy = mission.Battle.GetBattleObject(101);
            BattleScene.Tap(enemy.MapPosition);
            Assert.Null(Game.Sent("RequestAttack"));
            BattleScene.Tap(enemy.MapPosition);

            Assert.Equal(new[] { 1, 2 }, Game.Sent("RequestAttack").GetIntArray("attackerIDs"));
            Assert.Equal(101, Game.Sent("RequestAttack").GetInt("targetID"));
            GameServer.Push("ResponseAttack", GameServer.FromJson("{\"attackData\": [" +
                "{\"attackerID\": 1, \"targetID\": 101, \"attack\": {\"damageData\": {\"damage\": 20}}}," +
                "{\"attackerID\": 2, \"targetID\": 101, \"attack\": {\"damageData\": {\"damage\": 30}}}]}"));
            EngineLoop.Run(50);
            Assert.Equal(50, enemy.CurrentHealth);
        }
    }
}
