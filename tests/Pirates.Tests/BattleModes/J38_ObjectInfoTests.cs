using System.Linq;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J38_ObjectInfoTests
    {
        [Fact]
        public void HoldingAnEnemyShipShowsItsParamsUntilTheNextTouch()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            BattleObject enemy = mission.Battle.GetBattleObject(101);
            Vector2 at = Camera.main.WorldToScreenPoint(MapManager.Instance.GetPositionByCellIndex(enemy.MapPosition));
            Input.touches = new[] { new Touch { position = at, phase = TouchPhase.Began } };
            EngineLoop.Step();
            Input.touches = new[] { new Touch { position = at, phase = TouchPhase.Stationary } };
            EngineLoop.Run(5);
            Assert.False(ObjectInfoController.Instance.IsShowing());
            EngineLoop.Run(8);

            Assert.True(ObjectInfoController.Instance.IsShowing());
            ObjectInfoWindow window = Object.FindObjectOfType<ObjectInfoWindow>();
            Assert.Equal("Scout", window.SelectedPlayerName.text);
            ObjectInfoView[] rows = window.GetComponentsInChildren<ObjectInfoView>();
            Assert.Equal(new[] { "health", "attack", "damage", "speed" }, rows.Select(r => r.Icon.spriteName));
            Assert.Equal("100/100", rows[0].Label.text);

            Input.touches = new[] { new Touch { position = at, phase = TouchPhase.Ended } };
            EngineLoop.Step();
            Input.touches = new[] { new Touch { position = Vector2.zero, phase = TouchPhase.Began } };
            EngineLoop.Run(2);
            Input.touches = new Touch[0];
            Assert.False(ObjectInfoController.Instance.IsShowing());
        }
    }
}
