using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J25_MoveTests
    {
        [Fact]
        public void TappedCellInRangeMovesTheSelectedShipAndPicksUpTheRumThere()
        {
            ISFSObject data = BattleScene.Begun("SingleMission");
            data.GetSFSObject("missionParam").PutSFSArray("events", GameServer.FromJson("{\"a\": [{\"id\": 7, \"type\": 2, \"pointX\": 3, \"pointY\": 3}]}").GetSFSArray("a"));
            MissionCreateObjects mission = BattleScene.MyTurn(data);
            Ship scout = mission.Battle.GetPlayer(1).GetShip(1);
            int rum = GameSettings.Instance.Player.PlayerResources.Rum;
            BattleScene.Tap(new Point(1, 3));
            BattleScene.Tap(new Point(3, 3));

            ISFSObject move = Game.Sent("RequestMove");
            Assert.Equal(new[] { 1, 3, 3 }, new[] { move.GetInt("shipID"), move.GetInt("pointX"), move.GetInt("pointY") });
            GameServer.Push("ResponseMove", GameServer.FromJson("{\"targetID\": 1, \"move\": {\"pointX\": 3, \"pointY\": 3," +
                "\"mapEvents\": [{\"targetID\": 1, \"eventType\": \"mapObj\", \"id\": 7, \"rum\": 50}]}}"));
            EngineLoop.Run(30);
            Assert.Equal(new Point(3, 3), scout.MapPosition);
            Assert.Same(scout, BattleMapManager.BattleInstance.GetObjectByCellIndex(new Point(3, 3)));
            Assert.Null(BattleMapManager.BattleInstance.GetObjectByCellIndex(new Point(1, 3)));
            Assert.Equal(MapManager.Instance.GetPositionByCellIndex(new Point(3, 3)), scout.transform.position);
            Assert.Equal(rum + 50, GameSettings.Instance.Player.PlayerResources.Rum);
        }
    }
}
