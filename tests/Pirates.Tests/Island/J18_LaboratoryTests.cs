using melritec.unity.pirates;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J18_LaboratoryTests
    {
        [Fact]
        public void LearningAShipSkillForGoldRunsItsTimerAndCrystalsFinishIt()
        {
            PlayerData player = ShipIsland.Start(d =>
            {
                ShipIsland.AddStructure(d, "Laboratory", 12, 12);
                var skills = new SFSArray();
                foreach (string ship in new[] { "Scout", "Light", "Heavy", "Support", "Assault" })
                    for (int level = 0; level < 3; level++)
                        skills.AddSFSObject(GameServer.FromJson(string.Format("{{\"passiveSkillType\": \"{0}\", \"level\": {1}, \"effectValue\": {2}, "
                            + "\"goldCost\": {3}, \"learnTimeSeconds\": 60}}", ship, level, 5 * level, 100 * level)));
                d.PutSFSArray("info_passive_skills", skills);
            });
            IslandLaboratory lab = ShipIsland.Laboratory();
            Assert.Equal("Scout", lab.SelectedShipName.text);
            Assert.Equal("100", lab.CostLabel.text);

            GameServer.AnswerOnce("RequestLearnShipSkill", GameServer.FromJson(
                "{\"currency\": 0, \"shipType\": \"Scout\", \"learnTimeSeconds\": 60, \"gold\": 900, \"crystals\": 50}"));
            lab.Buy.CallMouseUpEvent();
            EngineLoop.Run(2);
            ISFSObject sent = Game.Sent("RequestLearnShipSkill");
            Assert.Equal("Scout", sent.GetUtfString("shipType"));
            Assert.Equal((int)ResourceTypes.Gold, sent.GetInt("currency"));
            Assert.Equal(900, player.PlayerResources.Gold);
            Assert.True(SkillUpgrader.Instance.SkillIsUpgrading);
            Assert.True(lab.FinishNow.gameObject.activeSelf);

            EngineLoop.Run(10, 1f);
            GameServer.AnswerOnce("RequestConvertResToCrystal", GameServer.FromJson("{\"convertResult\": 1}"));
            lab.FinishNow.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal(50, Game.Sent("RequestConvertResToCrystal").GetInt("value"));
            var confirm = Assert.IsType<IslandConfirm>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("1", confirm.Cost.text);
            GameServer.AnswerOnce("RequestFinishLearnShipSkill", GameServer.FromJson("{\"crystals\": 49}"));
            confirm.OK.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.NotNull(Game.Sent("RequestFinishLearnShipSkill"));
            Assert.Equal(1, player.PlayerCharacter.GetPassiveSkillLvl(ShipTypes.Scout));
            Assert.Equal(49, player.PlayerResources.CrystalMoney);
            Assert.False(SkillUpgrader.Instance.SkillIsUpgrading);
        }
    }
}
