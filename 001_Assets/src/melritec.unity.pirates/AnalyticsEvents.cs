/*
 * Gives the game's analytics events their string names and keeps a persistent "already happened"
 * flag for each one. Two enums, one for events and one for sub-events, are mapped to names by
 * dictionaries that the static constructor fills once, before any member is first used. EventName
 * and SubEventName look names up in those tables. OneTimeEventCall, EventCalled and DeleteEvent
 * use the event name as a PlayerPrefs key to set, test and clear the flag, so the flag survives
 * restarts. The class only supplies names and flags; sending events is left to its callers.
 */
namespace melritec.unity.pirates
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Stateless apart from the two lookup tables, which are written only in the static constructor
    /// and only read afterwards.
    /// </summary>
    public static class AnalyticsEvents
    {
        /// <summary>
        /// Event names, keyed by enum value, so the order of entries has no effect on lookups.
        /// These strings also serve as PlayerPrefs keys for the one-time flags.
        /// </summary>
        private static Dictionary<AnalyticsEventTypes, string> m_Events;
        /// <summary>
        /// Sub-event names, kept in a table separate from the events. The same string may therefore
        /// appear in both tables, as buy_collection_item does, without any clash.
        /// </summary>
        private static Dictionary<AnalyticsSubEventTypes, string> m_SubEvents;
        
        /// <summary>
        /// Uses the dictionary indexer, so an enum value with no entry throws KeyNotFoundException
        /// instead of returning null. Some names are format templates containing {0}, and they are
        /// returned unfilled.
        /// </summary>
        public static string EventName(AnalyticsEventTypes eventType)
        {
            return m_Events[eventType];
        }

        /// <summary>
        /// Works like EventName but on the sub-event table, with the same KeyNotFoundException for
        /// a missing value and the same unfilled {0} templates, such as buy_bonus_{0}.
        /// </summary>
        public static string SubEventName(AnalyticsSubEventTypes subEventType)
        {
            return m_SubEvents[subEventType];
        }

        /// <summary>
        /// Stores 1 under the event's name so that EventCalled reports true from then on, including
        /// after a restart, since PlayerPrefs persists. Calling it again only rewrites the same
        /// value. For template names the key is the raw template with its braces, so
        /// Tut{0}_select_ship is one key whatever number a caller would put in it.
        /// </summary>
        public static void OneTimeEventCall(AnalyticsEventTypes eventType)
        {
            PlayerPrefs.SetInt(EventName(eventType), 1);
        }

        /// <summary>
        /// Removes the flag key entirely, so a later EventCalled falls back to its default of 0 and
        /// returns false. Deleting a key that was never set does nothing visible here.
        /// </summary>
        public static void DeleteEvent(AnalyticsEventTypes eventType)
        {
            PlayerPrefs.DeleteKey(EventName(eventType));
        }

        /// <summary>
        /// Reports whether the one-time flag is set for this event. A missing key reads as 0 and
        /// gives false.
        /// </summary>
        public static bool EventCalled(AnalyticsEventTypes eventType)
        {
            // The check is strictly greater than zero: the 1 written by OneTimeEventCall gives
            // true, while a missing key, 0, or any negative value stored under that name by other
            // code gives false.
            return PlayerPrefs.GetInt(EventName(eventType), 0) > 0 ? true : false;
        }

        /// <summary>
        /// Runs once, before the first access to any member of the class. Dictionary.Add throws
        /// ArgumentException on a duplicate key. An exception here makes the whole class unusable
        /// for the rest of the run, surfacing as TypeInitializationException.
        /// </summary>
        static AnalyticsEvents()
        {
            // Built in a local and assigned to the field only at the end, so m_Events is set only
            // if every Add has succeeded.
            Dictionary<AnalyticsEventTypes, string> events = new Dictionary<AnalyticsEventTypes, string>();

            // Each declared value of AnalyticsEventTypes has one Add in this list. A new enum
            // member also needs its own line here, or EventName throws for it. Changing a string
            // changes the PlayerPrefs key as well, so a flag already stored under the old name is
            // no longer found.
            events.Add(AnalyticsEventTypes.PlayerConnectedFirstTime, "player_connected_first_time");
            events.Add(AnalyticsEventTypes.PlayerConnected, "player_connected");
            events.Add(AnalyticsEventTypes.InAppTry, "in_app_try");
            events.Add(AnalyticsEventTypes.InAppSuccess, "in_app_ok");
            events.Add(AnalyticsEventTypes.InAppError, "in_app_error");
            events.Add(AnalyticsEventTypes.UseCrystals, "use_crystals");
            events.Add(AnalyticsEventTypes.NewHeroLvl, "new_heroLvl");
            events.Add(AnalyticsEventTypes.PlayerGender, "player_gender");
            events.Add(AnalyticsEventTypes.NewPortLvl, "player_port_lvl");
            events.Add(AnalyticsEventTypes.GooglePlayLoginTry, "google_play_login_try");
            events.Add(AnalyticsEventTypes.GooglePlayLoginSuccess, "google_play_login_ok");
            events.Add(AnalyticsEventTypes.FacebookShare, "facebook_share");
            events.Add(AnalyticsEventTypes.FacebookInvite, "facebook_invite");
            events.Add(AnalyticsEventTypes.FacebookLike, "facebook_like");
            events.Add(AnalyticsEventTypes.FacebookLoginTry, "facebook_login_try");
            events.Add(AnalyticsEventTypes.FacebookLoginSuccess, "facebook_login_ok");
            events.Add(AnalyticsEventTypes.FacebookSendrum, "facebook_sendrum");
            events.Add(AnalyticsEventTypes.FacebookReceiveRum, "receive_rum_fromFriend");
            events.Add(AnalyticsEventTypes.VKLike, "vk_like");
            events.Add(AnalyticsEventTypes.OpenChat, "open_chat");
            events.Add(AnalyticsEventTypes.MutePlayerChat, "mute_player_chat");
            events.Add(AnalyticsEventTypes.SendMessageChat, "send_message_chat");
            events.Add(AnalyticsEventTypes.VisitPlayerChat, "visit_player_island_chat");
            events.Add(AnalyticsEventTypes.VisitPlayerScore, "visit_playerIsland_highscore");
            events.Add(AnalyticsEventTypes.VisitPlayerGuild, "visit_playerIsland_guild");
            events.Add(AnalyticsEventTypes.GuildCreate, "create_guild");
            events.Add(AnalyticsEventTypes.GuildJoin, "join_guild");
            events.Add(AnalyticsEventTypes.GuildRequestShip, "request_ship");
            events.Add(AnalyticsEventTypes.GuildReceiveShip, "recieve_ship");
            events.Add(AnalyticsEventTypes.GuildEditInfo, "edit_guildInfo");
            events.Add(AnalyticsEventTypes.GuildSelectFlag, "select_guildFlag");
            events.Add(AnalyticsEventTypes.GuildChangeFlag, "change_guildFlag");
            events.Add(AnalyticsEventTypes.SelectActiveSkill, "select_activeSkill");
            events.Add(AnalyticsEventTypes.DailyBonusSpinFree, "spin_daily_bonus_free");
            events.Add(AnalyticsEventTypes.TreasueShopButtonPlus, "open_TreasureShop_buttonPlus");
            events.Add(AnalyticsEventTypes.TreasueShopStarterPack, "open_TreasureShop_starterPack");
            events.Add(AnalyticsEventTypes.TreasueShopCrystalLack, "open_TreasureShop_crystal_lack");
            events.Add(AnalyticsEventTypes.TreasueShopFolder, "open_TreasureShop_ShopFolder");
            events.Add(AnalyticsEventTypes.TreasueShopClose, "close_TreasureShop");
            events.Add(AnalyticsEventTypes.TorunamentReward, "get_tournament_reward");
            events.Add(AnalyticsEventTypes.SellItem, "sell_item");
            events.Add(AnalyticsEventTypes.GatherCollection, "gather_collection");
            events.Add(AnalyticsEventTypes.CollectionBuyItem, "buy_collection_item");
            events.Add(AnalyticsEventTypes.OpenQuestWnd, "open_quest_wnd");
            events.Add(AnalyticsEventTypes.ClaimQuestReward, "claim_quest_reward");
            events.Add(AnalyticsEventTypes.TutorialStartIslandAttack, "Tut_start_IslandAttack");
            events.Add(AnalyticsEventTypes.TutorialFinishIslandAttack, "Tut_finish_islandAttack");
            events.Add(AnalyticsEventTypes.TutorialOpenShipShop, "Tut_open_ship_shop");
            events.Add(AnalyticsEventTypes.TutorialBuildShip, "Tut_build_ship");
            events.Add(AnalyticsEventTypes.TutorialStartSingleBattle, "Tut_start_singleBattle");
            events.Add(AnalyticsEventTypes.TutorialArrangeShip2, "Tut_arrange_ship2");
            events.Add(AnalyticsEventTypes.TutorialAutoBattleOn, "Tut_autoBattle_on");
            events.Add(AnalyticsEventTypes.TutorialFinishSingleBattle, "Tut_finish_singleBattle");
            events.Add(AnalyticsEventTypes.TutorialOpenShipUpgrade, "Tut_openShipShopRepair");
            events.Add(AnalyticsEventTypes.TutorialRepairShip, "Tut_repair_ship");
            events.Add(AnalyticsEventTypes.TutorialUpgradeShipHull, "Tut_upgrade_shiphull");
            events.Add(AnalyticsEventTypes.TutorialBuildRumFactory, "Tut_build_rumFactory");
            events.Add(AnalyticsEventTypes.TutorialRenameIsland, "Tut_renameIsland");
            // TutorialRestartEvents is a plain name with no placeholder, unlike the Tut{0} group
            // below.
            events.Add(AnalyticsEventTypes.TutorialRestartEvents, "Restart_Tutorial");
            events.Add(AnalyticsEventTypes.BattleStart, "battle_start");
            events.Add(AnalyticsEventTypes.BattleLost, "battle_loose");
            events.Add(AnalyticsEventTypes.BattleWin, "battle_win");
            events.Add(AnalyticsEventTypes.BattleEscaped, "battle_escaped");
            events.Add(AnalyticsEventTypes.BattleDisconnect, "battle_disconnect");
            events.Add(AnalyticsEventTypes.BattleLoadSave, "battle_load_save");
            events.Add(AnalyticsEventTypes.BattlePvPSearch, "battle_change_enemy");
            events.Add(AnalyticsEventTypes.AutoBattleOn, "battle_autoBattle_on");
            events.Add(AnalyticsEventTypes.AdVideoOpen, "open_ads_window");
            events.Add(AnalyticsEventTypes.TrialPayOfferOpen, "open_trialpay_offer");
            events.Add(AnalyticsEventTypes.AdShowResultScreenTry, "show_advertising_result_screen_try");
            events.Add(AnalyticsEventTypes.AdShowShipShopTry, "show_advertising_ship_shop_try");
            events.Add(AnalyticsEventTypes.AdShowShipUpgradeTry, "show_advertising_ship_upgrade_try");
            events.Add(AnalyticsEventTypes.AdShowDockTry, "show_advertising_dock_try");
            events.Add(AnalyticsEventTypes.AdShowSuccess, "show_advertising_ok");

            // The names from here on contain no placeholders until the tutorial templates that
            // follow.
            events.Add(AnalyticsEventTypes.RewardedVideoShowTry, "show_rewarded_video_try");
            events.Add(AnalyticsEventTypes.RewardedVideoShowSuccess, "show_rewarded_video_ok");
            events.Add(AnalyticsEventTypes.RewardedVideoOpenFromShop, "open_rewarded_video_shop");
            events.Add(AnalyticsEventTypes.RewardedVideoOpenFromChest, "open_rewarded_video_chest");
            // These eight names are string.Format templates. For example,
            // string.Format("Tut{0}_select_ship", 2) yields "Tut2_select_ship". Nothing in this
            // class fills the placeholder, so callers get the template as written.
            events.Add(AnalyticsEventTypes.TutorialSelectShip, "Tut{0}_select_ship");
            events.Add(AnalyticsEventTypes.TutorialMoveShip, "Tut{0}_move_ship");
            events.Add(AnalyticsEventTypes.TutorialAttackShip, "Tut{0}_attack_ship");
            events.Add(AnalyticsEventTypes.TutorialSelectShip2, "Tut{0}_select_ship2");
            events.Add(AnalyticsEventTypes.TutorialMoveShip2, "Tut{0}_move_ship2");
            events.Add(AnalyticsEventTypes.TutorialAttackShip2, "Tut{0}_attack_ship2");
            events.Add(AnalyticsEventTypes.TutorialDestroyPort, "Tut{0}_destroy_port");
            events.Add(AnalyticsEventTypes.TutorialDestroyShipyard, "Tut{0}_destroy_shipyard");

            // Published only after all event entries are in place.
            m_Events = events;

            // Filled the same way as the event table: into a local, then assigned once at the end.
            Dictionary<AnalyticsSubEventTypes, string> subEvents = new Dictionary<AnalyticsSubEventTypes, string>();

            // The Add order here does not follow the enum order (Mobile comes before WiFi), which
            // is harmless because lookups are by key.
            subEvents.Add(AnalyticsSubEventTypes.ConnectionTypeMobile, "player_connect_mobile");
            subEvents.Add(AnalyticsSubEventTypes.ConnectionTypeWiFi, "player_connect_WIFI");
            subEvents.Add(AnalyticsSubEventTypes.MarketTypeGoogle, "googleplay_market");
            subEvents.Add(AnalyticsSubEventTypes.MarketTypeAppStore, "appstore_market");
            subEvents.Add(AnalyticsSubEventTypes.MaleGender, "male");
            subEvents.Add(AnalyticsSubEventTypes.FemaleGender, "female");
            subEvents.Add(AnalyticsSubEventTypes.SocialActionFromResultScreen, "social_action_result_screen");
            subEvents.Add(AnalyticsSubEventTypes.SocialActionFromLvlUp, "social_action_lvl_up");
            subEvents.Add(AnalyticsSubEventTypes.SocialActionFromSettings, "social_action_settings");
            subEvents.Add(AnalyticsSubEventTypes.OpenChatGlobal, "chat_tab_global");
            subEvents.Add(AnalyticsSubEventTypes.OpenChatGuild, "chat_tab_guild");
            subEvents.Add(AnalyticsSubEventTypes.OpenChatFriends, "chat_tab_friends");
            subEvents.Add(AnalyticsSubEventTypes.SpinAgainDailyReward, "spin_again_dailyBonus");
            subEvents.Add(AnalyticsSubEventTypes.RenameHero, "rename_hero");
            subEvents.Add(AnalyticsSubEventTypes.BuyShield, "buy_shield");
            subEvents.Add(AnalyticsSubEventTypes.HeroItemBuy, "buy_HeroItem");
            // Same string as the CollectionBuyItem event. The two enums and tables are separate,
            // so both lookups succeed and return identical text.
            subEvents.Add(AnalyticsSubEventTypes.CollectionBuyItem, "buy_collection_item");
            subEvents.Add(AnalyticsSubEventTypes.BuyDecoration, "buy_decoration");
            subEvents.Add(AnalyticsSubEventTypes.BuyShipDecal, "buy_ship_decal");
            subEvents.Add(AnalyticsSubEventTypes.BuilderUpgrade, "upgrade_buildersHut");
            subEvents.Add(AnalyticsSubEventTypes.UpgradeRepairDock, "upgrade_repairDock");
            // A {0} template. string.Format("buy_bonus_{0}", x) substitutes x, and SubEventName
            // itself returns the braces unchanged.
            subEvents.Add(AnalyticsSubEventTypes.BuyBonus, "buy_bonus_{0}");
            subEvents.Add(AnalyticsSubEventTypes.FillGold, "fill_gold");
            subEvents.Add(AnalyticsSubEventTypes.FillRum, "fill_rum");
            subEvents.Add(AnalyticsSubEventTypes.BuilderRelease, "release_builder");
            subEvents.Add(AnalyticsSubEventTypes.ShipRepairBuyGold, "buy_gold_repair_ship");
            // Another unfilled {0} template, as are the two building entries that follow.
            subEvents.Add(AnalyticsSubEventTypes.ShipRepairSpeedUp, "speedUp_repair_ship_{0}");
            subEvents.Add(AnalyticsSubEventTypes.ShipRepairAll, "repairAll_ships");
            subEvents.Add(AnalyticsSubEventTypes.RepairDefenceShips, "repairDefenceShips");
            subEvents.Add(AnalyticsSubEventTypes.ShipConstructionBuyGold, "buy_gold_ship_construction");
            subEvents.Add(AnalyticsSubEventTypes.ShipConstructionBuyItem, "buy_item_ship_construction");
            subEvents.Add(AnalyticsSubEventTypes.ShipConstructionBuyGoldAndItem, "buy_goldAndItem_construction");
            subEvents.Add(AnalyticsSubEventTypes.ShipConstructionSpeedUp, "speedUp_ship_construction");
            subEvents.Add(AnalyticsSubEventTypes.BuildingConstructionBuyResource, "buy_resource_building_construction");
            subEvents.Add(AnalyticsSubEventTypes.BuildingUpgradeBuyGold, "buy_gold_building_upgrade_{0}");
            subEvents.Add(AnalyticsSubEventTypes.BuildingConstructionSpeedUp, "speedUp_buildings_construction_{0}");
            subEvents.Add(AnalyticsSubEventTypes.RumBuyToBattle, "buy_rum_toBattle");
            subEvents.Add(AnalyticsSubEventTypes.RumBuyChangeEnemy, "buy_rum_change_enemy");
            subEvents.Add(AnalyticsSubEventTypes.BuyTimePvP, "buy_time_pvpBattle");
            subEvents.Add(AnalyticsSubEventTypes.BuyTimeSingle, "buy_time_single");
            subEvents.Add(AnalyticsSubEventTypes.BuyTimeBonus, "buy_time_bonus");
            subEvents.Add(AnalyticsSubEventTypes.BuyTimeBoss, "buy_time_boss");
            subEvents.Add(AnalyticsSubEventTypes.HeroItemBuyGold, "buy_HeroItem_gold");
            subEvents.Add(AnalyticsSubEventTypes.SkillUpgradeBuyGold, "buy_gold_pSkillUpgrade");
            subEvents.Add(AnalyticsSubEventTypes.SkillUpgradeSpeedUp, "speedUp_pSkillUpgrade");
            subEvents.Add(AnalyticsSubEventTypes.GuildRename, "rename_guild");
            subEvents.Add(AnalyticsSubEventTypes.BattleTypePvP, "PvP");
            subEvents.Add(AnalyticsSubEventTypes.BattleTypeOnlinePvP, "online_PvP");
            subEvents.Add(AnalyticsSubEventTypes.BattleTypePvE, "PvE");
            subEvents.Add(AnalyticsSubEventTypes.BattleTypeRevege, "revenge");
            subEvents.Add(AnalyticsSubEventTypes.MissionTypeSingle, "mission_single");
            subEvents.Add(AnalyticsSubEventTypes.MissionTypeBoss, "mission_boss");
            subEvents.Add(AnalyticsSubEventTypes.MissionTypeBonus, "mission_bonus");
            subEvents.Add(AnalyticsSubEventTypes.BuyTime, "buy_time");

            // From this point both tables are complete, and every declared value of
            // AnalyticsSubEventTypes has an entry.
            m_SubEvents = subEvents;
        }

        /// <summary>
        /// Event kinds that double as keys for the name table and, through their names, for the
        /// PlayerPrefs flags. Values are implicit, counting from 0 in declaration order. Because
        /// the table is keyed by value, the declaration order here does not have to match the Add
        /// order.
        /// </summary>
        public enum AnalyticsEventTypes
        {
            /// <summary>
            /// Adding a member here without a matching Add in the static constructor makes
            /// EventName, OneTimeEventCall, DeleteEvent and EventCalled throw KeyNotFoundException
            /// for it.
            /// </summary>
            PlayerConnectedFirstTime,
            PlayerConnected,
            InAppTry,               
            InAppSuccess,
            InAppError,
            UseCrystals,
            NewHeroLvl,
            PlayerGender,
            NewPortLvl,
            GooglePlayLoginTry,
            GooglePlayLoginSuccess,
            FacebookShare,
            FacebookInvite,
            FacebookLike,
            FacebookLoginTry,
            FacebookLoginSuccess,
            FacebookSendrum,
            FacebookReceiveRum,
            VKLike,
            OpenChat,
            MutePlayerChat,
            SendMessageChat,
            VisitPlayerChat,
            VisitPlayerScore,
            VisitPlayerGuild,
            GuildCreate,
            GuildJoin,
            GuildRequestShip,
            GuildReceiveShip,
            GuildEditInfo,
            GuildSelectFlag,
            GuildChangeFlag,
            SelectActiveSkill,
            DailyBonusSpinFree,
            TreasueShopButtonPlus,
            TreasueShopStarterPack,
            TreasueShopCrystalLack,
            TreasueShopFolder,
            TreasueShopClose,
            TorunamentReward,
            SellItem,
            GatherCollection,
            CollectionBuyItem,
            OpenQuestWnd,
            ClaimQuestReward,
            /// <summary>
            /// The tutorial members are spread across this enum in an order unlike their Add order,
            /// and the templated Tut{0} entries sit among the plain ones.
            /// </summary>
            TutorialStartIslandAttack,
            TutorialSelectShip,
            TutorialMoveShip,
            TutorialAttackShip,
            TutorialSelectShip2,
            TutorialMoveShip2,
            TutorialAttackShip2,
            TutorialDestroyPort,
            TutorialDestroyShipyard,
            TutorialAutoBattleOn,
            TutorialFinishIslandAttack,
            TutorialOpenShipShop,
            TutorialBuildShip,
            TutorialStartSingleBattle,
            TutorialArrangeShip2,
            TutorialFinishSingleBattle,
            TutorialOpenShipUpgrade,
            TutorialRepairShip,
            TutorialUpgradeShipHull,
            TutorialBuildRumFactory,
            TutorialRenameIsland,
            TutorialRestartEvents,
            BattleStart,
            BattleLost,
            BattleWin,
            BattleEscaped,
            BattleDisconnect,
            BattleLoadSave,
            BattlePvPSearch,
            AutoBattleOn,
            AdShowResultScreenTry,
            AdShowSuccess,
            AdVideoOpen,
            TrialPayOfferOpen,
            RewardedVideoShowTry,
            RewardedVideoShowSuccess,
            RewardedVideoOpenFromShop,
            RewardedVideoOpenFromChest,
            AdShowShipShopTry,
            AdShowShipUpgradeTry,
            AdShowDockTry
        }

        /// <summary>
        /// Sub-event kinds, resolved only through SubEventName. No flag methods take these values,
        /// so they never become PlayerPrefs keys in this class.
        /// </summary>
        public enum AnalyticsSubEventTypes
        {
            /// <summary>
            /// Values count from 0 in this order. As with the event enum, every member needs an Add
            /// in the static constructor, or SubEventName throws for it.
            /// </summary>
            ConnectionTypeWiFi,
            ConnectionTypeMobile,
            MarketTypeGoogle,
            MarketTypeAppStore,
            MaleGender,
            FemaleGender,
            SocialActionFromResultScreen,
            SocialActionFromLvlUp,
            SocialActionFromSettings,
            OpenChatGlobal,
            OpenChatGuild,
            OpenChatFriends,
            SpinAgainDailyReward,
            RenameHero,
            BuyShield,
            HeroItemBuy,
            CollectionBuyItem,
            BuyDecoration,
            BuyShipDecal,
            BuilderUpgrade,
            UpgradeRepairDock,
            BuyBonus,
            FillGold,
            FillRum,
            BuilderRelease,
            ShipRepairBuyGold,
            ShipRepairSpeedUp,
            ShipRepairAll,
            RepairDefenceShips,
            ShipConstructionBuyGold,
            ShipConstructionBuyItem,
            ShipConstructionBuyGoldAndItem,
            ShipConstructionSpeedUp,
            BuildingConstructionBuyResource,
            BuildingUpgradeBuyGold,
            BuildingConstructionSpeedUp,
            RumBuyToBattle,
            RumBuyChangeEnemy,
            BuyTimePvP,
            BuyTimeSingle,
            BuyTimeBonus,
            BuyTimeBoss,
            HeroItemBuyGold,
            SkillUpgradeBuyGold,
            SkillUpgradeSpeedUp,
            GuildRename,
            BattleTypePvP,
            BattleTypeOnlinePvP,
            BattleTypePvE,
            BattleTypeRevege,
            MissionTypeSingle,
            MissionTypeBoss,
            MissionTypeBonus,
            BuyTime
        }
    }
}
