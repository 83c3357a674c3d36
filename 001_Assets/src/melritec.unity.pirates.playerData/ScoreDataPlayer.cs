/*
 * Describes one leaderboard row for a player, optionally linked to a ScoreDataGuild. Each
 * constructor fills a different subset of fields, and unset fields keep their defaults. A league
 * string is parsed by enum member name; null maps to LeagueTypes.Max. Every constructor except the
 * first sets IsInLeague to false when LeagueType ends as Max. IsInGuild depends only on GuildData
 * being non-null.
 */
namespace melritec.unity.pirates.playerData
{
    public class ScoreDataPlayer : ScoreDataBase
    {
        public int PlayerAccountID;
        public string PlayerName;
        public int PlayerTrophy;
        public int PlayerLevel;
        public string FacebookID;

        /// <summary>
        /// LeagueTypes.Max marks no league.
        /// </summary>
        public LeagueTypes LeagueType = LeagueTypes.Max;
        /// <summary>
        /// Division and PlayerRank stay at -1 in constructors that do not set them.
        /// </summary>
        public int Division = -1;
        public bool IsInLeague = true;
        public ScoreDataGuild GuildData;
        public int PlayerRank = -1;

        /// <summary>
        /// Sets no league, rank or level, so those keep their field defaults; FacebookID is set to
        /// empty.
        /// </summary>
        public ScoreDataPlayer(int accountID, string playerName, int playerTrophy, ScoreDataGuild guildData)
        {
            PlayerAccountID = accountID;
            PlayerName = playerName;
            PlayerTrophy = playerTrophy;
            FacebookID = string.Empty;

            GuildData = guildData;
        }

        /// <summary>
        /// Example: a null league gives LeagueType Max and IsInLeague false; a string that names no
        /// LeagueTypes member throws ArgumentException. playerLevel defaults to 0.
        /// </summary>
        public ScoreDataPlayer(int accountID, string playerName, int playerTrophy, string league, int division, int playerRank, ScoreDataGuild guildData, int playerLevel = 0)
        {
            PlayerAccountID = accountID;
            PlayerName = playerName;
            PlayerTrophy = playerTrophy;
            FacebookID = string.Empty;

            PlayerRank = playerRank;
            PlayerLevel = playerLevel;

            LeagueType = (league != null)
                ? (LeagueTypes)System.Enum.Parse(typeof(LeagueTypes), league)
                : LeagueTypes.Max;
            Division = division;

            GuildData = guildData;

            if (LeagueType == LeagueTypes.Max)
            {
                IsInLeague = false;
            }
        }

        /// <summary>
        /// PlayerAccountID is fixed at 0 and PlayerLevel stays 0.
        /// </summary>
        public ScoreDataPlayer(string playerName, int playerTrophy, string league, int division, int playerRank, ScoreDataGuild guildData)
        {
            PlayerAccountID = 0;
            PlayerName = playerName;
            PlayerTrophy = playerTrophy;
            FacebookID = string.Empty;

            PlayerRank = playerRank;

            LeagueType = (league != null)
                ? (LeagueTypes)System.Enum.Parse(typeof(LeagueTypes), league)
                : LeagueTypes.Max;
            Division = division;

            GuildData = guildData;

            if (LeagueType == LeagueTypes.Max)
            {
                IsInLeague = false;
            }
        }

        /// <summary>
        /// The only constructor that takes both playerLevel and facebookID; facebookID is stored as
        /// given.
        /// </summary>
        public ScoreDataPlayer(int accountID, string playerName, int playerTrophy, int playerLevel, string facebookID, string league, int division, int playerRank, ScoreDataGuild guildData)
        {
            PlayerAccountID = accountID;
            PlayerName = playerName;
            PlayerTrophy = playerTrophy;
            PlayerLevel = playerLevel;
            FacebookID = facebookID;

            LeagueType = (league != null)
                ? (LeagueTypes)System.Enum.Parse(typeof(LeagueTypes), league)
                : LeagueTypes.Max;
            Division = division;

            if (LeagueType == LeagueTypes.Max)
            {
                IsInLeague = false;
            }

            GuildData = guildData;

            PlayerRank = playerRank;
        }

        /// <summary>
        /// Takes the league as an enum, so nothing is parsed; PlayerRank stays -1 and PlayerLevel
        /// stays 0.
        /// </summary>
        public ScoreDataPlayer(int accountID, string playerName, int playerTrophy, string facebookID, LeagueTypes leagueType, int division, ScoreDataGuild guildData)
        {
            PlayerAccountID = accountID;
            PlayerName = playerName;
            PlayerTrophy = playerTrophy;
            FacebookID = facebookID;

            LeagueType = leagueType;
            Division = division;

            if (LeagueType == LeagueTypes.Max)
            {
                IsInLeague = false;
            }

            GuildData = guildData;
        }

        public ScoreDataPlayer(int accountID, string playerName, int playerTrophy, string league, int division, int playerRank, ScoreDataGuild guildData, ScoreDataGuild.PlayerTypes playerType)
        {
            PlayerAccountID = accountID;
            PlayerName = playerName;
            PlayerTrophy = playerTrophy;
            FacebookID = string.Empty;

            PlayerRank = playerRank;

            LeagueType = (league != null)
                ? (LeagueTypes)System.Enum.Parse(typeof(LeagueTypes), league)
                : LeagueTypes.Max;
            Division = division;

            // Copies the guild before overriding PlayerType, so this player's role does not change
            // the passed object; a null guildData throws inside the copy constructor.
            GuildData = new ScoreDataGuild(guildData);
            GuildData.PlayerType = playerType;

            if (LeagueType == LeagueTypes.Max)
            {
                IsInLeague = false;
            }
        }

        /// <summary>
        /// False only when GuildData is null.
        /// </summary>
        public bool IsInGuild => GuildData != null;
    }
}
