/*
 * Builds the league tab of the island score screen from server data. Init shows the player's
 * league name, level range, icon and division rewards, then fills the league player list and the
 * league info list through two item loaders. Each loader reports completion through a callback
 * that sets its loaded flag, so later Init calls skip refilling a list that has finished. Start
 * also shows a tutorial tip until it is dismissed, and the dismissal is remembered in PlayerPrefs.
 */
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandScoreLeaguesManager : MonoBehaviour
    {
        public UIButtonClick LeagueInfo;
        public UILabel LeagueName;
        public UILabel LeagueLvl;
        public UILabel LeagueToolTip;
        public UISprite LeagueIcon;
        public ScoreItemLeagueInfo LeagueInfoPrefab;
        public ScoreItemLeaguePlayer LeaguePlayerPrefab;
        public GameObject LeaguePlayersParent;
        public GameObject LeagueInfoParent;
        
        public ItemLoader LeaguePlayersLoader;
        public ItemLoader LeagueInfoLoader;
        public LeagueBonusReward[] BonusReward;

        private bool m_PlayersLoaded;
        private bool m_LeagueInfoLoaded;
        private bool m_IsInit;
        private BaseWindow m_TipWnd;

        public bool IsInit
        {
            get { return m_IsInit; }
        }

        void Start()
        {
            LeagueToolTip.text = LocalizationManager.GetText("LeagueToolTip");
            LeagueInfo.AddCallback(LeagueInfoHandler);

            // lginfo stays 0 until OnTipClose stores 1, so the tip reappears on every Start until
            // the player closes it. Heroes at level 1 or below get the LeagueNoInfoText tip
            // instead of LeagueInfoText.
            if (PlayerPrefs.GetInt("lginfo", 0) == 0)
            {
                if (GameSettings.Instance.Player.PlayerCharacter.level <= 1)
                {
                    m_TipWnd = IslandWindowsManager.Instance.ShowTutorialInformationWindow(
                        RelativeDirections.Left, LocalizationManager.GetText("LeagueNoInfoText"),
                        OnTipClose);
                }
                else
                {
                    m_TipWnd = IslandWindowsManager.Instance.ShowTutorialInformationWindow(
                        RelativeDirections.Left, LocalizationManager.GetText("LeagueInfoText"),
                        OnTipClose);
                }
            }
        }

        private void OnTipClose(object sender)
        {
            if (m_TipWnd != null)
            {
                m_TipWnd.Hide();
            }

            PlayerPrefs.SetInt("lginfo", 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// playerDivision must be 1 to 3 because divisions are read at index 3 - playerDivision.
        /// Division 1 reads LeagueDivisions[2] and division 3 reads LeagueDivisions[0], while the
        /// name suffix uses playerDivision - 1.
        /// </summary>
        public void Init(ISFSArray leaguePlayers, LeagueTypes playerLeague, int playerDivision, int playerPosition)
        {
            var leagueInfo = LeagueData.GetLeagueData(playerLeague);
            
            LeagueName.text = LocalizationManager.GetText("League" + (int)playerLeague) + " " + Utils.GetUnitSeries(playerDivision-1);
            LeagueLvl.text = string.Format("{0} - {1} " + LocalizationManager.GetText("Level"), leagueInfo.LeagueDivisions[3 - playerDivision].MinHeroLevel, leagueInfo.LeagueDivisions[3 - playerDivision].MaxHeroLevel);
            LeagueIcon.spriteName = "League" + (int)playerLeague;
            LeagueIcon.MakePixelPerfect();

            // Row i shows rank i+1 with the gold and rum of DivisionRewards[i], so that list needs
            // at least BonusReward.Length entries.
            for (int i = 0; i < BonusReward.Length; i++)
            {
                BonusReward[i].Index.text = (i+1).ToString() + ".";
                BonusReward[i].GoldReward.text = leagueInfo.LeagueDivisions[3 - playerDivision].DivisionRewards[i].GoldReward.ToString();
                BonusReward[i].RumReward.text = leagueInfo.LeagueDivisions[3 - playerDivision].DivisionRewards[i].RumReward.ToString();
            }

            // m_PlayersLoaded is set only by the loader's completion callback, so an Init that
            // arrives before the fill finishes builds and fills the list again.
            if (!m_PlayersLoaded)
            {
                var leaguePlayersList = new System.Collections.Generic.List<ScoreDataPlayer>();
                
                foreach (SFSObject o in leaguePlayers)
                {
                    // Each entry supplies id, heroName and trophy. A guild is built only when the
                    // entry carries leaderID. Its type is parsed by enum name, which throws
                    // ArgumentException for an unknown name, and every player gets the Member
                    // role. Entries without leaderID get a null guild.
                    leaguePlayersList.Add(new ScoreDataPlayer(
                        o.GetInt("id"),
                        o.GetUtfString("heroName"),
                        o.GetInt("trophy"),
                        o.ContainsKey("leaderID") ? new ScoreDataGuild(
                            o.GetUtfString("name"),
                            o.GetUtfString("description"),
                            new GuildIconCostumizer.GuildIconData(o),
                            (ScoreDataGuild.GuildTypes) System.Enum.Parse(typeof (ScoreDataGuild.GuildTypes), o.GetUtfString("type")),
                            o.GetInt("raiting"),
                            o.GetInt("playerCount"),
                            o.GetInt("levelReq"),
                            o.GetLong("guildID"),
                            ScoreDataGuild.PlayerTypes.Member) : null));
                }
                
                LeaguePlayersLoader.FillLeaguePlayers(leaguePlayersList, LeaguePlayersFilledHandler, TopPlayersVisitGuildHandler, playerPosition);
            }

            if (!m_LeagueInfoLoaded)
            {
                LeagueInfoLoader.FillLeagueInfoItems(LeagueInfoFilledHandler, (int) playerLeague, playerDivision, null);
            }

            // Set as soon as the fills are started, without waiting for either loader to report
            // completion.
            m_IsInit = true;
        }

        private void LeaguePlayersFilledHandler()
        {
            m_PlayersLoaded = true;
        }

        private void LeagueInfoFilledHandler()
        {
            m_LeagueInfoLoaded = true;
        }

        private void TopPlayersVisitGuildHandler(ScoreDataPlayer playerData)
        {
            IslandScoreManager.Instance.ShowGuildInfo(playerData, false);
        }


        private void LeagueInfoHandler(object sender)
        {
            gameObject.SetActive(false);
            IslandScoreManager.Instance.LeagueInfoObj.gameObject.SetActive(true);
            // Passing true makes the info panel show its back button.
            IslandScoreManager.Instance.LeagueInfoObj.Init(true);
        }
    }

    /// <summary>
    /// One inspector-set row of division rewards, holding the rank, gold and rum labels.
    /// </summary>
    [System.Serializable]
    public class LeagueBonusReward
    {
        public UILabel Index;
        public UILabel GoldReward;
        public UILabel RumReward;
    }
}
