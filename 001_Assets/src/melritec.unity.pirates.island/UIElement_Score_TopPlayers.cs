/*
 * Drives a score panel that shows either a top-players list or PvP tournament info in its place.
 * Init runs once: it shows the list, initializes the header with this panel and requests
 * top-player data, with TopPlayersReceived as the callback. That callback rebuilds the high-score
 * list kept on GameSettings.Instance.Player and passes it to the loader.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using System;
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
    public class UIElement_Score_TopPlayers : MonoBehaviour
    {
        [Header("Top Players")]
        public GameObject TopPlayersObject;
        public UIElement_Score_TopPlayers_Header TopPlayersHeader;
        public ItemLoader TopPlayersLoader;

        [Header("PVP Tournament")]
        public UIElement_Score_PvPTournamentInfo UIElement_PvPTournamentInfo;

        /// <summary>
        /// Keeps Init to one run, so later calls neither re-request data nor re-init the header.
        /// </summary>
        private bool m_IsInit;

        public void Init()
        {
            if (this.m_IsInit) return;

            this.m_IsInit = true;

            gameObject.SetActive(true);

            TopPlayersObject.SetActive(true);

            this.TopPlayersHeader.Init(this);

            GameSettings.Instance.Player.RequestTopPlayers(TopPlayersReceived);
        }

        public void ShowPvPTournament()
        {
            this.TopPlayersObject.SetActive(false);

            this.UIElement_PvPTournamentInfo.gameObject.SetActive(true);
            // Unlike the one-time Init above, the tournament info is re-initialized on every show.
            this.UIElement_PvPTournamentInfo.Init(this);
        }

        public void HidePvPTournament()
        {
            this.TopPlayersObject.SetActive(true);

            this.UIElement_PvPTournamentInfo.gameObject.SetActive(false);
        }

        private void TopPlayersReceived(SFSObject data)
        {
            if (GameSettings.Instance.Player.PlayerHighScore.PlayerDataList == null)
                GameSettings.Instance.Player.PlayerHighScore.PlayerDataList = new List<ScoreDataPlayer>();

            // Cleared before refilling, so each response replaces the previous entries instead of
            // adding to them.
            GameSettings.Instance.Player.PlayerHighScore.PlayerDataList.Clear();

            ISFSArray list = data.GetSFSArray("top_players_data");

            // Without the array, the list stays empty, but FillPlayers still runs.
            if (list != null)
            {

                foreach (SFSObject data2 in list)
                {
                    // A guild is built only when "leaderID" is present, otherwise null. The rank
                    // arrives as a double and is truncated, so 3.9 becomes 3. Enum.Parse throws if
                    // "type" matches no GuildTypes name.
                    GameSettings.Instance.Player.PlayerHighScore.PlayerDataList.Add
                        (new ScoreDataPlayer(data2.GetInt("id"), data2.GetUtfString("heroName"), data2.GetInt("trophy"), data2.GetUtfString("league")
                            , data2.GetInt("division"), (int)data2.GetDouble("rank"),
                            data2.ContainsKey("leaderID") ? new ScoreDataGuild(data2.GetUtfString("name"), data2.GetUtfString("description"),
                                new GuildIconCostumizer.GuildIconData(data2), (ScoreDataGuild.GuildTypes)Enum.Parse(typeof(ScoreDataGuild.GuildTypes), data2.GetUtfString("type")),
                                data2.GetInt("raiting"), data2.GetInt("playerCount"), data2.GetInt("levelReq"), data2.GetLong("guildID"), ScoreDataGuild.PlayerTypes.Member) : null, 0));

                }
            }

            /* Fill result play */
            TopPlayersLoader.FillPlayers(GameSettings.Instance.Player.PlayerHighScore.PlayerDataList, null,
                IslandScoreManager.Instance.TopPlayersVisitGuildHandler,
                data.GetSFSObject("playerRank"),
                sort: true,
                guildPlayers: false);
        }
    }
}
