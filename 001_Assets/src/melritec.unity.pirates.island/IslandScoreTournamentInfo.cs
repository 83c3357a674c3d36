/*
 * Builds the top-guilds tournament panel. Init runs once: it fills fixed labels, the texture and
 * the reward for each position, then asks the player object for the top tournament guilds.
 * TopTournamentGuildsReceived turns each entry of "guildsData" into a ScoreDataGuild and hands the
 * list to GuildLoader, with OpenGuildInfo as a callback. Opening a guild hides GuildInfoParent and
 * shows GuildPlayersController, whose back callback shows it again. Back closes this panel and
 * reactivates the guild manager.
 */
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandScoreTournamentInfo : MonoBehaviour
    {
        public UIButtonClick Back;
        public UILabel Title;
        public UILabel DescriptionLabel;
        public UILabel RewardLabel;
        public UITexture TournamentTexture;
        public ItemLoader GuildLoader;
        public GameObject GuildInfoParent;
        public GuildTopPlayersController GuildPlayersController;
        public GuildBonusReward[] BonusReward;

        /// <summary>
        /// Set by the first Init call, so later calls return at once without adding BackHandler
        /// again or repeating the guild request.
        /// </summary>
        private bool m_IsInit = false;

        private const string
            m_TEXTURE_RPATH = "Textures/Island/UI/skull_guild";

        public void Init(Texture texture)
        {
            if (m_IsInit)
                return;
            m_IsInit = true;
            Title.text = LocalizationManager.GetText("GuildMainText");
            DescriptionLabel.text = LocalizationManager.GetText("AchivementReward");
            RewardLabel.text = LocalizationManager.GetText("GuildTopReward2");
            TournamentTexture.mainTexture = Resources.Load(m_TEXTURE_RPATH) as Texture;
            Back.AddCallback(BackHandler);

            // Rows are numbered from 1. For example, BonusReward[0] shows "1." and the reward for
            // position 1, and BonusReward[2] shows "3." and the reward for position 3.
            for (int i = 0; i < BonusReward.Length; i++)
            {
                BonusReward[i].Index.text = (i + 1).ToString() + ".";
                BonusReward[i].Reward.text = TournamentData.GetTournamentInfo(TournamentData.TournamentTypes.TopGuilds).GetRewardForPosition(i + 1).RewardAmount.ToString();
            }

            // The reply is handled in TopTournamentGuildsReceived.
            GameSettings.Instance.Player.RequestTopTournamentGuilds(TopTournamentGuildsReceived);
        }

        private void BackHandler(object sender)
        {
            gameObject.SetActive(false);
            IslandScoreGuildManager.Instance.gameObject.SetActive(true);
        }

        private void TopTournamentGuildsReceived(SFSObject data)
        {
            List<ScoreDataGuild> guildDataList = new List<ScoreDataGuild>();
            var guildsData = data.GetSFSArray("guildsData");
            foreach (SFSObject item in guildsData)
            {
                guildDataList.Add(new ScoreDataGuild(item));
            }

            GuildLoader.FillGuilds(guildDataList, null, OpenGuildInfo, true);

            if (IslandScoreManager.ShowTournament)
                IslandScoreManager.Instance.BaseShow();
        }

        public void OpenGuildInfo(ScoreDataGuild guildData)
        {
            GuildInfoParent.SetActive(false);
            GuildPlayersController.gameObject.SetActive(true);
            // GuildPlayersBackHandler is passed so that leaving the players list shows
            // GuildInfoParent again.
            GuildPlayersController.Init(guildData, GuildPlayersBackHandler, null);

        }

        private void GuildPlayersBackHandler()
        {
            GuildInfoParent.SetActive(true);
        }

    }
}
