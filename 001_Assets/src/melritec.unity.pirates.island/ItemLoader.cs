/*
 * Builds the scrollable score lists of an island screen by instantiating row prefabs under
 * ParentObj, spaced 140 units apart going downward. ItemLoader is the component the screen calls.
 * Each Fill method creates a new nested loader for one kind of list (top players, Facebook
 * friends, league players, league tiers, guilds), passes it the prefab and parent, and keeps it in
 * a field so later Get and Clear calls reach it. The player loaders share one fill loop in
 * PlayersLoader and differ in row selection, click wiring and the extra row for a local player who
 * is outside the listed top. Row clicks are resolved through UIButtonClick.ClickValue, which
 * carries the row index stored on each button.
 */
using System.Collections.Generic;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using UnityEngine;
using System;

namespace melritec.unity.pirates.island
{
    public class ItemLoader : MonoBehaviour
    {
        public ScoreItemPlayer PlayerPrefab;
        public ScoreItemFacebookPlayer FacebookPlayerPrefab;
        public ScoreItemLeaguePlayer LeaguePlayerPrefab;
        public ScoreItemGuildPlayer GuildPlayerPrefab;
        public ScoreItemLeagueInfo LeaguePrefab;
        public ScoreItemGuild GuildPrefab;
        /// <summary>
        /// Every row, of every list kind, is parented here with local scale reset to one.
        /// </summary>
        public UnityEngine.GameObject ParentObj;
        /// <summary>
        /// The three border objects are handed to player loaders and read only in the row click
        /// handler to decide whether a clicked row is inside the visible area.
        /// </summary>
        public UnityEngine.GameObject BorderObj;
        public UnityEngine.GameObject BorderBottom;
        public UnityEngine.GameObject BorderTop;

        /// <summary>
        /// Each field holds the loader from the latest matching Fill call. It is null until that
        /// call, and the next call replaces it without clearing the old rows.
        /// </summary>
        private GuildLoader m_GuildLoader;
        private TopPlayersLoader m_PlayersLoader;
        private LeagueInfoLoader m_LeagueInfoLoader;
        private FacebookPlayersLoader m_FacebookPlayersLoader;

        /// <summary>
        /// Returns the rows of the latest FillPlayers or FillPVPPlayers call, so one of those must
        /// run first because the field starts null. The out-of-top row is not in this list.
        /// </summary>
        public List<ScoreItemBase> GetItems()
        {
            return m_PlayersLoader.GetItems();
        }

        /// <summary>
        /// When server data is given, the local player's out-of-top entry is built from the local
        /// name, trophies and guild plus the "league", "division" and "rank" keys, with rank read
        /// as a double and truncated to int. guildPlayers picks the guild row prefab and later
        /// makes GuildPlayersClear destroy these rows. Clear the previous list before calling
        /// again, because the new loader replaces the one the clear methods reach.
        /// </summary>
        public void FillPlayers(List<ScoreDataPlayer> scoreDataPlayer, Action onFill, Action<ScoreDataPlayer> onVisitPlayersGuild, ISFSObject playerOutTopData, bool sort, bool guildPlayers, int playerPosition = -1)
        {
            ScoreDataPlayer player = null;
            if (playerOutTopData != null)
                player = new ScoreDataPlayer(GameSettings.Instance.Player.PlayerCharacter.characterName, GameSettings.Instance.Player.PlayerResources.Trophy, playerOutTopData.GetUtfString("league"), playerOutTopData.GetInt("division"), (int) playerOutTopData.GetDouble("rank"), GameSettings.Instance.Player.PlayerGuild);

            m_PlayersLoader = new TopPlayersLoader(guildPlayers ? GuildPlayerPrefab : PlayerPrefab, ParentObj);
            m_PlayersLoader.FillPlayers(scoreDataPlayer, onFill, onVisitPlayersGuild, player, sort, guildPlayers, playerPosition);

            // The borders are read only when a row is clicked, so assigning them after the rows
            // are built still covers every later click.
            m_PlayersLoader.BorderObj = BorderObj;
            m_PlayersLoader.BorderBottom = BorderBottom;
            m_PlayersLoader.BorderTop = BorderTop;
        }

        /// <summary>
        /// When playerOutTopData is passed, facebookOutTop must be true so that the icon texture
        /// array gets a slot for that extra row. Friends rows use the Facebook prefab, which is
        /// passed where a ScoreItemPlayer is expected.
        /// </summary>
        public void FillFacebookPlayers(bool facebookOutTop, List<ScoreDataPlayer> scoreDataPlayer, Action onFill, Action<ScoreDataPlayer> onVisitPlayersGuild, ScoreDataPlayer playerOutTopData, bool sort, bool guildPlayers, int playerPosition = -1)
        {
            m_FacebookPlayersLoader = new FacebookPlayersLoader(facebookOutTop, FacebookPlayerPrefab, ParentObj);
            m_FacebookPlayersLoader.FillPlayers(scoreDataPlayer, onFill, onVisitPlayersGuild, playerOutTopData, sort, guildPlayers, playerPosition);

            m_FacebookPlayersLoader.BorderObj = BorderObj;
            m_FacebookPlayersLoader.BorderBottom = BorderBottom;
            m_FacebookPlayersLoader.BorderTop = BorderTop;
        }

        /// <summary>
        /// No out-of-top data is passed. The extra row appears when playerPosition is above zero
        /// and shows the local player's own name and trophies. The loader is kept only in a local
        /// variable, so no clear method reaches these rows.
        /// </summary>
        public void FillLeaguePlayers(List<ScoreDataPlayer> scoreDataPlayer, Action onFill, Action<ScoreDataPlayer> onVisitPlayersGuild, int playerPosition)
        {
            var loader = new LeaguePlayersLoader(LeaguePlayerPrefab, ParentObj);
            loader.FillPlayers(scoreDataPlayer, onFill, onVisitPlayersGuild, null, false, false, playerPosition);

            loader.BorderObj = BorderObj;
            loader.BorderBottom = BorderBottom;
            loader.BorderTop = BorderTop;
        }

        /// <summary>
        /// Builds 15 tier rows (five leagues with three divisions each) and marks the tiers the
        /// player has passed. The field is replaced on each call, which changes what GetLeagueItem
        /// and ClearSelectionForLeagues act on.
        /// </summary>
        public void FillLeagueInfoItems(Action onFill, int playerLeague, int playerDivision, Action<int, int> itemPressHandler)
        {
            m_LeagueInfoLoader = new LeagueInfoLoader(LeaguePrefab, ParentObj);
            m_LeagueInfoLoader.FillLeagueInfo(onFill, playerLeague, playerDivision, itemPressHandler);
        }

        /// <summary>
        /// Builds the same 15-row grid, but each row shows a hero level range instead of a passed
        /// state.
        /// </summary>
        public void FillPvPLeaguItems(Action onFill, int playerLeague, int playerDivision, Action<int, int> itemPressHandler)
        {
            m_LeagueInfoLoader = new LeagueInfoLoader(LeaguePrefab, ParentObj);
            m_LeagueInfoLoader.FillPVPLeagueInfo(onFill, playerLeague, playerDivision, itemPressHandler);
        }

        /// <summary>
        /// Needs FillLeagueInfoItems or FillPvPLeaguItems to have run first. Returns null when no
        /// tier matches.
        /// </summary>
        public ScoreItemLeagueInfo GetLeagueItem(int league, int division)
        {
            return m_LeagueInfoLoader.GetItem(league, division);
        }

        public void ClearSelectionForLeagues()
        {
            m_LeagueInfoLoader.ClearSelection();
        }

        /// <summary>
        /// isTournament switches the shown score from trophy count to tournament rating. The
        /// selection callback receives the guild data of the clicked row.
        /// </summary>
        public void FillGuilds(List<ScoreDataGuild> guildData, Action onFill, Action<ScoreDataGuild> onSelectGuild, bool isTournament = false)
        {
            m_GuildLoader = new GuildLoader(GuildPrefab, ParentObj);
            m_GuildLoader.FillGuilds(guildData, onFill, onSelectGuild, isTournament);
        }

        /// <summary>
        /// Works like FillPlayers but always uses the plain player prefab. guildPlayers still
        /// controls whether GuildPlayersClear later destroys the rows.
        /// </summary>
        public void FillPVPPlayers(List<ScoreDataPlayer> scoreDataPlayer, Action onFill, Action<ScoreDataPlayer> onVisitPlayersGuild, ISFSObject playerOutTopData, bool sort, bool guildPlayers, int playerPosition = -1)
        {
            ScoreDataPlayer player = null;
            if (playerOutTopData != null)
                player = new ScoreDataPlayer(GameSettings.Instance.Player.PlayerCharacter.characterName, GameSettings.Instance.Player.PlayerResources.Trophy, playerOutTopData.GetUtfString("league"), playerOutTopData.GetInt("division"), (int) playerOutTopData.GetDouble("rank"), GameSettings.Instance.Player.PlayerGuild);

            m_PlayersLoader = new TopPlayersLoader(PlayerPrefab, ParentObj);
            m_PlayersLoader.FillPlayers(scoreDataPlayer, onFill, onVisitPlayersGuild, player, sort, guildPlayers, playerPosition);

            m_PlayersLoader.BorderObj = BorderObj;
            m_PlayersLoader.BorderBottom = BorderBottom;
            m_PlayersLoader.BorderTop = BorderTop;
        }

        /// <summary>
        /// Destroys every row of the latest top-player list, including the out-of-top row, whatever
        /// guildPlayers was.
        /// </summary>
        public void ClearPvPPlayers()
        {
            if (m_PlayersLoader != null)
            {
                m_PlayersLoader.ForceClear();
            }
        }

        public void GuildClear()
        {
            if (m_GuildLoader != null)
                m_GuildLoader.Clear();
        }

        /// <summary>
        /// Destroys the rows only when the latest players fill had guildPlayers set. Otherwise the
        /// call leaves the rows in place.
        /// </summary>
        public void GuildPlayersClear()
        {
            if (m_PlayersLoader != null)
                m_PlayersLoader.Clear();
        }

        /// <summary>
        /// Releases the friend icon textures and detaches them from their rows. The row objects
        /// themselves stay in the scene.
        /// </summary>
        public void FacebookClear()
        {
            if (m_FacebookPlayersLoader != null)
            {
                m_FacebookPlayersLoader.Clear();
            }
        }

        /// <summary>
        /// Holds the parent shared by all rows and the 140-unit row spacing. Row n is placed at y =
        /// -140 × n.
        /// </summary>
        private abstract class Loader
        {
            protected GameObject m_ParentObj;
            protected const float m_OFFSET = 140f;

            public Loader(GameObject parentObj)
            {
                m_ParentObj = parentObj;
            }

            public abstract void Clear();
        }

        /// <summary>
        /// Holds the fill loop that player lists share. Subclasses decide row selection and click
        /// wiring, whether an out-of-top row is added, and how it is built.
        /// </summary>
        private abstract class PlayersLoader : Loader
        {
            /// <summary>
            /// Rows are stored in fill order, so m_Items[i], m_DataPlayersList[i] and the button
            /// value i all refer to the same player.
            /// </summary>
            private List<ScoreItemBase> m_Items = new List<ScoreItemBase>();
            public GameObject BorderObj;
            public GameObject BorderBottom;
            public GameObject BorderTop;

            protected Action<ScoreDataPlayer> OnVisitPlayersGuild;
            protected List<ScoreDataPlayer> m_DataPlayersList = new List<ScoreDataPlayer>();
            protected bool m_GuildPlayers;
            protected ScoreItem m_PlayerPrefab;

            public PlayersLoader(ScoreItem playerPrefab, GameObject parentObj)
                : base(parentObj)
            {
                m_PlayerPrefab = playerPrefab;
            }

            protected abstract void SelectionOrCallback(ScoreItem player, ScoreDataPlayer dataPlayer, int index);
            protected abstract void SetPlayerOutOfTopData(ScoreItem playerObj, ScoreDataPlayer playerOutTopData, int playerPosition);
            protected abstract bool IsPlayerOutOfTop(ScoreDataPlayer playerOutTopData, int playerPosition = 0);
            protected abstract ScoreItem CreatePutOfTopItem();

            public List<ScoreItemBase> GetItems()
            {
                return m_Items;
            }

            /// <summary>
            /// Places one row per entry. Unsorted, entry i goes to y = -140 × i and shows number i
            /// + 1. With sort, the server rank sets both, so rank 3 lands at y = -280 and shows 3,
            /// wherever it sits in the list.
            /// </summary>
            public virtual void FillPlayers(List<ScoreDataPlayer> scoreDataPlayer, Action onFill, Action<ScoreDataPlayer> onVisitPlayersGuild, ScoreDataPlayer playerOutTopData, bool sort, bool guildPlayers, int playerPosition)
            {
                OnVisitPlayersGuild = onVisitPlayersGuild;
                m_DataPlayersList = scoreDataPlayer;
                m_GuildPlayers = guildPlayers;
                for (var i = 0; i < scoreDataPlayer.Count; i++)
                {
                    var ind = i + 1;

                    var y = -i * m_OFFSET;
                    if (sort)
                    {
                        y = m_OFFSET * -(scoreDataPlayer[i].PlayerRank - 1);
                        ind = scoreDataPlayer[i].PlayerRank;
                    }

                    ScoreItem player = CreateItem(m_PlayerPrefab, y);
                    player.SetData(scoreDataPlayer[i], ind);
                    SelectItemIndex(player, scoreDataPlayer[i], i);
                        
                    SetPlayerIsInLeagueData(player, scoreDataPlayer[i]);

                    SelectionOrCallback(player, scoreDataPlayer[i], i);
                    
                    m_Items.Add(player);
                    
                    // onFill runs once, right after the first row exists, and is then nulled. An
                    // empty list never triggers it.
                    if (onFill != null)
                    {
                        onFill();
                        onFill = null;
                    }
                }

                // Runs after the loop so that the extra row can be placed below all the listed
                // rows.
                if (IsPlayerOutOfTop(playerOutTopData, playerPosition))
                {
                    SetPlayerOutOfTopData(CreatePutOfTopItem(), playerOutTopData, playerPosition);
                }
            }

            protected virtual int CalculateItemIndex(ScoreDataPlayer player, int index)
            {
                return index;
            }

            /// <summary>
            /// The cast requires the row prefab to derive from ScoreItemPlayer. The division label
            /// shows Utils.GetUnitSeries(Division - 1) and the icon uses the sprite "League" plus
            /// the numeric league type. Rows of players outside a league hide the division label's
            /// parent object.
            /// </summary>
            protected virtual void SetPlayerIsInLeagueData(ScoreItem item, ScoreDataPlayer playerData)
            {
                var newPlayer = (ScoreItemPlayer) item;
                
                if (playerData.IsInLeague)
                {
                    newPlayer.LeagueDivision.text = Utils.GetUnitSeries(playerData.Division - 1);
                    newPlayer.League.spriteName = string.Format("League{0}", (int)playerData.LeagueType);
                    newPlayer.League.MakePixelPerfect();
                }
                else
                {
                    newPlayer.LeagueDivision.transform.parent.gameObject.SetActive(false);
                }
            }

            protected ScoreItem CreateItem(ScoreItem source, float offset)
            {
                // The copy is reparented, its scale is reset to one, and it is placed at x = 0
                // with the given y offset.
                var player = (ScoreItem) Instantiate(source);
                player.transform.parent = m_ParentObj.transform;
                player.transform.localScale = UnityEngine.Vector3.one;
                player.transform.localPosition = new UnityEngine.Vector3(0f, offset, 0f);

                return player;
            }

            private void SelectItemIndex(ScoreItem item, ScoreDataPlayer player, int index)
            {
                item.SelectItemIndex(CalculateItemIndex(player, index));
            }

            /// <summary>
            /// ClickValue is used as an index into both the row and data lists, which works because
            /// each button was given its loop index. No info is shown until all three borders are
            /// assigned.
            /// </summary>
            protected void OnPlayerItemHandler(object sender)
            {
                if (BorderObj != null && BorderBottom != null && BorderTop != null)
                {
                    // Converts the clicked row's world position into BorderObj space and compares
                    // its y with BorderBottom's local y. The info panel opens only when the row is
                    // at or above the bottom border.
                    if (BorderObj.transform.InverseTransformPoint(m_Items[(int) UIButtonClick.ClickValue].transform.position).y - BorderBottom.transform.localPosition.y >= 0)
                    {
                        ObjectInfoController.Instance.ShowPlayerInfo(
                            m_DataPlayersList[(int) UIButtonClick.ClickValue],
                            m_Items[(int) UIButtonClick.ClickValue].InfoParent,
                            m_GuildPlayers,
                            OnVisitPlayersGuild,
                            BorderObj,
                            BorderBottom,
                            BorderTop);
                    }
                }
            }
        }

        /// <summary>
        /// Also keeps its own list of every row, including the out-of-top row, which the clear
        /// methods destroy.
        /// </summary>
        private class TopPlayersLoader : PlayersLoader
        {
            private List<ScoreItem> m_PlayersList = new List<ScoreItem>();

            public TopPlayersLoader(ScoreItem playerPrefab, GameObject parentObj)
                : base(playerPrefab, parentObj)
            {
            }

            /// <summary>
            /// The selection index comes from server rank rather than list order, so rank 1 maps to
            /// 0 and rank 7 maps to 6.
            /// </summary>
            protected override int CalculateItemIndex(ScoreDataPlayer player, int index)
            {
                return player.PlayerRank - 1;
            }

            protected override bool IsPlayerOutOfTop(ScoreDataPlayer playerOutTopData, int playerPosition = 0)
            {
                return playerOutTopData != null;
            }

            /// <summary>
            /// Placed 50 units below the slot after the last listed row. With 10 rows, y = -140 ×
            /// 10 - 50 = -1450.
            /// </summary>
            protected override ScoreItem CreatePutOfTopItem()
            {
                return CreateItem(m_PlayerPrefab, m_OFFSET * -GetItems().Count - 50f);
            }

            /// <summary>
            /// The local player's own row is highlighted and gets no click callback. Every other
            /// row opens player info through OnPlayerItemHandler.
            /// </summary>
            protected override void SelectionOrCallback(ScoreItem player, ScoreDataPlayer dataPlayer, int index)
            {
                if ((GameSettings.Instance.Player.PlayerCharacter.ID == dataPlayer.PlayerAccountID))
                {
                    player.SelectItem();
                }
                else
                {
                    var button = player.GetComponent<UIButtonClick>();
                    button.AddCallback(OnPlayerItemHandler);
                    button.ClickButtonValue = index;
                }
                
                m_PlayersList.Add(player);
            }

            /// <summary>
            /// The row is filled from the given data instead of through SetData. Its selection
            /// index is the rank itself, whereas listed rows use rank - 1.
            /// </summary>
            protected override void SetPlayerOutOfTopData(ScoreItem playerObj, ScoreDataPlayer playerOutTopData, int playerPosition)
            {
                var item = (ScoreItemPlayer) playerObj;
                playerObj.Index.text = string.Format("{0}.", playerOutTopData.PlayerRank);
                playerObj.Name.text = playerOutTopData.PlayerName;
                playerObj.TrophyCount.text = playerOutTopData.PlayerTrophy.ToString();
                item.PlayerRang.text = LocalizationManager.GetText(Ranks.GetRank(playerOutTopData.PlayerTrophy));
                item.StateIcon.spriteName = Ranks.GetRank(playerOutTopData.PlayerTrophy);

                if (playerOutTopData.IsInLeague)
                {
                    item.LeagueDivision.text = Utils.GetUnitSeries(playerOutTopData.Division - 1);
                    item.League.spriteName = "League" + (int) playerOutTopData.LeagueType;
                    item.League.MakePixelPerfect();
                }
                else
                {
                    item.LeagueDivision.transform.parent.gameObject.SetActive(false);
                }

                playerObj.SelectItemIndex(playerOutTopData.PlayerRank);
                playerObj.SelectItem();
                m_PlayersList.Add(playerObj);
            }

            /// <summary>
            /// Destroys the rows only for guild player lists and otherwise leaves them. ForceClear
            /// removes them in every case.
            /// </summary>
            public override void Clear()
            {
                if (m_GuildPlayers)
                {
                    if (m_PlayersList.Count > 0)
                    {
                        foreach (ScoreItem item in m_PlayersList)
                        {
                            Destroy(item.gameObject);
                        }
                        m_PlayersList.Clear();
                    }
                }
            }

            public void ForceClear()
            {
                if (m_PlayersList.Count > 0)
                {
                    foreach (ScoreItem item in m_PlayersList)
                    {
                        Destroy(item.gameObject);
                    }

                    m_PlayersList.Clear();
                }
            }
        }

        /// <summary>
        /// Adds an asynchronously loaded Facebook icon to each row. Textures are kept in an array
        /// indexed by row position, so Clear can destroy them.
        /// </summary>
        private class FacebookPlayersLoader : TopPlayersLoader
        {
            private List<ScoreItemFacebookPlayer> m_FacebookPlayersList = new List<ScoreItemFacebookPlayer>();
            private Texture2D[] m_FacebookPlayerIconTextures;

            public FacebookPlayersLoader(bool facebookOutTop, ScoreItemPlayer playerPrefab, GameObject parentObj)
                : base(playerPrefab, parentObj)
            {
                // Sized to the count of the stored friend data list, plus one slot when an
                // out-of-top row will be added.
                m_FacebookPlayerIconTextures = (!facebookOutTop) ? new Texture2D[GameSettings.Instance.Player.PlayerHighScore.PlayerFacebookDataList.Count] : new Texture2D[GameSettings.Instance.Player.PlayerHighScore.PlayerFacebookDataList.Count + 1];
            }

            /// <summary>
            /// The icon slot is the row's loop index. The local player's own row loads the icon of
            /// the current Facebook user ID rather than the one in the row data.
            /// </summary>
            protected override void SelectionOrCallback(ScoreItem player, ScoreDataPlayer dataPlayer, int index)
            {
                if (GameSettings.Instance.Player.PlayerCharacter.ID == dataPlayer.PlayerAccountID)
                {
                    player.SelectItem();
                    LoadFacebookIcon(FacebookUtils.UserID(), index);
                }
                else
                {
                    UIButtonClick button = player.GetComponent<UIButtonClick>();
                    button.AddCallback(OnPlayerItemHandler);
                    button.ClickButtonValue = index;

                    LoadFacebookIcon(dataPlayer.FacebookID, index);
                }

                // The row is added after its icon load starts, so the callback checks the list
                // length before touching the row.
                m_FacebookPlayersList.Add((ScoreItemFacebookPlayer) player);
            }

            /// <summary>
            /// The base call also adds the row to the top-player list. After it is added here,
            /// Count - 1 is its slot, so with 5 friend rows it gets slot 5, the extra array entry.
            /// </summary>
            protected override void SetPlayerOutOfTopData(ScoreItem playerObj, ScoreDataPlayer playerOutTopData, int playerPosition)
            {
                base.SetPlayerOutOfTopData(playerObj, playerOutTopData, playerPosition);
                m_FacebookPlayersList.Add((ScoreItemFacebookPlayer) playerObj);
                LoadFacebookIcon(playerOutTopData.FacebookID, m_FacebookPlayersList.Count - 1);
            }

            private void LoadFacebookIcon(string playerID, int index)
            {
                FacebookIconLoader.Instance.StartLoadingCoroutine(playerID, index, LoadFacebookIconCallback);
            }

            /// <summary>
            /// The texture is always stored for Clear to release. It is put on the row only when
            /// that row is already listed and has an icon widget.
            /// </summary>
            private void LoadFacebookIconCallback(Texture2D texture, int index, string playerID)
            {
                m_FacebookPlayerIconTextures[index] = texture;
                if (m_FacebookPlayersList != null && m_FacebookPlayersList.Count > index && m_FacebookPlayersList[index].FacebookIcon != null)
                    m_FacebookPlayersList[index].FacebookIcon.mainTexture = m_FacebookPlayerIconTextures[index];
            }

            /// <summary>
            /// Destroys the loaded textures and clears each icon's texture reference before the
            /// list is emptied. Row objects are not destroyed here.
            /// </summary>
            public override void Clear()
            {
                if (m_FacebookPlayerIconTextures != null)
                {
                    foreach (Texture2D texture in m_FacebookPlayerIconTextures)
                    {
                        Destroy(texture);
                    }
                }

                if (m_FacebookPlayersList != null)
                {
                    foreach (var facePlayer in m_FacebookPlayersList)
                    {
                        facePlayer.FacebookIcon.mainTexture = null;
                    }
                }

                m_FacebookPlayersList.Clear();
            }
        }

        /// <summary>
        /// Its out-of-top row is driven by playerPosition rather than by data, and it skips the
        /// league label setup done by the shared loop.
        /// </summary>
        private class LeaguePlayersLoader : PlayersLoader
        {
            private List<ScoreItemLeaguePlayer> m_LeaguePlayersList = new List<ScoreItemLeaguePlayer>();

            public LeaguePlayersLoader(ScoreItem playerPrefab, GameObject parentObj)
                : base(playerPrefab, parentObj)
            {
            }

            protected override void SetPlayerIsInLeagueData(ScoreItem item, ScoreDataPlayer playerData)
            {
                // ignore IsInLeague
            }

            protected override ScoreItem CreatePutOfTopItem()
            {
                // Uses the league row count. With 10 rows, y = -1450.
                return CreateItem(m_PlayerPrefab, m_OFFSET * -m_LeaguePlayersList.Count - 50f);
            }

            protected override bool IsPlayerOutOfTop(ScoreDataPlayer playerOutTopData, int playerPosition = 0)
            {
                // Any position above zero adds the extra row. Zero or negative adds none.
                return playerPosition > 0;
            }

            protected override void SelectionOrCallback(ScoreItem player, ScoreDataPlayer dataPlayer, int index)
            {
                if ((GameSettings.Instance.Player.PlayerCharacter.ID == dataPlayer.PlayerAccountID))
                {
                    player.SelectItem();
                }
                else
                {
                    var button = player.GetComponent<UIButtonClick>();
                    button.AddCallback(OnPlayerItemHandler);
                    button.ClickButtonValue = index;
                }
                m_LeaguePlayersList.Add((ScoreItemLeaguePlayer) player);
            }

            /// <summary>
            /// playerOutTopData is not used here. Name, rank text, trophies and icon all come from
            /// the local player's settings, and both the number and the selection index come from
            /// playerPosition.
            /// </summary>
            protected override void SetPlayerOutOfTopData(ScoreItem playerObj, ScoreDataPlayer playerOutTopData, int playerPosition)
            {
                var item = (ScoreItemLeaguePlayer) playerObj;
                item.Index.text = string.Format("{0}.", playerPosition);
                item.Name.text = GameSettings.Instance.Player.PlayerCharacter.characterName;
                item.PlayerRang.text = LocalizationManager.GetText(Ranks.GetRank(GameSettings.Instance.Player.PlayerResources.Trophy));
                item.TrophyCount.text = GameSettings.Instance.Player.PlayerResources.Trophy.ToString();
                item.StateIcon.spriteName = Ranks.GetRank(GameSettings.Instance.Player.PlayerResources.Trophy);

                item.SelectItemIndex(playerPosition);
                item.SelectItem();
                m_LeaguePlayersList.Add(item);
            }

            public override void Clear()
            {
            }
        }

        /// <summary>
        /// Builds a fixed tier table and keeps its rows so they can be looked up by league and
        /// division and deselected.
        /// </summary>
        private class LeagueInfoLoader : Loader
        {
            private ScoreItemLeagueInfo m_Prefab;
            private List<ScoreItemLeagueInfo> m_Items;

            public LeagueInfoLoader(ScoreItemLeagueInfo playerPrefab, GameObject parentObj)
                : base(parentObj)
            {
                m_Prefab = playerPrefab;
                m_Items = new List<ScoreItemLeagueInfo>();
            }

            /// <summary>
            /// The outer loop counts leagues down from 4 to 0 and the inner loop counts divisions 0
            /// to 2. n runs 0 to 14 across all rows for y placement at x = -230, and b restarts at
            /// 0 for each league, so it always equals j.
            /// </summary>
            public void FillLeagueInfo(Action onFill, int playerLeague, int playerDivision, Action<int, int> itemPressHandler)
            {
                var n = 0;
                var b = 0;
                for (int i = 4; i >= 0; i--)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        ScoreItemLeagueInfo item = Instantiate(m_Prefab);
                        item.transform.parent = m_ParentObj.transform;
                        item.transform.localScale = UnityEngine.Vector3.one;
                        item.transform.localPosition = new UnityEngine.Vector3(-230f, m_OFFSET * -n, 0f);
                        item.Name.text = LocalizationManager.GetText("League" + i) + " " + Utils.GetUnitSeries(b);
                        item.LeagueState.text = string.Empty;
                        item.LeagueIcon.spriteName = "League" + i;
                        item.LeagueIcon.MakePixelPerfect();

                        item.AddEvent(i, j, itemPressHandler);

                        m_Items.Add(item);

                        // A tier counts as passed when its league is below the player's league, or
                        // when it is in the player's league at a division index j of at least
                        // playerDivision. For league 2 and division 1, rows (2,1) and (2,2) and
                        // all rows of leagues 1 and 0 are marked.
                        if (playerLeague == i)
                        {
                            if (playerDivision <= j)
                            {
                                item.LeagueState.text = LocalizationManager.GetText("LeaguePassed");
                                item.LeagueState.color = IslandScoreManager.Instance.SelectionColorLeagues;
                            }
                        }
                        else if (playerLeague > i)
                        {
                            item.LeagueState.text = LocalizationManager.GetText("LeaguePassed");
                            item.LeagueState.color = IslandScoreManager.Instance.SelectionColorLeagues;
                        }

                        n++;
                        b++;
                    }
                    b = 0;
                }

                // onFill runs once, after all 15 rows exist.
                if (onFill != null)
                {
                    onFill();
                    onFill = null;
                }
            }

            public void FillPVPLeagueInfo(Action onFill, int playerLeague, int playerDivision, Action<int, int> itemPressHandler)
            {
                var n = 0;
                var b = 0;
                for (int i = 4; i >= 0; i--)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        ScoreItemLeagueInfo item = Instantiate(m_Prefab);
                        item.transform.parent = m_ParentObj.transform;
                        item.transform.localScale = UnityEngine.Vector3.one;
                        item.transform.localPosition = new UnityEngine.Vector3(-230f, m_OFFSET * -n, 0f);
                        LeagueData.League league = LeagueData.GetLeagueData((LeagueTypes) i);
                        // Division data is read in reverse: j = 0 uses LeagueDivisions[2] and j =
                        // 2 uses LeagueDivisions[0].
                        item.Name.text = string.Format("{0}\n{1} - {2}", LocalizationManager.GetText("Level"), league.LeagueDivisions[2 - j].MinHeroLevel, league.LeagueDivisions[2 - j].MaxHeroLevel);
                        item.LeagueState.text = Utils.GetUnitSeries(b);
                        item.LeagueIcon.spriteName = "League" + i;
                        item.LeagueIcon.MakePixelPerfect();

                        item.AddEvent(i, j, itemPressHandler);

                        m_Items.Add(item);

                        n++;
                        b++;
                    }
                    b = 0;
                }

                if (onFill != null)
                {
                    onFill();
                    onFill = null;
                }
            }

            /// <summary>
            /// Performs a linear search and returns the first row whose League and Division values
            /// equal the arguments.
            /// </summary>
            public ScoreItemLeagueInfo GetItem(int league, int division)
            {
                for (var i = 0; i < m_Items.Count; i++)
                {
                    if (m_Items[i].League.Equals(league))
                    {
                        if (m_Items[i].Division.Equals(division))
                            return m_Items[i];
                    }
                }

                return null;
            }

            public override void Clear()
            {
            }

            public void ClearSelection()
            {
                for (int i = 0; i < m_Items.Count; i++)
                {
                    m_Items[i].Selection.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Builds the guild ranking and maps row clicks back to the guild data through the button
        /// index.
        /// </summary>
        private class GuildLoader : Loader
        {
            private ScoreItemGuild m_Prefab;
            private Action<ScoreDataGuild> OnSelectGuild;
            private List<ScoreDataGuild> m_GuildData = new List<ScoreDataGuild>();
            private List<ScoreItemGuild> m_GuildItems = new List<ScoreItemGuild>();

            public GuildLoader(ScoreItemGuild playerPrefab, GameObject parentObj)
                : base(parentObj)
            {
                m_Prefab = playerPrefab;
            }

            public void FillGuilds(List<ScoreDataGuild> guildData, Action onFill, Action<ScoreDataGuild> onSelectGuild, bool isTournament)
            {
                m_GuildData = guildData;
                OnSelectGuild = onSelectGuild;

                for (var i = 0; i < guildData.Count; i++)
                {
                    ScoreItemGuild item = Instantiate(m_Prefab);
                    item.transform.parent = m_ParentObj.transform;
                    item.transform.localScale = UnityEngine.Vector3.one;
                    item.transform.localPosition = new UnityEngine.Vector3(0f, m_OFFSET * -i, 0f);

                    // Rank numbers follow list order (i + 1), and rows are placed at y = -140 × i.
                    item.Index.text = string.Format("{0}.", i + 1);
                    item.Name.text = guildData[i].GuildName;
                    item.TrophyCount.text = isTournament ? guildData[i].TournamentRating.ToString() : guildData[i].TrophyCount.ToString();
                    // The capacity shown after the slash is fixed at 30.
                    item.PlayersCountLabel.text = string.Format("{0}/{1}", guildData[i].PlayersCount, 30);
                    item.PlayersTitleLabel.text = LocalizationManager.GetText("GuildInfoPlayers");
                    item.InfoLabel.text = LocalizationManager.GetText("ScoreItemTapToInfo");
                    // The guild logo is built inside the row's logo object at scale 1.25 from the
                    // guild's icon data.
                    PrefabsLibrary.Instance.CreateGuildIcon(item.GuildLogo, 1.25f)
                                  .BuildIcon(guildData[i].IconData);

                    // The local player's guild row is highlighted but still gets a click callback,
                    // unlike player rows.
                    if (guildData[i].IsPlayerGuild())
                    {
                        item.SelectItem();
                    }

                    item.SelectItemIndex(i);
                    m_GuildItems.Add(item);

                    var button = item.GetComponent<UIButtonClick>();
                    button.AddCallback(OnGuildItemHandler);
                    button.ClickButtonValue = i;
                }

                // onFill runs after the loop, so it fires even for an empty guild list.
                if (onFill != null)
                {
                    onFill();
                    onFill = null;
                }
            }


            private void OnGuildItemHandler(object sender)
            {
                // ClickValue indexes the data list kept from the latest fill. Nothing happens when
                // no selection callback was given.
                if (OnSelectGuild != null)
                    OnSelectGuild(m_GuildData[(int) UIButtonClick.ClickValue]);
            }

            /// <summary>
            /// Destroys every guild row object and empties the list, so a later fill starts from
            /// none.
            /// </summary>
            public override void Clear()
            {
                if (m_GuildItems.Count > 0)
                {
                    foreach (ScoreItem item in m_GuildItems)
                    {
                        Destroy(item.gameObject);
                    }

                    m_GuildItems.Clear();
                }
            }
        }
    }
}
