using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J21_VisitIslandTests
    {
        [Fact]
        public void VisitFromAChatPopupLoadsThePlayersIslandAndGoesHome()
        {
            IslandScene.Start(d =>
            {
                GameServer.Answer("RequestPublicChatHistory", SocialIsland.Json("{'chatData': ['Ahoy|Bart/120/5/42/0/1700000000/0']}"));
                GameServer.Answer("RequestShowPlayerIsland", SocialIsland.Json("{'player_data': {'id': 42, 'heroName': 'Bart', 'heroLevel': 5, "
                    + "'gold': 3000, 'rum': 1200, 'trophy': 120, 'maxGold': 5000, 'maxRum': 5000}, 'ships': [], 'structures': [{'id': 7, "
                    + "'structureType': 'PiratePort', 'level': 1, 'currentHealth': 1000, 'health': 1000, 'pointX': 10, 'pointY': 10}]}"));
            }, SocialIsland.Chat);
            EngineLoop.Run(5);   // the chat slides aside while the island's windows come and go
            ChatManager.Instance.ChatButton.CallMouseUpEvent();
            EngineLoop.Run(5);
            ChatMessageItem bart = ChatManager.Instance.TabGlobalContent.ItemsParent.GetComponentInChildren<ChatMessageItem>(true);
            bart.VisitButton.CallMouseUpEvent();
            SocialIsland.PopupButton("VisitPlayerAndGuildIsland").CallMouseUpEvent();
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Show_Player_island"));
            Assert.Equal(42, Game.Sent("RequestShowPlayerIsland").GetInt("player_id"));
            Assert.Equal("Bart", Mission.EnemyPlayer.PlayerCharacter.characterName);

            SceneSetup.Add<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.gameObject.AddComponent<CameraManager>(); });
            SceneSetup.Add<MapManager>("IslandMap", m => { m.gameObject.AddComponent<BoxCollider>(); m.SetMapSize(20, 20); });
            PlayerIslandManager visit = SceneSetup.Add<PlayerIslandManager>("PlayerIslandManager",
                m => m.UICharacterBar = SceneSetup.Prefab<IslandUICharacterManager>("UICharacterBar"));
            EngineLoop.Run(60);
            Assert.IsType<Port>(visit.BuildingsInScene[7]);
            Assert.Equal("3000", visit.MoneyLabel.text);
            Assert.Equal("120", visit.Trophy.text);
            Assert.True(visit.ToIsland.gameObject.activeSelf);

            visit.ToIsland.CallMouseUpEvent();
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Player_island"));
        }
    }
}
