/*
 * Drives the guild tab of the island score screen. It localizes its labels, requests the top-guild
 * list from the server and hands the parsed guilds to an item loader. It then switches between
 * that list, one guild's player view and the tournament info panel. Init runs each time the tab is
 * shown: m_Load guards a reset of the view and m_IsInit guards a one-time setup. The static
 * Instance is assigned only inside Init, so it stays null until the first call.
 */
using System;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandScoreGuildManager : MonoBehaviour
    {
        public static IslandScoreGuildManager Instance;
        [Header("Labels")]
        public UILabel GuildTitleLabel;
        public UILabel GuildDescriptionLabel;
        public UILabel GuildInfoLabel;

        [Header("Buttons")]
        public UIButtonClick GuildTournamentInfo;
        [Header("Objects")]
        public GuildTopPlayersController GuildPlayersController;
        public IslandScoreTournamentInfo TournamentInfo;

        [Header("Other")]
        public UITexture TournamentIcon;
        public ItemLoader GuildLoader;
        public GameObject ItemParent;
        public GameObject TopGuilds;
        public ScoreItemGuild ItemPrefab;

        private bool m_Load;
        private bool m_IsInit;
        private bool m_LeagueInfoOpened;
		private const string m_ICON_TEXTURE_RPATH = "Textures/Island/UI/skull_guild";


        public bool LeagueInfoOpened
        {
            get { return m_LeagueInfoOpened; }
            set { m_LeagueInfoOpened = value; }
        }

        public void Init()
        {
            if (!m_Load)
            {
                TopGuilds.transform.localPosition = Vector3.zero;
                GuildPlayersController.gameObject.SetActive(false);
                TopGuilds.gameObject.SetActive(true);

                m_Load = true;
            }

            if (!IslandScoreManager.Instance.TabActive[1])
            {
                TournamentInfo.gameObject.SetActive(false);
            }

            // m_IsInit is set only in TopGuildsReceived, so until the server has answered, each
            // Init repeats the steps below, including the request and the callback registration.
            if (m_IsInit) return;

            Instance = this;

            GuildTitleLabel.text = LocalizationManager.GetText("GuildMainText");
            GuildInfoLabel.text = LocalizationManager.GetText("GuildTopInfo");
            GuildTournamentTimer.Instance.UpdateTime();
            GuildTournamentInfo.AddCallback(GuildTournamentInfoHandler);

            GameSettings.Instance.Player.RequestTopGuilds(TopGuildsReceived);

			TournamentIcon.mainTexture = Resources.Load(m_ICON_TEXTURE_RPATH) as Texture;
        }


        private void OnDestroy()
        {
            Resources.UnloadAsset(TournamentIcon.mainTexture);
        }

        public void OpenGuildInfo(ScoreDataGuild guildData)
        {
            TopGuilds.gameObject.SetActive(false);
            GuildPlayersController.transform.localPosition = Vector3.zero;
            GuildPlayersController.gameObject.SetActive(true);

            // GuildPlayersBackHandler is the back callback that brings the top-guild list back
            // into view.
            GuildPlayersController.Init(guildData, GuildPlayersBackHandler, null);
            m_LeagueInfoOpened = true;
        }

        private void GuildPlayersBackHandler()
        {
            TopGuilds.gameObject.SetActive(true);
            LeagueInfoOpened = false;
        }

        public void OpenGuildInfo(ScoreDataPlayer playerData)
        {
            OpenGuildInfo(playerData.GuildData);
        }

        /// <summary>
        /// Server callback for RequestTopGuilds: each element of the guildsData array becomes one
        /// ScoreDataGuild, in the order received. OpenGuildInfo goes to the loader as the handler
        /// for picking a guild.
        /// </summary>
        private void TopGuildsReceived(SFSObject data)
        {
            var scoreData = new System.Collections.Generic.List<ScoreDataGuild>();
            var guildsData = data.GetSFSArray("guildsData");

            foreach (SFSObject o in guildsData)
            {
                scoreData.Add(new ScoreDataGuild(o));
            }

            GuildLoader.FillGuilds(scoreData, null, OpenGuildInfo, false);

            m_IsInit = true;
        }

        /// <summary>
        /// The tournament panel is hidden on every call. The player view is pushed back to z -500
        /// and cleared only when a guild was open, and clearing m_Load then makes the next Init
        /// restore the list.
        /// </summary>
        public void ResetLoadedGuildInfo()
        {
            TournamentInfo.gameObject.SetActive(false);

            if (!m_LeagueInfoOpened) return;

            GuildPlayersController.transform.localPosition = new Vector3(0f, 0f, -500f);
            GuildPlayersController.ResetGuildData();

            m_Load = false;
        }

        public void UpdateTournamentLeftTime(long time)
        {
            // GuildMainDesc is a format template whose {0} receives the remaining time text from
            // Utils.TimeToStringDays.
            GuildDescriptionLabel.text = string.Format(LocalizationManager.GetText("GuildMainDesc"),
                Utils.TimeToStringDays(time));
        }

        public void FinishTournament()
        {
            GuildDescriptionLabel.text = LocalizationManager.GetText("TournamentFinished");
        }

        public void GuildTournamentInfoHandler(object sender)
        {
            // Hides the whole guild tab, then opens the tournament panel with the icon texture
            // that Init loaded from Resources.
            gameObject.SetActive(false);
            TournamentInfo.gameObject.SetActive(true);

            TournamentInfo.Init(TournamentIcon.mainTexture);
        }
    }

    [Serializable]
    public class GuildBonusReward
    {
        public UILabel Index;
        public UILabel Reward;
    }
}
