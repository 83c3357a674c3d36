using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J27_ActiveSkillTests
    {
        [Fact]
        public void SkillCardThenTargetUsesTheSkill()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            ActiveSkill lightning = mission.Battle.GetPlayer(1).GetSkill(SkillTypes.Lightning);
            BattleObject enemy = mission.Battle.GetBattleObject(101);
            lightning.ClickHandler.CallMouseUpEvent();
            BattleScene.Tap(enemy.MapPosition);

            Assert.Equal(new object[] { 1, "Lightning", 101 }, new object[] { Game.Sent("RequestUseSkill").GetInt("playerID"),
                Game.Sent("RequestUseSkill").GetUtfString("skillType"), Game.Sent("RequestUseSkill").GetInt("targetID") });
            GameServer.Push("ResponseUseSkill", GameServer.FromJson("{\"playerID\": 1, \"targetID\": 101, \"skillType\": 4, \"damageData\": {\"damage\": 25}}"));
            EngineLoop.Run(30);
            Assert.Equal(75, enemy.CurrentHealth);
            Assert.False(lightning.IsAvailable);
            Assert.False(lightning.GetComponent<Collider>().enabled);
        }
    }
}
