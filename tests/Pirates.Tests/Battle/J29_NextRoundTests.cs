using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Spawns;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J29_NextRoundTests
    {
        [Fact]
        public void NextRoundPlaysMapEventsSetsRoundDataAndSpawns()
        {
            ISFSObject data = BattleScene.Begun("SingleMission");
            data.GetSFSObject("missionParam").PutSFSArray("events", GameServer.FromJson("{\"a\": [{\"id\": 7, \"type\": 0, \"pointX\": 4, \"pointY\": 4}]}").GetSFSArray("a"));
            data.GetSFSArray("playersData").GetSFSObject(0).GetSFSArray("skills").GetSFSObject(1).PutInt("cooldownLeft", 2);
            MissionCreateObjects mission = BattleScene.MyTurn(data);
            Assert.IsType<SquidSpawn>(mission.Battle.GetMapObject(7));
            ActiveSkill lightning = mission.Battle.GetPlayer(1).GetSkill(SkillTypes.Lightning);
            Assert.False(lightning.IsAvailable);

            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 1," +
                "\"battleEvents\": [{\"eventType\": \"mapObj\", \"id\": 7, \"targets\": [{\"targetID\": 101, \"damageData\": {\"damage\": 30}}]}]," +
                "\"roundData\": {\"skillsData\": [{\"skillType\": 4, \"cooldownLeft\": 0}]}," +
                "\"spawnData\": [{\"id\": 8, \"type\": 3, \"pointX\": 6, \"pointY\": 6}]}"));
            EngineLoop.Run(20);

            Assert.Equal(70, mission.Battle.GetBattleObject(101).CurrentHealth);
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => mission.Battle.GetMapObject(7));
            Assert.IsType<TreasureGold>(mission.Battle.GetMapObject(8));
            Assert.True(lightning.IsAvailable);
            Assert.Equal(3, mission.Battle.GetPlayer(1).GetShip(1).MoveRadiusLeft);
        }
    }
}
