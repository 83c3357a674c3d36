using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J22_PvPOpponentTests
    {
        static void OpenPvPTypes(int heroLevel)
        {
            IslandScene.Start(d =>
            {
                d.GetSFSObject("account_data").PutInt("heroLevel", heroLevel);
                PlayerPrefs.SetInt("heroLevel", heroLevel);
            });
            IslandUIManager.Instance.Attack.CallMouseUpEvent();
            Modes.TapTips();
            SelectBattleType.Instance.PVPData.ActionButton.CallMouseUpEvent();
            Modes.TapTips();
        }

        [Fact]
        public void IslandRaidIsRequestedAndTheEnemyIslandLoaded()
        {
            OpenPvPTypes(2);
            SelectPvPType.SelectPvPTypeInstance.PVPData.ActionButton.CallMouseUpEvent();
            Assert.Equal((int)ResourceTypes.Rum, Game.Sent("RequestStartPvPBattle").GetInt("currency"));

            ISFSObject battle = Modes.Data("PvPMission");
            GameServer.Push("ResponseStartBattle", battle);
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Enemy_island", 20));
            Assert.Equal(450, GameSettings.Instance.Player.PlayerResources.Rum);
            Assert.Same(battle, MissionCreateObjects.BattleData);
            Assert.True(IslandManager.WasInBattle);
        }

        [Fact]
        public void OnlineSearchWithoutAnOpponentFallsBackToABattleAgainstTheAI()
        {
            OpenPvPTypes(4);
            SelectPvPType.SelectPvPTypeInstance.OnlinePVPData.ActionButton.CallMouseUpEvent();
            Assert.Equal((int)ResourceTypes.Rum, Game.Sent("RequestStartMultiplayerBattle").GetInt("currency"));
            GameServer.Push("ResponseStartBattle", GameServer.FromJson("{\"WaitAnotherPlayers\": true}"));
            EngineLoop.Step();
            var search = Assert.IsType<IslandOpponentSearch>(IslandWindowsManager.Instance.GetWindowOnTop());
            float start = Time.time;   // 15 s to wait for a player
            EngineLoop.Run(51);
            Assert.Equal("9s", search.TimerLabel.text);

            Assert.True(EngineLoop.RunUntil(() => Game.Sent("RequestStartMultiplayerBattleAI") != null, 200));
            Assert.InRange(Time.time - start, 14.5f, 15.5f);
            ISFSObject battle = Modes.Data("Multiplayer");
            GameServer.Push("ResponseStartBattle", battle);
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "MultiplayerAI_map", 5));
            Assert.Same(battle, MissionCreateObjects.BattleData);
        }

        [Fact]
        public void IslandRaidOpensAtHeroLevelTwoAndOnlineBattlesAtFour()
        {
            OpenPvPTypes(2);
            Assert.NotEqual(Color.red, SelectBattleType.Instance.PVPData.ButtonLabel.color);
            var online = SelectPvPType.SelectPvPTypeInstance.OnlinePVPData;
            Assert.Equal(("Level 4", Color.red), (online.ButtonLabel.text, online.ButtonLabel.color));
            Assert.False(online.ActionButton.GetComponent<Collider>().enabled);
        }

        [Fact]
        public void AnErrorAnswerGivesTheButtonsBackButKeepsTheLevelLock()
        {
            OpenPvPTypes(2);
            SelectPvPType window = SelectPvPType.SelectPvPTypeInstance;
            window.PVPData.ActionButton.CallMouseUpEvent();
            Assert.False(window.ButtonClose.GetComponent<Collider>().enabled);
            GameServer.Push("ResponseStartBattle", GameServer.FromJson("{\"Error\": \"BattleNotStarted\"}"));
            EngineLoop.Step();
            Assert.True(window.ButtonClose.GetComponent<Collider>().enabled);
            Assert.True(window.PVPData.ActionButton.GetComponent<Collider>().enabled);
            Assert.False(window.OnlinePVPData.ActionButton.GetComponent<Collider>().enabled);
        }
    }
}
