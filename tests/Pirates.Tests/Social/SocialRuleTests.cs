using System;
using System.Linq;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class SocialRuleTests
    {
        [Fact]
        public void GuildJoinAnswersShowTheirMessageAndLeaveThePlayerOutside()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                SocialIsland.Tavern(d);
                GameServer.Answer("RequestRecomendedGuilds", SocialIsland.Json("{'guildsData': [" + J41_GuildJoinTests.Guild + "]}"));
                GameServer.Answer("RequestGuildMembers", SocialIsland.Json("{'membersData': []}"));
                GameServer.AnswerOnce("RequestJoinToGuild", SocialIsland.Json("{'GuildFull': true}"));
                GameServer.AnswerOnce("RequestJoinToGuild", SocialIsland.Json("{'RequestSended': true}"));
            }, SocialIsland.Guilds);
            IslandGuildCreateFindManager search = J41_GuildJoinTests.OpenSearch();
            search.FindGuildData.FindGuildLoader.ParentObj.GetComponentInChildren<ScoreItemGuild>(true).GetComponent<UIButtonClick>().CallMouseUpEvent();
            EngineLoop.Run(2);
            UIButtonClick enter = search.FindGuildData.GuildPlayersController.EnterGuildButton;

            enter.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.True(IslandScene.Shows("GuildInviteGuildIsFull"));
            enter.CallMouseUpEvent();
            EngineLoop.Run(20);
            Assert.True(IslandScene.Shows("GuildEnterRequestSent"));
            Assert.Null(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal(2, GameServer.Requests.Count(r => r.Name == "RequestJoinToGuild"));
            Assert.False(player.IsInGuild);
        }

        [Fact]
        public void ChatBanFromTheServerStopsSendingAndMutedPlayersStayMuted()
        {
            IslandScene.Start(d =>
            {
                PlayerPrefs.SetString("mutted_id", "42");
                GameServer.Answer("RequestPublicChatHistory", SocialIsland.Json("{'chatData': ['Ahoy|Bart/120/5/42/0/1700000000/0']}"));
            }, SocialIsland.Chat);
            ChatManager chat = ChatManager.Instance;
            GlobalChatTab tab = chat.TabGlobalContent;
            Assert.Equal("", tab.ItemsParent.GetComponentInChildren<ChatMessageItem>(true).SenderMessage.text);

            GameServer.Push("ResponseBanPlayerChat", SocialIsland.Json("{'bannedChat': 1800000000000, 'minutes': 60}"));
            EngineLoop.Run(2);
            Assert.True(IslandScene.Shows("ChatBanned"));
            chat.ChatButton.CallMouseUpEvent();
            EngineLoop.Run(5);
            tab.MessageInput.value = "Let me speak";
            tab.SendMessageButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.True(IslandScene.Shows("BannedInChat"));
            Assert.Single(tab.ItemsParent.GetComponentsInChildren<ChatMessageItem>(true));
        }

        [Fact]
        public void GivingAGuildMemberAnItemWaitsOutTheCooldownKeptInPlayerPrefs()
        {
            IslandScene.Start(d =>
            {
                SocialIsland.Member(d, "Member");
                PlayerPrefs.SetString("give_time", DateTime.Now.AddHours(-1).ToString());
                GameServer.AnswerOnce("RequestPublicChatHistory", SocialIsland.Json("{'chatData': []}"));
                GameServer.AnswerOnce("RequestPublicChatHistory", SocialIsland.Json("{'chatData': ['Bart/3/Board/42/5']}"));
            }, () => { SocialIsland.GuildIcons(); SocialIsland.Chat(); });
            var ask = ChatManager.Instance.TabGuildContent.ItemsParent.GetComponentInChildren<GuildAskItemChatMessageItem>(true);

            ask.SendButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.True(IslandScene.Shows("WarningCantSendItemTime"));
            Assert.Null(Game.Sent("RequestSendItemToGuildMember"));
            PlayerPrefs.SetString("give_time", DateTime.Now.AddHours(-9).ToString());
            ask.SendButton.CallMouseUpEvent();
            Assert.NotNull(Game.Sent("RequestSendItemToGuildMember"));
        }

        [Fact]
        public void ContributionShortOfGoldOffersCrystalsAndPaysWithThem()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                SocialIsland.Member(d, "Member");
                d.GetSFSArray("structures").AddSFSObject(SocialIsland.Json("{'id': 31, 'structureType': 'Forge', 'level': 1, "
                    + "'currentHealth': 500, 'health': 500, 'pointX': 12, 'pointY': 7, 'isBuild': 0, 'isUpgrade': 0}"));
                GameServer.Answer("RequestGuildBonusContributions", SocialIsland.Json("{'contributionsData': []}"));
                GameServer.AnswerOnce("RequestMakeBonusContribution", SocialIsland.Json("{'NoResources': true, 'crystalsCost': 15}"));
                GameServer.AnswerOnce("RequestMakeBonusContribution", SocialIsland.Json(
                    "{'bonusID': 1, 'contributionsCount': 1, 'playerResources': [{'crystals': 35}]}"));
            }, SocialIsland.GuildIcons);
            IslandScene.Tap(Forge.Instance.transform.position);
            IslandScene.MenuButton(IslandBuilding.MenuIconTypes.Contribute).CallMouseUpEvent();
            EngineLoop.Run(2);
            var contribute = Assert.IsType<IslandBonusContribute>(IslandWindowsManager.Instance.GetWindowOnTop());

            contribute.ContributeButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal((int)ResourceTypes.Gold, Game.Sent("RequestMakeBonusContribution").GetInt("currency"));
            var offer = Assert.IsType<InformationWindowOkClose>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("15", offer.ButtonOkText.text);
            offer.ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal((int)ResourceTypes.Crystals, Game.Sent("RequestMakeBonusContribution").GetInt("currency"));
            Assert.Equal(1, Game.Sent("RequestMakeBonusContribution").GetInt("bonusID"));
            Assert.Equal(35, player.PlayerResources.CrystalMoney);
        }

        [Fact]
        public void WithoutFacebookTheFriendsScoresAskToConnectAndTheConnectButtonGivesTheIslandBack()
        {
            Game.StartGame();
            IslandScene.Load(SocialIsland.Scores);
            IslandUIManager.Instance.FacebookButton.CallMouseUpEvent();
            EngineLoop.Run(1);
            Assert.False(FacebookUtils.IsLoggedIn());
            Assert.False(IslandManager.Instance.DisableInput);
            Assert.Equal(0, PlayerPrefs.GetInt(FacebookUtils.LOGIN_KEY, 0));
            Assert.Null(Game.Sent("RequestSocialLogin"));

            IslandUIManager.Instance.Score.CallMouseUpEvent();
            Assert.True(IslandScene.RunTapping(() => IslandWindowsManager.Instance.GetWindowOnTop() is IslandScoreManager));
            var score = (IslandScoreManager)IslandWindowsManager.Instance.GetWindowOnTop();
            score.TabFacebook.CallMouseUpEvent();
            Assert.True(score.FacebookNoPlayersDescriptionObj.gameObject.activeSelf);
            Assert.Null(Game.Sent("RequestFriendList"));
            score.Invite.CallMouseUpEvent();
            Assert.False(score.Invite.GetComponent<Collider>().enabled);
            EngineLoop.Run(1);
            Assert.True(score.Invite.GetComponent<Collider>().enabled);
        }
    }
}
