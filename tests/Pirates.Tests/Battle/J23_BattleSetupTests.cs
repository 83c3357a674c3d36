using System.Linq;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.ui.shipManager;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J23_BattleSetupTests
    {
        [Fact]
        public void EachMissionBuildsItsMapPlayersObjectsAndSkills()
        {
            foreach (var (type, name, placement, enemy) in new[] {
                (MissionTypes.SinglePlayer, "SingleMission", 4, typeof(Scout)),
                (MissionTypes.BonusMission, "BonusMission", 3, typeof(Scout)),
                (MissionTypes.BossMission, "BossMission", 4, typeof(BossShip)) })
            {
                MissionCreateObjects mission = BattleScene.Start(type, BattleScene.Answer(name));
                BattleMission battle = mission.Battle;

                Assert.Equal(8, MapManager.Instance.MapSizeX);
                Assert.Equal(placement, MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement).Count);
                Assert.Equal(new[] { 1, 100 }, battle.GetPlayerIDs());
                Assert.IsType(enemy, BattleMapManager.BattleInstance.GetObjectByCellIndex(new melritec.unity.Point(4, 3)));
                Assert.Equal(new[] { SkillTypes.Healing, SkillTypes.Lightning }, battle.GetPlayer(1).GetSkills().Select(s => s.SkillType));
                Assert.Equal(490, GameSettings.Instance.Player.PlayerResources.Rum);
                Assert.Equal(type == MissionTypes.BossMission ? "500" : "100", Object.FindObjectOfType<BaseUIInfo>().RewardMoney.text);
                Assert.True(UIAttackUnitSelection.AttackSelectionInstance.gameObject.activeInHierarchy);
                Assert.False(battle.IsBattleBegun);
                Assert.DoesNotContain(EngineLoop.Logs, l => l.Contains("Exception"));
                Assert.Equal(type == MissionTypes.BonusMission ? 1 : -1, PlayerPrefs.GetInt(SelectMissionPath.BONUS_MISSION_WIN_KEY + "Tropics", -1));
            }
        }
    }
}
