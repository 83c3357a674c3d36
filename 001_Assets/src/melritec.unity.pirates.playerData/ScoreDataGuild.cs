/*
 * Describes one guild, built from explicit values, copied from another guild, or read from a
 * server ISFSObject; IsFull and IsPlayerGuild check it against the size cap and the current
 * player's guild in GameSettings. The static helpers apply server responses to that player's
 * state. CheckReturnedUnits updates or removes the player's units. CheckGuildItems turns each
 * listed guild item into an inbox entry through GuildItemReceivedHandler and raises a one-shot
 * flag, which the HasReceivedItems getter reads and clears.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;

namespace melritec.unity.pirates.playerData
{
    public class ScoreDataGuild : ScoreDataBase
    {
        /// <summary>
        /// The ISFSObject constructor parses these members by name from the "type" string, so
        /// renaming a member breaks that parsing.
        /// </summary>
        public enum GuildTypes
        {
            Opened,
            Closed,
            RequestRequired,
            Max
        }

        /// <summary>
        /// Parsed by name from the optional "role" string; PlayerType defaults to Member when no
        /// role is given.
        /// </summary>
        public enum PlayerTypes
        {
            Leader,
            Cooleader,
            Assistant,
            Member
        }

        public const int CREATE_GUILD_COST = 300000;
        public const int RENAME_GUILD_COST = 50;
        public PlayerTypes PlayerType = PlayerTypes.Member;

        public string GuildName;
        public string GuildDescription;
        public island.GuildIconCostumizer.GuildIconData IconData;
        public GuildTypes GuildType;
        public int TrophyCount = 0;
        public int PlayersCount = 0;
        public int LevelRequire = 0;
        public int TournamentRating = 0;
        public long ID = 0;
        /// <summary>
        /// IsFull compares PlayersCount against this value.
        /// </summary>
        public const int m_MAX_PLAYERS = 30;

        /// <summary>
        /// The comparison uses &gt;=, so a count of 30 or more is full; at 29 this returns false.
        /// </summary>
        public bool IsFull()
        {
            return PlayersCount >= m_MAX_PLAYERS;
        }

        /// <summary>
        /// IsInGuild is checked first so PlayerGuild is read only when the player belongs to a
        /// guild; the match is by ID alone, so a copy with the same ID also counts.
        /// </summary>
        public bool IsPlayerGuild()
        {
            if (!GameSettings.Instance.Player.IsInGuild)
            {
                return false;
            }
            return ID == GameSettings.Instance.Player.PlayerGuild.ID;
        }

        public ScoreDataGuild(string guildName, string guildDescription, island.GuildIconCostumizer.GuildIconData iconData, GuildTypes guildType, int trophyCount, int playersCount, int levelRequire, long id, PlayerTypes playerType)
        {
            GuildName = guildName;
            GuildDescription = guildDescription;
            IconData = iconData;
            GuildType = guildType;
            TrophyCount = trophyCount;
            PlayersCount = playersCount;
            LevelRequire = levelRequire;
            ID = id;
            PlayerType = playerType;
        }

        /// <summary>
        /// Copies every field, including TournamentRating, which the first constructor leaves at 0;
        /// IconData is assigned, not rebuilt.
        /// </summary>
        public ScoreDataGuild(ScoreDataGuild guildData)
        {
            GuildName = guildData.GuildName;
            GuildDescription = guildData.GuildDescription;
            IconData = guildData.IconData;
            GuildType = guildData.GuildType;
            TrophyCount = guildData.TrophyCount;
            PlayersCount = guildData.PlayersCount;
            LevelRequire = guildData.LevelRequire;
            TournamentRating = guildData.TournamentRating;
            ID = guildData.ID;
            PlayerType = guildData.PlayerType;
        }

        /// <summary>
        /// Reads fixed keys. Enum.Parse throws ArgumentException when "type" or a present "role"
        /// names no enum member. TrophyCount comes from "raiting", and the icon is built from the
        /// same object.
        /// </summary>
        public ScoreDataGuild(ISFSObject data)
        {
            ID = data.GetLong("id");

            GuildName = data.GetUtfString("name");
            GuildDescription = data.GetUtfString("description");
            GuildType = (GuildTypes)Enum.Parse(typeof(GuildTypes), data.GetUtfString("type"));

            // Without a "role" key, PlayerType keeps its default of Member.
            if (data.ContainsKey("role"))
            {
                PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), data.GetUtfString("role"));
            }

            PlayersCount = data.GetInt("playerCount");
            LevelRequire = data.GetInt("levelReq");
            TrophyCount = data.GetInt("raiting");
            TournamentRating = data.GetInt("tournamentRaiting");

            IconData = new island.GuildIconCostumizer.GuildIconData(data);
        }

        static bool m_HasReceivedItems = false;

        /// <summary>
        /// Reading this has a side effect: the first read after CheckGuildItems returns true and
        /// resets the flag, so every later read returns false until CheckGuildItems sets it again.
        /// </summary>
        public static bool HasReceivedItems
        {
            get
            {
                bool res = m_HasReceivedItems;
                m_HasReceivedItems = false;
                return res;
            }
        }

        /// <summary>
        /// Only units the player already owns are touched; unknown IDs in either list are skipped.
        /// Units under "givenShips" get health, currentHealth, experience, level and a status
        /// parsed by name overwritten; for units under "takenShips", the unit whose ID sits under
        /// the "returned" key is removed.
        /// </summary>
        public static void CheckReturnedUnits(ISFSObject data)
        {
            if (data.ContainsKey("returnedShips"))
            {
                ISFSObject returned = data.GetSFSObject("returnedShips");

                if (returned != null)
                {
                    ISFSArray given = returned.GetSFSArray("givenShips");
                    if (given != null)
                    {
                        foreach (SFSObject unit in given)
                        {
                            if (unit.ContainsKey("id"))
                            {
                                int unitID = unit.GetInt("id");
                                if (GameSettings.Instance.Player.PlayerUnits.ContainsKey(unitID))
                                {
                                    var u = GameSettings.Instance.Player.GetUnit(unitID);
                                    u.health = unit.GetInt("health");
                                    u.currentHealth = unit.GetInt("currentHealth");
                                    u.experience = unit.GetInt("experience");
                                    u.level = unit.GetInt("level");

                                    var status = (UnitStatus)Enum.Parse(typeof(UnitStatus), unit.GetUtfString("status"));
                                    u.status = status;
                                }
                            }
                        }
                    }

                    // Processed even when "givenShips" is missing.
                    var taken = returned.GetSFSArray("takenShips");

                    if (taken != null)
                    {
                        foreach (SFSObject unit in taken)
                        {
                            if (unit.ContainsKey("returned"))
                            {
                                int unitID = unit.GetInt("returned");
                                if (GameSettings.Instance.Player.PlayerUnits.ContainsKey(unitID))
                                {
                                    GameSettings.Instance.Player.RemoveUnit(unitID);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes false, so inventory counts are left alone and only inbox entries are added. The
        /// flag is set whenever the key exists, even for an empty array.
        /// </summary>
        public static void CheckGuildItems(ISFSObject data)
        {
            if (data.ContainsKey("guildItems"))
            {
                ISFSArray items = data.GetSFSArray("guildItems");

                foreach (SFSObject item in items)
                {
                    GuildItemReceivedHandler(item, false);
                }

                m_HasReceivedItems = true;
            }
        }

        /// <summary>
        /// With addItem true, the item count is added to the inventory. An inbox entry is appended
        /// in both cases. The item type is parsed before anything changes, so a bad "itemType"
        /// throws before the inventory or inbox is touched.
        /// </summary>
        public static void GuildItemReceivedHandler(ISFSObject data, bool addItem)
        {
            long id = data.GetLong("id");
            int itemCount = data.GetInt("itemCount");
            string senderName = data.GetUtfString("senderName");

            InventoryItemType itemType = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), data.GetUtfString("itemType"));
            if (addItem)
            {
                GameSettings.Instance.Player.PlayerInventory.AddItem(itemType, itemCount);
            }

            // The inbox list is created on first use so the Add below never runs on null.
            if (GameSettings.Instance.Player.PlayerInboxData == null)
            {
                GameSettings.Instance.Player.PlayerInboxData = new List<InboxData>();
            }

            GameSettings.Instance.Player.PlayerInboxData.Add(new InboxDataGuildItem(InboxDataWithOK.MessageTypes.GuildItem, senderName, itemType, id));
        }
    }
}
