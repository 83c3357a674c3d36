// Test helper for the social jobs: parts of window prefabs the island scene doesn't carry, and JSON answers.
using System.Linq;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.StandIn;
using UnityEngine;

namespace Pirates.Tests.Social
{
    static class SocialIsland
    {
        // The report window prefab as the editor holds it: toggles on its tabs, three stars and an arrow in its report items,
        // the news list on it, the inbox list as a child.
        public static void ReportPrefab()
        {
            IslandReportManager report = IslandWindowsManager.Instance.ReportWindowPrefab;
            foreach (UIButtonClick tab in new[] { report.TabReports, report.TabInbox, report.TabNews })
                tab.gameObject.AddComponent<UIToggle>();
            new GameObject("Arrow").transform.SetParent(report.Item.MenuParent.transform);
            for (int i = 0; i < 3; i++)
            {
                var star = new GameObject("Star" + i);
                star.transform.SetParent(report.Item.transform);
                report.Item.StarsList.Add(star.AddComponent<UISprite>());
            }
            GameObject prefab = report.gameObject;
            SceneSetup.Fill(prefab.AddComponent<UINewsController>());
            var inbox = new GameObject("Inbox").AddComponent<IslandInboxManager>();
            inbox.transform.SetParent(prefab.transform);
            SceneSetup.Fill(inbox);
        }

        // The chat as the scene holds it: a sprite on its button, toggles on its tabs, the global tab first, message items of
        // their own class with a collider (help items: a sprite button).
        public static void Chat()
        {
            ChatManager chat = ChatManager.Instance;
            chat.TabGlobalContent.TabIsActive = true;
            chat.ChatButton.gameObject.AddComponent<UISprite>();
            foreach (UIButtonClick tab in new[] { chat.TabGlobal, chat.TabGuild, chat.TabFriends })
                tab.gameObject.AddComponent<UIToggle>();
            chat.TabGlobalContent.ChatMessageItemPrefab = Item<GlobalChatMessageItem>();
            GuildChatTab guild = chat.TabGuildContent;
            guild.ChatMessageItemPrefab = Item<GuildChatMessageItem>();
            guild.PlayerMessageItem = Item<GuildPlayersChatMessageItem>();
            guild.ReinforcementMessageItem = Item<GuildReinforcementChatMessageItem>();
            guild.AskItemMessageItem = Item<GuildAskItemChatMessageItem>();
            foreach (GuildReinforcementChatMessageItem help in new[] { guild.ReinforcementMessageItem, guild.AskItemMessageItem })
                help.SendButton.gameObject.AddComponent<UISprite>();
        }

        static T Item<T>() where T : ChatMessageItem
        {
            GameObject item = SceneSetup.Prefab<T>();
            item.AddComponent<BoxCollider>();
            return item.GetComponent<T>();
        }

        // The player's data with a built tavern (id 30) and the guild icon's default colours on sale.
        public static void Tavern(ISFSObject data)
        {
            data.GetSFSArray("structures").AddSFSObject(Json("{'id': 30, 'structureType': 'Guild', 'level': 1, 'currentHealth': 500, "
                + "'health': 500, 'pointX': 7, 'pointY': 11, 'isBuild': 0, 'isUpgrade': 0}"));
            ISFSArray customize = data.GetSFSArray("info_guild_customize");
            customize.AddSFSObject(Json("{'equipType': 'decalColor', 'id': 1, 'itemType': 'decal_white', 'currency': 'Gold', 'price': 0}"));
            customize.AddSFSObject(Json("{'equipType': 'backgroundColor', 'id': 1, 'itemType': 'bg_white', 'currency': 'Gold', 'price': 0}"));
        }

        // The player's data as a guild member (guild 5, "Sea Wolves", the given role) with a tavern.
        public static void Member(ISFSObject data, string role)
        {
            Tavern(data);
            data.PutSFSObject("player_guild", Json("{'guildData': {'id': 5, 'name': 'Sea Wolves', 'description': 'Arr', 'type': 'Opened', "
                + "'role': '" + role + "', 'playerCount': 2, 'levelReq': 1, 'raiting': 0, 'tournamentRaiting': 0, 'icon': 1, 'iconFG': 1, 'iconBG': 1}}"));
        }

        // The scene's guild icon customizer with its 39 decal textures.
        public static void GuildIcons()
        {
            SceneSetup.Add<GuildIconCostumizer>("GuildIconCostumizer", g =>
            {
                g.Decals = new Texture[(int)GuildIconCostumizer.DecalTextureTypes.Max];
                for (int i = 0; i < g.Decals.Length; i++) g.Decals[i] = new Texture2D(1, 1);
            });
        }

        // A guild info panel as a window prefab holds it: a clipping panel, its member list's clickable rows, its four info rows.
        public static void GuildPanel(GuildTopPlayersController panel)
        {
            SceneSetup.Fill(panel);
            panel.gameObject.AddComponent<UIPanel>();
            SceneSetup.Fill(panel.GuildPlayersLoader);
            panel.GuildPlayersLoader.GuildPlayerPrefab.gameObject.AddComponent<UIButtonClick>();
            panel.GuildsInfo = new GuildTopPlayersController.GuildInfo[4];
            for (int i = 0; i < 4; i++)
                panel.GuildsInfo[i] = new GuildTopPlayersController.GuildInfo { InfoKey = Label(panel, "Key" + i), InfoParam = Label(panel, "Param" + i) };
        }

        static UILabel Label(Component parent, string name)
        {
            var label = new GameObject(name);
            label.transform.SetParent(parent.transform);
            return label.AddComponent<UILabel>();
        }

        // The score window prefab: a toggle on its players tab, clickable top-player rows, the friends list in a scroll view, its
        // guild and tournament tabs' info panels, the PvP tournament's clickable player and league rows (centred on) and its three reward
        // rows, no league info rows.
        public static void Scores()
        {
            IslandScoreManager score = IslandWindowsManager.Instance.ScoreWindowPrefab;
            var scroll = new GameObject("FriendsScroll", typeof(UIScrollView));
            scroll.transform.SetParent(score.transform, false);
            score.FriendsParent.transform.SetParent(scroll.transform, false);
            score.TabPlayer.gameObject.AddComponent<UIToggle>();
            score.UIElement_TopPlayers.TopPlayersLoader.PlayerPrefab.gameObject.AddComponent<UIButtonClick>();
            GuildPanel(score.GuildObj.GuildPlayersController);
            GuildPanel(score.GuildObj.TournamentInfo.GuildPlayersController);
            score.LeagueInfoObj.Leagues = new IslandScoreLeague[0];
            UIElement_Score_PvPTournamentInfo pvp = score.UIElement_TopPlayers.UIElement_PvPTournamentInfo;
            SceneSetup.Fill(pvp.TopPlayersLoader);
            pvp.TopPlayersLoader.PlayerPrefab.gameObject.AddComponent<UIButtonClick>();
            SceneSetup.Fill(pvp.LeaguesLoader);
            pvp.LeaguesLoader.LeaguePrefab.gameObject.AddComponent<UIButtonClick>();
            pvp.LeaguesLoader.gameObject.AddComponent<UICenterOnChild>();
            pvp.BonusReward = Enumerable.Range(0, 3).Select(i => new GuildBonusReward { Index = Label(pvp, "Index" + i), Reward = Label(pvp, "Reward" + i) }).ToArray();
        }

        // The guild windows' parts the scene holds: the icon customizer, the search window's clipping list of clickable rows,
        // the info panels.
        public static void Guilds()
        {
            GuildIcons();
            IslandGuildCreateFindManager.FindGuild find = IslandWindowsManager.Instance.GuildCreateAndFindWindowPrefab.FindGuildData;
            find.FindGuildLoader.gameObject.AddComponent<UIPanel>();
            find.FindGuildLoader.GuildPrefab.gameObject.AddComponent<UIButtonClick>();
            GuildPanel(find.GuildPlayersController);
            GuildPanel(IslandWindowsManager.Instance.PlayerGuildInfoWindowPrefab.GuildController);
        }

        // The open popup's button whose label is the text under that localization key.
        public static UIButtonClick PopupButton(string key)
        {
            return UnityEngine.Object.FindObjectsOfType<PlayerInfoButton>()
                .Single(b => b.ButtonLabel.text == LocalizationManager.GetText(key)).Button;
        }

        // The game server joins the player to a room (its guild's, on joining or logging in as a member): the client sees ROOM_JOIN.
        public static void ServerJoins(string room)
        {
            UnityEngine.Object.FindObjectOfType<SFSResponseReciver>().SmartFoxObj.Send(new JoinRoomRequest(room, "", -1));
        }

        public static ISFSObject Json(string json)
        {
            return GameServer.FromJson(json.Replace('\'', '"'));
        }
    }
}
