using System.Linq;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class SkillRuleTests
    {
        // My turn in a begun battle with these skills; then the server's answers to their use, each played in turn.
        static BattleMission Use(params (SkillTypes skill, int target, string data)[] uses)
        {
            ISFSObject battle = BattleScene.Begun("SingleMission");
            var skills = new SFSArray();
            foreach (var use in uses)
                skills.AddSFSObject(GameServer.FromJson("{\"skillType\": " + (int)use.skill + ", \"cooldown\": 3, \"cooldownLeft\": 0}"));
            battle.GetSFSArray("playersData").GetSFSObject(0).PutSFSArray("skills", skills);
            BattleMission mission = BattleScene.MyTurn(battle).Battle;
            foreach (var use in uses)
                GameServer.Push("ResponseUseSkill", GameServer.FromJson("{\"playerID\": 1, \"targetID\": " + use.target +
                    ", \"skillType\": " + (int)use.skill + (use.data == "" ? "" : ", " + use.data) + "}"));
            EngineLoop.Run(300);
            Assert.DoesNotContain(EngineLoop.Logs, l => l.Contains("Exception"));
            Assert.All(mission.GetPlayer(1).GetSkills(), s => Assert.False(s.IsAvailable));
            return mission;
        }

        [Fact]
        public void EnemySkillsDamageOrBlockTheTarget()
        {
            const string damage = "\"damageData\": {\"damage\": 10}";
            BattleMission battle = Use((SkillTypes.Meteorite, 101, damage), (SkillTypes.Lightning, 101, damage), (SkillTypes.Kraken, 101, damage),
                (SkillTypes.DevilFish, 101, damage), (SkillTypes.FireStorm, 101, damage),
                (SkillTypes.Freeze, 101, ""), (SkillTypes.WetPowder, 101, ""), (SkillTypes.Petrification, 101, ""));
            var enemy = (ShootShip)battle.GetBattleObject(101);
            Assert.Equal(50, enemy.CurrentHealth);
            Assert.Equal(new[] { 0, 0 }, new[] { enemy.MoveRadius, enemy.ShootRadius });
            Assert.True(enemy.HasEffect(EffectTypes.Freeze) && enemy.HasEffect(EffectTypes.WetPowder) && enemy.HasEffect(EffectTypes.Petrification));
            Assert.Equal(MapManagerPosition(enemy), enemy.transform.position);
        }

        [Fact]
        public void OwnSkillsHealLuckSelfDestroyResurrectAndTakeOver()
        {
            BattleMission battle = Use((SkillTypes.Healing, 1, "\"restoreData\": {\"restoredHP\": 20}"), (SkillTypes.Recovery, 1, "\"restoreData\": {\"restoredHP\": 10}"),
                (SkillTypes.Luck, 1, ""),
                (SkillTypes.SelfDestroy, 2, "\"damageData\": {\"damage\": 150}, \"targets\": [{\"targetID\": 101, \"damageData\": {\"damage\": 30}}]"),
                (SkillTypes.Resurrection, 2, "\"restoreData\": {\"restoredHP\": 75}"), (SkillTypes.Influence, 101, ""));
            BattlePlayer me = battle.GetPlayer(1);
            Assert.Equal(90, me.GetShip(1).CurrentHealth);
            Assert.Equal(75, me.GetShip(2).CurrentHealth);
            Assert.Equal(2, ((ShootShip)me.GetShip(1)).ShootCountLeft);
            Assert.Equal(70, battle.GetBattleObject(101).CurrentHealth);
            Assert.True(me.HasShip(101));
            Assert.False(battle.GetPlayer(100).HasShip(101));
        }

        static Vector3 MapManagerPosition(BattleObject obj) => melritec.unity.pirates.MapManager.Instance.GetPositionByCellIndex(obj.MapPosition);
    }
}
