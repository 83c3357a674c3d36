/*
 * PvP tournament panel. Awake localizes the texts and wires the buttons. Init sends a single
 * request for the top tournament players, and the reply is bucketed by league and division into
 * m_Results. SelectLeague then refills the player list, highlights and centers the league item,
 * and fills the reward rows. The participate button checks unit readiness and hero level before it
 * requests a battle. That reply either opens an opponent-search window or loads the tournament
 * scene, and Back goes through the parent stored by Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.Battle;
using UnityEngine.SceneManagement;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.island
{
    public class UIElement_Score_PvPTournamentInfo : MonoBehaviour
    {

        [Header("Texts")]
        public UILabel Label_Title;
        public UILabel Label_Desc;
        public UILabel Label_RewardTitle;
        public UILabel Label_ButtonParticipate;

        [Header("Buttons")]
        public UIButtonClick Button_Back;
        public UIButtonClick Button_Participate;

        [Header("Top Players")]
        public ItemLoader TopPlayersLoader;
        public ItemLoader LeaguesLoader;

        [Header("Reward")]
        public GuildBonusReward[] BonusReward;

        /// <summary>
        /// Guards Init so the server request is sent only once per instance.
        /// </summary>
        private bool m_IsInit;
        private UIElement_Score_TopPlayers m_Parent;

        /// <summary>
        /// Outer key is the league index 0..4, inner key the zero-based division 0..2, value the
        /// players in that bucket.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<ScoreDataPlayer>>> m_Results;

        private void Awake()
        {
            Label_Title.text = LocalizationManager.GetText("PVPTournamentTitle");
            Label_Desc.text = LocalizationManager.GetText("PVPTournamentDesc");
            Label_RewardTitle.text = LocalizationManager.GetText("AchivementReward");
            Label_ButtonParticipate.text = LocalizationManager.GetText("PVPTournamentParticipateButton");

            for (int i = 0; i < this.BonusReward.Length; i++)
            {
                this.BonusReward[i].Index.text = (i + 1).ToString() + ".";
                this.BonusReward[i].Reward.text = string.Empty;
            }

            Button_Back.AddCallback(ButtonBack_PressHandler);
            Button_Participate.AddCallback(ButtonParticipate_PressHandler);

            Button_Participate.gameObject.SetActive(true);
        }

        public void Init(UIElement_Score_TopPlayers parent)
        {
            if (this.m_IsInit) return;

            this.m_IsInit = true;

            this.m_Parent = parent;

            GameSettings.Instance.Player.RequestTopPvPTournament(this.TopPvPTournamentReceived);
        }

        private void TopPvPTournamentReceived(ISFSObject data)
        {
            if (IslandScoreManager.ShowPvPTournament) IslandScoreManager.Instance.BaseShow();

            // Rebuilt on each reply, and all fifteen league/division buckets are created up front
            // so SelectLeague can index any of them even when no player falls in it.
            this.m_Results = new Dictionary<int, Dictionary<int, List<ScoreDataPlayer>>>();
            for (int i = 4; i >= 0; i--)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (!this.m_Results.ContainsKey(i)) this.m_Results.Add(i, new Dictionary<int, List<ScoreDataPlayer>>());
                    if (!this.m_Results[i].ContainsKey(j)) this.m_Results[i].Add(j, new List<ScoreDataPlayer>());
                }
            }

            // state[0, 0] is the league and state[0, 1] a one-based division, which is why it is
            // reduced by one before it is used as a bucket key.
            int[,] state = LeagueData.GetLeagueState(GameSettings.Instance.Player.PlayerCharacter.level);
            LeagueTypes curLeague = (LeagueTypes)state[0, 0];
            int curDivision = state[0, 1];

            LeaguesLoader.FillPvPLeaguItems(null, (int)curLeague, curDivision, LeagueItemPressHandler);

            List<ScoreDataPlayer> datas = new List<ScoreDataPlayer>();

            ISFSArray playerList = data.GetSFSArray("players");
            foreach (SFSObject obj in playerList)
            {
                int n = obj.GetInt("n");
                int trophy = obj.GetInt("raiting");
                int playerID = obj.GetInt("id");
                int heroLevel = obj.GetInt("heroLevel");
                string heroName = obj.GetUtfString("heroName");

                // A player's bucket is derived from their hero level, not sent by the server; the
                // indexing expects league 0..4 and division 1..3, and any other pair throws
                // KeyNotFoundException.
                int[,] s = LeagueData.GetLeagueState(heroLevel);
                LeagueTypes league = (LeagueTypes)s[0, 0];
                int division = s[0, 1];
                ScoreDataPlayer d = new ScoreDataPlayer(playerID, heroName, trophy, league.ToString(), division, n, null, heroLevel);
                this.m_Results[s[0, 0]][division - 1].Add(d);
            }

            // Players not yet in a league see league 0, division index 2 by default.
            if (LeagueData.IsInLeague(GameSettings.Instance.Player.PlayerCharacter.level))
            {
                SelectLeague(state[0, 0], curDivision - 1);
            }
            else SelectLeague(0, 2);
        }

        private void LeagueItemPressHandler(int league, int division)
        {
            SelectLeague(league, division);
        }

        /// <summary>
        /// The division argument is zero-based here, while GetMaxPosition takes it one-based, hence
        /// the +1 below.
        /// </summary>
        private void SelectLeague(int league, int division)
        {
            TopPlayersLoader.ClearPvPPlayers();

            LeaguesLoader.ClearSelectionForLeagues();

            this.TopPlayersLoader.FillPVPPlayers(this.m_Results[league][division],
                null,
                null,
                null, false,
                false,
                -1);

            LeaguesLoader.GetLeagueItem(league, division).Selection.SetActive(true);

            LeaguesLoader.GetComponentInChildren<UICenterOnChild>().CenterOn(LeaguesLoader.GetLeagueItem(league, division).transform);

            // Example: league 2, division index 0 gives GetMaxPosition(2, 1) = (5 - 2) * 9 - (3 -
            // 1) * 3 = 21.
            int maxPosition = this.GetMaxPosition(league, division + 1);

            // Rows are filled from the bottom. With three rows and maxPosition 21, the last row is
            // labelled "3." with the reward for position 21, the middle row "2." with 20, and the
            // first row "1." with 19.
            for (int i = 0; i < this.BonusReward.Length; i++)
            {
                int position = maxPosition - i;

                this.BonusReward[this.BonusReward.Length - 1 - i].Index.text = (this.BonusReward.Length - i).ToString() + ".";
                this.BonusReward[this.BonusReward.Length - 1 - i].Reward.text =
                        (TournamentData.GetTournamentInfo(TournamentData.TournamentTypes.PvP).GetRewardForPosition(position).RewardAmount).ToString();
            }
        }

        private void RequestStartPvPTournamentBattle_Handler(ISFSObject data)
        {
            // A reply with "NotAvailable" only shows a message. With "WaitAnotherPlayers" the
            // search window opens. Otherwise the whole reply is stored as battle data for the next
            // scene and the tournament map is loaded.
            if (!data.ContainsKey("NotAvailable"))
            {

                int battle = data.GetInt("battleID");

                if (data.ContainsKey("WaitAnotherPlayers"))
                {
                    /* Show message */
                    IslandOpponentSearch oSearch = IslandWindowsManager.Instance.ShowOpponentSearchInformationWindow() as IslandOpponentSearch;
                    oSearch.Show();
                }
                else
                {
                    IslandManager.WasInBattle = true;
                    MissionCreateObjects.BattleData = data;
                    SceneManager.LoadScene("PvPTournament_map");
                }
            }
            else
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.PVPTournamentNotAvailable);
            }
        }

        private void ButtonParticipate_PressHandler(object sender)
        {
            // Counts units with health above zero that are not assigned to defence; this count
            // must reach the attack unit count for the current port level.
            int unitCount = 0;
            foreach (UnitData ud in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (ud.currentHealth > 0 && !ud.isDefence)
                {
                    unitCount++;
                }
            }

            if (unitCount >= Port.GetPiratePorthUpgradeData(Port.Instance.CurLevel).AttackUnitsCount)
            {
                if (!LeagueData.IsInLeague(GameSettings.Instance.Player.PlayerCharacter.level))
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.NeedMoreHeroLevel, (LeagueData.GetMinLeagueLevel()).ToString());
                }
                else
                {
                    // The same handler is registered for the multiplayer start event and passed as
                    // the request callback, so a reply by either route is handled alike.
                    GameSettings.Instance.Player.SetStartMultiplayerBattleHandler(RequestStartPvPTournamentBattle_Handler);
                    GameSettings.Instance.Player.RequestStartPvPTournamentBattle(RequestStartPvPTournamentBattle_Handler);
                }
            }
            else
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RepairShipsBeforeBattle);
            }
        }

        private void ButtonBack_PressHandler(object sender)
        {
            this.m_Parent.HidePvPTournament();
        }

        /// <summary>
        /// Returns (5 - league) * 9 - (3 - division) * 3 with a one-based division. For example,
        /// league 0 division 3 gives 45 and league 4 division 1 gives 3.
        /// </summary>
        private int GetMaxPosition(int league, int division)
        {
            int leagueIndex = (5 - league);
            int leagueMultiplier = leagueIndex * 9;
            int divisionMultiplier = leagueMultiplier - (3 - division) * 3;
            return divisionMultiplier;
        }
    }
}
