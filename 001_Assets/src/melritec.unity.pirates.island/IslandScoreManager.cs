/*
 * Drives the island score window, a drop-down with four tabs for top players, Facebook friends,
 * leagues and guilds, reachable through the static Instance set in Awake. Init localizes the
 * labels and wires the tab callbacks. Start then takes one of two paths: it opens the guild tab
 * for data queued by ShowGuildInfo, or it prepares the league tab and shows the window once
 * PlayerDivisionReceived or the WaitTabIsStart coroutine finishes. The static ShowTournament and
 * ShowPvPTournament flags send Show to a tournament view until BaseShow clears them.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using System.Collections;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island
{
    public class IslandScoreManager : DropDownWindow
    {
        /// <summary>
        /// Set in Awake to the most recently awakened window.
        /// </summary>
        public static IslandScoreManager Instance = null;
        /// <summary>
        /// Read by Show: while true, Show opens the guild tab's tournament info instead of the
        /// plain window, and it stays set until BaseShow resets it.
        /// </summary>
        public static bool ShowTournament;
        /// <summary>
        /// Same idea for the PvP tournament view on the top players tab, but checked only when
        /// ShowTournament is false.
        /// </summary>
        public static bool ShowPvPTournament;

        [Header("Labels")]
        public TMPro.TextMeshPro Title;
        public UILabel TopPlayersLabel;
        public UILabel FacebookPlayersLabel;
        public UILabel LeaguesLabel;
        public UILabel GuildLabel;
        public UILabel InviteTitle;

        [Header("Buttons")]
        public UIButtonClick Close;
        public UIButtonClick TabPlayer;
        public UIButtonClick TabFacebook;
        public UIButtonClick TabLeagues;
        public UIButtonClick TabGuild;
        public UIButtonClick Invite;

        [Header("Parents")]
        public GameObject PlayersParent;
        public GameObject FriendsParent;
        public GameObject InviteToFacebookButton;

        [Header("Textures")]
        public UITexture LeagueInfoTexture;
        public UITexture InviteTexture;

        [Header("Prefabs")]
        public ScoreItemPlayer ItemPrefab;
        public ScoreItemFacebookPlayer FacebookItemPrefab;

        [Header("Objects")]
        public IslandScoreGuildManager GuildObj;
        public IslandScoreLeaguesManager LeagueObj;
        public IslandScoreLeaguesInfoManager LeagueInfoObj;
        public IslandScoreInvite FacebookNoPlayersDescriptionObj;
        public UIElement_Score_TopPlayers UIElement_TopPlayers;

        [Header("Other")]
        public bool[] TabActive = new bool[4];

        [Header("ItemsLoader")]
        public ItemLoader TopPlayersLoader;
        public ItemLoader FacebookPlayersLoader;

        /// <summary>
        /// Stays at Max, and the division stays at -1, until a league response arrives with the
        /// player in a league.
        /// </summary>
        private LeagueTypes m_PlayerLeague = LeagueTypes.Max;
        private Color m_SelectionColorLeagues = Color.red;
        private int m_PlayerDivision = -1;
        /// <summary>
        /// Set only by the loader's completion callback. Until a fill has finished,
        /// LoadFacebookPlayers rebuilds the list on each visit to the Facebook tab.
        /// </summary>
        private bool m_FacebookPlayersLoaded = false;
        /// <summary>
        /// Set when the league request comes from a tab click. It tells PlayerDivisionReceived not
        /// to call Show on a window that is already open.
        /// </summary>
        private bool m_LoadLeagueOnActive = false;

        /// <summary>
        /// Read only in Start. When ShowGuildInfo queued data before the window started, Start
        /// opens the guild tab instead of doing the league setup.
        /// </summary>
        private bool m_ShowGuildInfo = false;
        private ScoreDataPlayer m_PlayerDataToShowGuild;
        private ScoreDataGuild m_GuildDataToShow;

        /// <summary>
        /// Makes UIElement_TopPlayers.Init run only on the first visit to the top players tab.
        /// </summary>
        private bool m_TopPlayersClick = false;

        private ScoreDataPlayer m_PlayerDataToShow;
        private Texture2D[] m_PlayerIconTextures;

        private List<ScoreItemFacebookPlayer> m_facebookPlayersList = new List<ScoreItemFacebookPlayer>();

        private const string
            m_LEAGUE_INFO_TEXTURE_RPATH = "Textures/Island/UI/leaguesinfo",
            m_INVITE_TEXTURE_RPATH = "Textures/Island/UI/invite_to_chat";

        public LeagueTypes PlayerLeague { get { return m_PlayerLeague; } }
        public Color SelectionColorLeagues { get { return m_SelectionColorLeagues; } }
        public int PlayerDivision { get { return m_PlayerDivision; } }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            if (!m_ShowGuildInfo)
            {
                m_SelectionColorLeagues = new Color(0.8f, 0, 0, 1f);

                // Pushes both league panels 500 units back on z while the league data loads.
                // PlayerDivisionReceived or WaitTabIsStart later sets z to 0, so panels starting
                // at 0 go to -500 and back to 0.
                LeagueObj.transform.localPosition = new Vector3(LeagueObj.transform.localPosition.x, LeagueObj.transform.localPosition.y, LeagueObj.transform.localPosition.z - 500f);
                LeagueInfoObj.transform.localPosition = new Vector3(LeagueInfoObj.transform.localPosition.x, LeagueInfoObj.transform.localPosition.y, LeagueInfoObj.transform.localPosition.z - 500f);

                LeagueInfoTexture.mainTexture = Resources.Load(m_LEAGUE_INFO_TEXTURE_RPATH) as Texture;
                InviteTexture.mainTexture = Resources.Load(m_INVITE_TEXTURE_RPATH) as Texture;
                // Leagues need character level 2 or more. Below that, only the info panel is
                // shown, after the delay in WaitTabIsStart.
                if (GameSettings.Instance.Player.PlayerCharacter.level >= 2)
                {
                    // If the league panel was already filled, no request is made and the window
                    // shows at once.
                    if (!LeagueObj.IsInit)
                    {
                        GameSettings.Instance.Player.RequestPlayerLeague(PlayerDivisionReceived);
                    }
                    else
                        Show();
                }
                else
                {
                    StartCoroutine(WaitTabIsStart());
                }
            }
            else
            {
                TabGuild.GetComponent<UIToggle>().value = true;
                GuildObj.Init();
                // Queued guild data takes precedence over queued player data when both are set.
                if (m_GuildDataToShow != null)
                    GuildObj.OpenGuildInfo(m_GuildDataToShow);
                else if (m_PlayerDataToShowGuild != null)
                    GuildObj.OpenGuildInfo(m_PlayerDataToShowGuild);

                Show();
            }
        }

        public override void Init()
        {
            Title.text = LocalizationManager.GetText("ScoreTitle");
            TopPlayersLabel.text = LocalizationManager.GetText("Tab1");
            FacebookPlayersLabel.text = LocalizationManager.GetText("Tab2");
            LeaguesLabel.text = LocalizationManager.GetText("LeagueTab");
            GuildLabel.text = LocalizationManager.GetText("GuildsTab");
            InviteTitle.text = LocalizationManager.GetText("FacebookInviteTitle");

            Close.OnMouseUpClick += Close_OnMouseUpClick;
            TabPlayer.AddCallback(OnTopPlayersListTab);
            TabFacebook.AddCallback(OnTopFacebookPlayersTab);
            TabLeagues.AddCallback(OnLeaguesTab);
            TabGuild.AddCallback(OnGuildTab);
            Invite.AddCallback(OnInviteFacebook);

            base.Init();

            // Subscribed after base.Init. The handler unloads the textures that Start and
            // OnLeaguesTab load from Resources.
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }

        public override void Show()
        {
            // Both tournament branches select a tab and open its tournament view without calling
            // base.Show. Neither clears its flag, so later Show calls take the same branch until
            // BaseShow runs.
            if (ShowTournament)
            {
                TabGuild.GetComponent<UIToggle>().value = true;
                OnGuildTab(null);
                IslandScoreGuildManager.Instance.GuildTournamentInfoHandler(null);
            }
            else if (ShowPvPTournament)
            {
                TabPlayer.GetComponent<UIToggle>().value = true;
                OnTopPlayersListTab(null);
                UIElement_TopPlayers.ShowPvPTournament();
            }
            else
                base.Show();
        }

        public void BaseShow()
        {
            ShowTournament = false;
            ShowPvPTournament = false;
            base.Show();
        }

        private void m_Controller_OnScreenDisappeared(object sender)
        {
            // Unloads the textures loaded by Resources.Load, plus the guild tournament texture
            // when one is assigned.
            Resources.UnloadAsset(LeagueInfoTexture.mainTexture);
            Resources.UnloadAsset(InviteTexture.mainTexture);
            if (IslandScoreGuildManager.Instance != null && IslandScoreGuildManager.Instance.TournamentInfo.TournamentTexture.mainTexture != null)
            {
                Resources.UnloadAsset(IslandScoreGuildManager.Instance.TournamentInfo.TournamentTexture.mainTexture);
            }
        }

        public void LoadFacebookPlayers()
        {
            if (m_FacebookPlayersLoaded)
                return;

            // With no friends, the description is shown with its connect object hidden. The loaded
            // flag stays false, so this check repeats on the next visit.
            if (GameSettings.Instance.Player.PlayerFacebookFriends.Count == 0)
            {
                FacebookNoPlayersDescriptionObj.gameObject.SetActive(true);
                FacebookNoPlayersDescriptionObj.ConnectObj.gameObject.SetActive(false);
                return;
            }
            // The shared list in PlayerHighScore is created or emptied and then rebuilt from the
            // friends dictionary, so repeated loads do not duplicate entries.
            if (GameSettings.Instance.Player.PlayerHighScore.PlayerFacebookDataList == null)
                GameSettings.Instance.Player.PlayerHighScore.PlayerFacebookDataList = new List<ScoreDataPlayer>();
            else
                GameSettings.Instance.Player.PlayerHighScore.PlayerFacebookDataList.Clear();

            foreach (var item in GameSettings.Instance.Player.PlayerFacebookFriends.Values)
            {
                GameSettings.Instance.Player.PlayerHighScore.PlayerFacebookDataList.Add(new ScoreDataPlayer(item.PlayerAccountID, 
                                                                                                             item.PlayerName, 
                                                                                                             item.PlayerTrophy, 
                                                                                                             item.FacebookID,
                                                                                                             item.LeagueType,
                                                                                                             item.Division,
                                                                                                             item.GuildData));
            }
            // The first argument tells the loader whether FacebookOutTop holds data. Guild visits
            // from a row go to TopPlayersVisitGuildHandler, and completion goes to
            // FacebookPlayersLoadedHandler.
            FacebookPlayersLoader.FillFacebookPlayers(GameSettings.Instance.Player.PlayerHighScore.FacebookOutTop != null, 
                GameSettings.Instance.Player.PlayerHighScore.PlayerFacebookDataList, FacebookPlayersLoadedHandler,
                TopPlayersVisitGuildHandler, 
                GameSettings.Instance.Player.PlayerHighScore.FacebookOutTop, false, false);
        }

        private void FacebookPlayersLoadedHandler()
        {
            m_FacebookPlayersLoaded = true;
        }

        private void OnInviteFacebook(object sender)
        {
            FacebookUtils.CallAppRequestAsFriendSelector(FacebookUtils.InviteTitle, FacebookFriendSelectorHandler);
            // Input stays disabled until FacebookFriendSelectorHandler receives the selector
            // result, whatever that result is.
            EnableInput(false);
        }

        private void OnTopPlayersListTab(object sender)
        {
            for (int i = 0; i < TabActive.Length; i++)
                TabActive[i] = false;

            TabActive[2] = true;

            if (!m_TopPlayersClick)
            {
                m_TopPlayersClick = true;
                UIElement_TopPlayers.Init();
            }
            UIElement_TopPlayers.HidePvPTournament();
            GuildObj.ResetLoadedGuildInfo();
        }

        private void OnTopFacebookPlayersTab(object sender)
        {
            for (int i = 0; i < TabActive.Length; i++)
                TabActive[i] = false;

            TabActive[3] = true;

            // Logged-in users get the friend list and the invite button; everyone else sees only
            // the description object.
            if (FacebookUtils.IsLoggedIn())
            {
                LoadFacebookPlayers();
                InviteToFacebookButton.SetActive(true);
            }
            else
                FacebookNoPlayersDescriptionObj.gameObject.SetActive(true);
            GuildObj.ResetLoadedGuildInfo();
        }

        private void OnLeaguesTab(object sender)
        {
            for (int i = 0; i < TabActive.Length; i++)
                TabActive[i] = false;

            TabActive[0] = true;

            // Repeats the league setup from Start, but only while the league panel has not been
            // filled.
            if (!LeagueObj.IsInit)
            {
                m_SelectionColorLeagues = new Color(0.8f, 0, 0, 1f);

                LeagueObj.transform.localPosition = new Vector3(LeagueObj.transform.localPosition.x, LeagueObj.transform.localPosition.y, LeagueObj.transform.localPosition.z - 500f);
                LeagueInfoObj.transform.localPosition = new Vector3(LeagueInfoObj.transform.localPosition.x, LeagueInfoObj.transform.localPosition.y, LeagueInfoObj.transform.localPosition.z - 500f);

                LeagueInfoTexture.mainTexture = Resources.Load(m_LEAGUE_INFO_TEXTURE_RPATH) as Texture;
                InviteTexture.mainTexture = Resources.Load(m_INVITE_TEXTURE_RPATH) as Texture;
                if (GameSettings.Instance.Player.PlayerCharacter.level >= 2)
                {
                    m_LoadLeagueOnActive = true;
                    GameSettings.Instance.Player.RequestPlayerLeague(PlayerDivisionReceived);
                }
                else
                {
                    // Below level 2, the info panel is shown immediately and both panels return to
                    // z 0 without a server request.
                    LeagueObj.gameObject.SetActive(false);
                    LeagueInfoObj.gameObject.SetActive(true);
                    LeagueInfoObj.Init(false);

                    LeagueObj.transform.localPosition = new Vector3(LeagueObj.transform.localPosition.x, LeagueObj.transform.localPosition.y, 0);
                    LeagueInfoObj.transform.localPosition = new Vector3(LeagueInfoObj.transform.localPosition.x, LeagueInfoObj.transform.localPosition.y, 0);
                }
            }
            GuildObj.ResetLoadedGuildInfo();
        }

        private void OnGuildTab(object sender)
        {
            GuildObj.Init();
            for (int i = 0; i < TabActive.Length; i++)
                TabActive[i] = false;

            TabActive[1] = true;
        }

        private void Close_OnMouseUpClick(object sender)
        {
            Hide();
        }

        private void FacebookFriendSelectorHandler(Facebook.Unity.IResult result)
        {
            EnableInput(true);
        }

        private void ResponseFacebookGetListFacebookPlayers(Facebook.Unity.IResult result)
        {
            Dictionary<string, object> data = FacebookUtils.ParseResult(result);
            Dictionary<string, object> fbFriend = null;

            // Expects the parsed result to hold a "data" list whose entries each have a string
            // "id"; a missing key or a different type throws. The ids are sent to
            // RequestFriendList in their original order.
            List<object> playersList = (List<object>)data["data"];
            string[] friendsArr = new string[playersList.Count];
            for (int i = 0; i < playersList.Count; i++)
            {
                fbFriend = (Dictionary<string, object>)playersList[i];
                friendsArr[i] = (string)fbFriend["id"];
            }
            GameSettings.Instance.Player.RequestFriendList(FriendListReceived, friendsArr);
        }

        private void FriendListReceived(SFSObject data)
        {
            var friendsList = data.GetSFSArray("friends_data");
            if (friendsList != null)
            {
            }
        }

        private void PlayerDivisionReceived(SFSObject data)
        {
            // The server marks players outside any league with the key playerNotInLeague. In that
            // case the league panel is not filled and the info panel keeps its current state.
            if (!data.ContainsKey("playerNotInLeague"))
            {
                var leaguePlayers = data.GetSFSArray("leaguePlayers");
                // Enum.Parse throws if the server's league name matches no LeagueTypes member.
                m_PlayerLeague = (LeagueTypes)System.Enum.Parse(typeof(LeagueTypes), data.GetUtfString("playerLeague"));
                m_PlayerDivision = data.GetInt("playerDivision");

                LeagueInfoObj.gameObject.SetActive(false);
                LeagueObj.Init(leaguePlayers, m_PlayerLeague, m_PlayerDivision, data.GetInt("playerPos"));
            }
            // The z reset runs in both cases, returning the panels that Start or OnLeaguesTab
            // pushed back to z 0.
            LeagueObj.transform.localPosition = new Vector3(LeagueObj.transform.localPosition.x, LeagueObj.transform.localPosition.y, 0);
            LeagueInfoObj.transform.localPosition = new Vector3(LeagueInfoObj.transform.localPosition.x, LeagueInfoObj.transform.localPosition.y, 0);
            // Show runs only for a request made from Start; a request triggered by the tab leaves
            // the open window as it is.
            if (!m_LoadLeagueOnActive)
                Show();
        }

        public void ClearTextures()
        {
            // Also called from OnDestroy, so Facebook rows and icon textures are released when the
            // window is destroyed.
            FacebookPlayersLoader.FacebookClear();
            FacebookIconLoader.Instance.ClearTextures();
        }

        private void OnDestroy()
        {
            ClearTextures();
        }

        /// <summary>
        /// Used by Start for characters below level 2. After 0.1 seconds it swaps the league list
        /// for the info panel, restores z to 0 and shows the window.
        /// </summary>
        private IEnumerator WaitTabIsStart()
        {
            yield return new WaitForSeconds(0.1f);
            LeagueObj.gameObject.SetActive(false);
            LeagueInfoObj.gameObject.SetActive(true);
            LeagueInfoObj.Init(false);

            LeagueObj.transform.localPosition = new Vector3(LeagueObj.transform.localPosition.x, LeagueObj.transform.localPosition.y, 0);
            LeagueInfoObj.transform.localPosition = new Vector3(LeagueInfoObj.transform.localPosition.x, LeagueInfoObj.transform.localPosition.y, 0);
            Show();
        }

        /// <summary>
        /// Switches the colliders of the close, invite and three tab buttons, the friends scroll
        /// view and each row in m_facebookPlayersList. FriendsParent's parent must carry a
        /// UIScrollView, otherwise GetComponent returns null and the assignment throws.
        /// </summary>
        private void EnableInput(bool state)
        {
            Close.GetComponent<BoxCollider>().enabled = state;
            Invite.GetComponent<BoxCollider>().enabled = state;
            TabFacebook.GetComponent<BoxCollider>().enabled = state;
            TabPlayer.GetComponent<BoxCollider>().enabled = state;
            TabLeagues.GetComponent<BoxCollider>().enabled = state;
            FriendsParent.transform.parent.gameObject.GetComponent<UIScrollView>().enabled = state;
            foreach (var item in m_facebookPlayersList)
            {
                item.GetComponent<UIButtonClick>().GetComponent<BoxCollider>().enabled = state;
            }
        }

        public override int GetOffset()
        {
            return 2500;
        }

        /// <summary>
        /// Calls the overload with openWindow false, so the guild tab opens at once in the live
        /// window.
        /// </summary>
        public void TopPlayersVisitGuildHandler(ScoreDataPlayer player)
        {
            ShowGuildInfo(player);
        }

        /// <summary>
        /// Only queues the guild for Start, so it takes effect only when called before this
        /// window's Start runs.
        /// </summary>
        public void ShowGuildInfo(ScoreDataGuild guildData)
        {
            m_GuildDataToShow = guildData;
            m_ShowGuildInfo = true;
        }

        /// <summary>
        /// With openWindow true, the player is queued for Start like the guild overload. Otherwise
        /// the guild tab is selected and the player's guild opens immediately, with a warning
        /// logged for null data.
        /// </summary>
        public void ShowGuildInfo(ScoreDataPlayer playerData, bool openWindow = false)
        {
            if (openWindow)
            {
                m_PlayerDataToShowGuild = playerData;
                m_ShowGuildInfo = true;
            }
            else
            {
                TabGuild.GetComponent<UIToggle>().value = true;
                GuildObj.Init();
                if (playerData != null)
                    GuildObj.OpenGuildInfo(playerData);
                else
                    Debug.LogWarning("Player data is null");
            }
        }
    }
}
