/*
 * Boots a persistent game session: it creates the player object, requests the full player snapshot
 * from the server, loads the static game tables and the player's own state from that snapshot, and
 * then opens the scene the player should continue in. Awake installs the single instance. Start
 * either runs Init or first shows a one-time low-memory notice whose OK button runs Init. Init
 * builds the PlayerData, whose receiver calls DataInitHandler, which requests the full data with
 * FullPlayerDataRecived as the callback. If the server reports the player is under attack, that
 * handler shows a notice and re-requests after a delay instead of loading.
 */
using Facebook.Unity;
using melritec.pirates.island.dailyreward.timelogin;
using melritec.unity.advertising;
using melritec.unity.analytics;
using melritec.unity.billing;
using melritec.unity.gameservices;
using melritec.unity.pirates;
using melritec.unity.pirates.activeSkills;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Bonuses;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.ui.island.playerInventory;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.wheelOgFortune;
using Firebase.Analytics;
using melritec.unity;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
	public class GameSettings:MonoBehaviour
	{
        /// <summary>
        /// Set in Awake; the rest of the shown code reaches the player through it, so Init must run
        /// after Awake.
        /// </summary>
        public static GameSettings Instance;
		public static bool GameIsRunning=true;

        /// <summary>
        /// Becomes true only after FullPlayerDataRecived has loaded every table and the player
        /// state and handed the time manager its callback; it is never reset here.
        /// </summary>
        public static bool isInit;

        public GameObject TrialPayPrefab;


        /// <summary>
        /// Static, so it outlives any one GameSettings instance; it is set once on the first full
        /// data load and not read elsewhere in this class.
        /// </summary>
        private static bool m_PlayerInit=false ;
        /// <summary>
        /// Static, so Facebook, analytics and the other one-time initializers run once per process
        /// even if the object is recreated.
        /// </summary>
        private static bool m_OneTimeInitializationFinished = false;
        /// <summary>
        /// Created fresh by each InitPlayer call; null until Init runs, which also makes OnDestroy
        /// skip disconnecting.
        /// </summary>
        private playerData.PlayerData m_Player;
        public playerData.PlayerData Player
        {
            get
            {
                return m_Player;
            }
        }

        //when attack
        public int WhenAttackReloginTime = 25;
        //when observ
        public int WhenObservReloginTime = 25;


        /// <summary>
        /// Keeps the newest instance: an existing one has its component destroyed, this one takes
        /// its place and survives scene loads, which matters because FullPlayerDataRecived ends by
        /// loading another scene.
        /// </summary>
        void Awake()
        {
            if (Instance != null)
            {
                Destroy(Instance);
            }

            Instance = this;
            DontDestroyOnLoad(this);
        }
                
        /// <summary>
        /// Devices reporting 512 MB or less see the warning only once, because
        /// ShowLowSystemMemoryWindow sets the "lmshow" flag; on those first runs Init waits until
        /// OK is pressed.
        /// </summary>
        void Start()
        {
            if (SystemInfo.systemMemorySize <= 512 && PlayerPrefs.GetInt("lmshow", 0)==0)
            {
                ShowLowSystemMemoryWindow();
            }
            else 
            {
                Init();
            }
        }

        /// <summary>
        /// Order matters: InitPlayer must come before the register request because Instance.Player
        /// returns the field that InitPlayer fills.
        /// </summary>
        private void Init()
        {
            if (LoadProgressBar.Instance != null)
            {
                LoadProgressBar.Instance.StartAnimation();
            }

            ProceedOneTimeInitializations();

            // The device ID is the player identity for both PlayerData and the register request
            // below.
            InitPlayer(GameServiceManager.DeviceID());

            //in case for server failure register up on each start\return
            Instance.Player.RequestRegisterPlayerID(null,GameServiceManager.DeviceID());
        }

        /// <summary>
        /// The receiver's OnDataInit is the hook that starts the full data request, so nothing is
        /// requested from the server until the receiver reports ready.
        /// </summary>
        private void InitPlayer(string deviceID)
        {
            Log.Info("YOUR ID: " + deviceID);
            m_Player = new playerData.PlayerData(deviceID, new playerData.SFSPlayerData());

            m_Player.Reciver.OnDataInit = DataInitHandler;
        }

        void ProceedOneTimeInitializations()
        {
            if (!m_OneTimeInitializationFinished)
            {
                FacebookUtils.Init(OnFBInitComplete);

                melritec.unity.analytics.Analytics.InitializeTracker<FirebaseAnalytics>();

                InitAppsflyer();

                m_OneTimeInitializationFinished = true;
            }
        }

        /// <summary>
        /// Called by the player's receiver once its data layer is ready; it starts the first full
        /// data request.
        /// </summary>
        private void DataInitHandler()
        {
            TryConnect();
        }

        /// <summary>
        /// Parses the full server snapshot in fixed stages: static game tables, then player level
        /// tables and other feature tables, then the player's own account, ships, buildings, items
        /// and social data, then service connections, and finally the scene choice. Every table is
        /// optional and skipped when absent, except account data. Only UnityException is caught, so
        /// a missing account block is logged and the method stops before any scene is loaded.
        /// </summary>
        private void FullPlayerDataRecived(ISFSObject data)
        {
            try
            {
                // Clears any notice left from an earlier attempt, such as the under-attack window
                // shown by a previous call.
                InformationWindowsManager.Instance.DisableAllWindows();

                {
                    // When the player is under attack, no data is loaded; the method shows a
                    // notice and schedules another full request, so this handler runs again until
                    // the flag is gone.
                    if (data.ContainsKey("PlayerOnAttack") == true)
                    {
                        // A true flag comes with "leftSeconds", which drives the countdown in the
                        // window; the retry still uses the fixed WhenAttackReloginTime delay, not
                        // that countdown.
                        if (data.GetBool("PlayerOnAttack") == true)
                        {
                            int seconds = data.GetInt("leftSeconds");
                            InformationWindowsManager.Instance.ShowInfoWindowWithTimer(LocalizationManager.GetText("PlayerOnAttackTitle"),
                                LocalizationManager.GetText("PlayerOnAttackDescription"),
                                seconds,null,null);
                            TryConnect(WhenAttackReloginTime);
                        }
                        else
                        {
                            InformationWindowsManager.Instance.ShowInfoWindow(LocalizationManager.GetText("PlayerOnAttackTitle"),
                                LocalizationManager.GetText("PlayerOnAttackDescription"));
                            TryConnect(WhenObservReloginTime);
                        }
                        Log.Info("Player On Attack!");
                            return;
                    }
                    // Получение базовой информации об игре
                    ISFSArray crystall_packs_data = data.GetSFSArray("info_crystal_packs");
                    // Each table lookup yields null when the key is absent, and the null checks
                    // below then skip that table.
                    ISFSArray resources_data = data.GetSFSArray("info_resources");
                    ISFSArray convert_currency_data = data.GetSFSArray("info_convert_currency");
                    ISFSArray convert_time_data = data.GetSFSArray("info_convert_time");
                    ISFSObject tutorial_data = data.GetSFSObject("info_tutorial");
                    ISFSArray ships_data = data.GetSFSArray("info_ships");
                    ISFSArray ship_upgrade_data = data.GetSFSArray("info_ships_upgrades");
                    ISFSArray ship_customize_data = data.GetSFSArray("info_ships_customize");
                    ISFSArray structures_data = data.GetSFSArray("info_structures");
                    ISFSObject structure_upgrades_data = data.GetSFSObject("info_structures_upgrades");
                    ISFSArray hero_params_data = data.GetSFSArray("info_hero_params");
                    ISFSArray passive_skills_params_data = data.GetSFSArray("info_passive_skills");
                    ISFSArray active_skills_params_data = data.GetSFSArray("info_active_skills");
                    ISFSArray inventory_items_info = data.GetSFSArray("info_inventory_items");
                    ISFSArray equipment_items_info = data.GetSFSArray("info_equipment_items");
                    ISFSArray collections_data = data.GetSFSArray("info_collections_data");
                    ISFSArray single_missions = data.GetSFSArray("info_single_missions");
                    ISFSArray bonus_missions = data.GetSFSArray("info_bonus_missions");
                    ISFSArray boss_missions = data.GetSFSArray("info_boss_missions");
                    ISFSArray ranks_data = data.GetSFSArray("info_ranks");
                    ISFSArray shields_data = data.GetSFSArray("info_shields");
                    ISFSArray achievement_data = data.GetSFSArray("info_achivement");
                    ISFSArray mission_time_data = data.GetSFSArray("info_mission_time");
                    ISFSArray bonus_time_data = data.GetSFSArray("info_bonuses");

                    // Player Level data
                    ISFSArray ship_level_data = data.GetSFSArray("info_ship_level");
                    ISFSArray hero_level_data = data.GetSFSArray("info_hero_level");
                    // Daily reward data
                    ISFSArray daily_reward_data = data.GetSFSArray("info_daily_reward");
                    ISFSArray daily_additional_reward_data = data.GetSFSArray("info_daily_additional_reward");
                    ISFSArray time_up_data = data.GetSFSArray("info_time_up");
                    // Game League data
                    ISFSArray league_data = data.GetSFSArray("info_league");
                    ISFSArray league_reward_data = data.GetSFSArray("info_league_reward");
                    ISFSArray guid_icon_costumize = data.GetSFSArray("info_guild_customize");
                    //game tournaments data
                    ISFSArray tournament_data = data.GetSFSArray("info_tournaments");
                    ISFSArray tournament_reward_data = data.GetSFSArray("info_tournaments_reward");

                    //Advertising data
                    ISFSArray show_ad_data = data.GetSFSArray("info_show_ad");

                    //Quests Data
                    ISFSObject quests_info_data = data.GetSFSObject("info_quests");

                    //GuildBonusesData
                    ISFSArray guild_bonuses_data = data.GetSFSArray("info_guild_bonuses");
                    ISFSArray guild_contribution_data = data.GetSFSArray("info_guild_contributions");
                    //monthly login data
                    ISFSArray monthly_reward_info = data.GetSFSArray("info_monthly_login");
                    //time login data
                    ISFSArray time_login_data = data.GetSFSArray("info_time_login");
                    ISFSArray time_login_reward_data = data.GetSFSArray("info_time_login_reward");
                    //battle versions
                    ISFSArray versions_data = data.GetSFSArray("info_versions");


                    #region BASICINFOREGION
                    // Заполнение данных о игре
                    if (crystall_packs_data != null)
                    {
                        CrystallPacksData.SetCrystallPacksData(crystall_packs_data);
                    }
                    if (resources_data != null)
                    {
                        DataTableResources.SetData(resources_data);
                    }
                    if (convert_currency_data != null)
                    {
                        CurrencyConverter.SetCurrencyConvertData(convert_currency_data);
                    }
                    if (convert_time_data != null)
                    {
                        CurrencyConverter.SetTimeConvertData(convert_time_data);
                    }
                    if (tutorial_data != null)
                    {
                        TutorialManager.SetTutorialType(tutorial_data);
                    }
                    if (ships_data != null)
                    {
                        ShipBuilder.SetShipsData(ships_data);
                    }
                    if (ship_upgrade_data != null)
                    {
                        ShipUpgrater.SetShipUpgradesData(ship_upgrade_data);
                    }
                    if (ship_customize_data != null)
                    {
                        ShipCustomizer.SetInfoCustomizeData(ship_customize_data);
                    }
                    if (structures_data != null)
                    {
                        StructuresBuildData.SetBuildStructureData(structures_data);
                    }
                    if (structure_upgrades_data != null)
                    {
                        IslandBuilding.SetStructuresUpgradesData(structure_upgrades_data);
                    }
                    if (hero_params_data != null)
                    {
                        CharacterData.SetHeroParams(hero_params_data);
                    }
                    if (passive_skills_params_data != null)
                    {
                        CharacterData.SetPassiveSkillsParams(passive_skills_params_data);
                    }
                    if (active_skills_params_data != null)
                    {
                        ActiveSkillsData.SetActiveSkillParams(active_skills_params_data);
                    }
                    // The inventory is built only when both item tables arrived; player_items
                    // below are added to this inventory, so this has to happen first.
                    if (inventory_items_info != null && equipment_items_info!=null)
                    {
                        m_Player.PlayerInventory = new Inventory(inventory_items_info, equipment_items_info);
                    }
                    if (collections_data != null)
                    {
                        UIInventoryCollectionsView.SetCollections(collections_data);
                    }
                    if (single_missions != null)
                    {
                        RegionData.SetSingleMissionsInfo(single_missions);
                    }
                    if (bonus_missions != null)
                    {
                        RegionData.SetBonusMissionsInfo(bonus_missions);
                    }
                    if (boss_missions != null)
                    {
                        RegionData.SetBossMissionsInfo(boss_missions);
                    }
                    if (ranks_data != null)
                    {
                        Ranks.SetRanks(ranks_data);
                    }
                    if (shields_data != null)
                    {
                        ShieldsData.SetShieldData(shields_data);
                    }
                    if (achievement_data != null)
                    {
                        AchivementData.SetAchivementsData(achievement_data);
                    }
                    if (mission_time_data != null)
                    {
                        Mission.SetMissionsTimeData(mission_time_data);
                    }
                    if (bonus_time_data != null)
                    {
                        BonusManager.SetBonusCosts(bonus_time_data);
                    }

                    #endregion

                    #region PLAYERLEVELAREA
                    // Получение данных об уровнях и заполнение таблицы
                    if (ship_level_data != null)
                    {
                        PlayerTables.SetShipInfo(ship_level_data);
                    }
                    if (hero_level_data != null)
                    {
                        PlayerTables.SetHeroInfo(hero_level_data);
                    }
                    #endregion

                    // Получение данных о ежедневной награде
                    #region DAILYREWARDREGION
                    if (daily_reward_data != null)
                        WheelOfFortuneController.SetDailyRewardData(daily_reward_data);

                    if (daily_additional_reward_data != null)
                        WheelOfFortuneController.SetAdditionalDailyRewardData(daily_additional_reward_data);

                    if (time_up_data != null)
                        UITimerInfoBuyTime.SetTimeUpData(time_up_data);
                    #endregion

                    #region GAMELEAGUEREGION
                    // League data is set only when both the league and league reward tables are
                    // present.
                    if (league_data != null && league_reward_data != null)
                        LeagueData.SetLegueData(league_data, league_reward_data);
                    #endregion

                    #region GUILDREGION

                    if (guid_icon_costumize != null)
                        GuildIconCostumizer.SetInfoCustomizeData(guid_icon_costumize);

                    #endregion

                    #region TOURNAMENTREGION

                    // Only the tournament table is checked; the reward table is passed as
                    // received, which may be null.
                    if (tournament_data != null)
                        TournamentData.SetTournamentData(tournament_data, tournament_reward_data);

                    #endregion

                    #region ADVERTISING

                    // The ad settings are filtered by the current language, which is cast to the
                    // Languages enum.
                    if (show_ad_data != null)
                        AdvertisingManager.Instance.SetData(show_ad_data,(LocalizationManager.Languages)LocalizationManager.CurrentLanguage);

                    #endregion

                    // задания
                    #region QUESTS
                    if (quests_info_data != null)
                        m_Player.PlayerQuests.PlayerQuestsController.SetData(quests_info_data);

                    #endregion

                    //Guild bonuses Data
                    #region GUILDBONUSESDATA
                    if (guild_bonuses_data != null)
                        GuildBonusesData.SetGuildBonusesData(guild_bonuses_data);

                    if (guild_contribution_data != null)
                        GuildBonusesData.SetContributionData(guild_contribution_data);

                    #endregion

                    //monthly login data
                    #region MONTHLYLOGINDATA

                    if (monthly_reward_info != null)
                        DataTableMonthyReward.SetData(monthly_reward_info);

                    #endregion

                    #region TIMELOGINDATA

                    if (time_login_data != null)
                    {
                        TimeLoginManager.SetTimeLoginData(time_login_data);
                    }
                    if (time_login_reward_data != null)
                    {
                        TimeLoginManager.SetTimeLoginRewardData(time_login_reward_data);
                    }

                    #endregion

                    //versions data
                    #region VERSIONSDATA

                    if (versions_data != null)
                    VersionsData.SetData(versions_data);

                    #endregion

                    #region Player Inventory Loading

                    // Инфмация об аккаунте
                    ISFSObject account_data = data.GetSFSObject("account_data");
                    // Account data is the one required block: it builds the character, resources
                    // and resource limits that later steps use, such as SetEquipmentItems on the
                    // character.
                    if (account_data != null)
                    {
                        m_Player.PlayerCharacter = new melritec.unity.pirates.playerData.CharacterData(account_data,false);
                        m_Player.PlayerResources = new Resources(account_data);
                        m_Player.MaxPlayerResourcesAmount = new MaxResourcesAmount(account_data);
                    }
                    else
                    {
                        // Thrown so the catch at the end logs it; loading stops with no scene
                        // change.
                        throw new UnityException("Error getting account data");
                    }

                    // Инфмация о кораблях
                    ISFSArray ships_array = data.GetSFSArray("ships");
                    // Each ship's name is marked as taken in ShipNames before the unit is added to
                    // the player.
                    foreach (ISFSObject ship in ships_array)
                    {
                        string name = ship.GetUtfString("shipName");
                        ShipNames.BusyNames.Add(name);
                        m_Player.AddUnit(new UnitData(ship),true,false);
                    }

                    //кастомизация корабля
                    ISFSArray customize = data.GetSFSArray("ships_customize");
                    if(customize!=null)
                        ShipCustomizer.SetPlayerCustomizeData(customize);

                    // Информация о крепости(зданиях)
                    ISFSArray structures_array = data.GetSFSArray("structures");
                    foreach (ISFSObject buildingData in structures_array)
                    {
                        // Buildings are keyed by their "id"; a repeated id would make the
                        // dictionary Add throw.
                        m_Player.PlayerBuildings.Add(buildingData.GetInt("id"), new BuildingData(buildingData));
                    }

                    //инвентарь
                    ISFSArray playerItems = data.GetSFSArray("player_items");
                    if(playerItems!=null)
                        m_Player.PlayerInventory.AddItems(playerItems);

                    //установленнные предметы героя
                    ISFSArray heroEquippedItems = data.GetSFSArray("equipped_hero_items");
                    if (heroEquippedItems != null)
                        m_Player.PlayerCharacter.SetEquipmentItems( heroEquippedItems);

                    //Полученные награды за миссии
                    ISFSObject regionData = data.GetSFSObject("player_region_data");
                    if (regionData != null)
                    {
                        m_Player.PlayerMissionsData = new RegionData(regionData);
                    }

                    //data guild
                    ISFSObject guildData = data.GetSFSObject("player_guild");
                    if(guildData!=null)
                    {
                        // The guild record is read from the nested "guildData" object, while the
                        // returned-unit and guild-item checks read the outer object.
                        m_Player.PlayerGuild = new ScoreDataGuild(guildData.GetSFSObject("guildData"));
                        GuildIconCostumizer.SetItemBought(m_Player.PlayerGuild.IconData);
                        ScoreDataGuild.CheckReturnedUnits(guildData);
                        ScoreDataGuild.CheckGuildItems(guildData);
                    }

                    //data reports
                    ISFSArray battleReports = data.GetSFSArray("player_reports");
                    // Reports replace any earlier list, and the unvisited counter is reset before
                    // the ReportData objects are created; the list is then reversed, so the last
                    // report in the server array comes first.
                    if(battleReports!=null)
                    {
                        ReportData.IsUnvisitedReports = 0;
                        m_Player.PlayerReportData = new List<ReportData>();
                        foreach (ISFSObject report in battleReports)
                        {
                            m_Player.PlayerReportData.Add(new ReportData(report));
                        }
                        m_Player.PlayerReportData.Reverse();
                    }

                    //achivement progress data
                    ISFSArray achivementData = data.GetSFSArray("player_achivemtnts");
                    if(achivementData!=null)
                    {
                        AchivementData.SetPlayerAchivementsData(achivementData);
                    }

                    //tournaments reward data
                    ISFSArray tournaments_r_data = data.GetSFSArray("player_tournaments_reward");
                    if(tournaments_r_data!=null)
                    {
                        TournamentData.SetTournamentReward(tournaments_r_data);
                    }

                    //player quests data
                    ISFSArray quests_info = data.GetSFSArray("player_quests");
                    if(quests_info!=null)
                    {
                        m_Player.PlayerQuests.PlayerQuestsController.SetProgress(quests_info);
                    }

                    //player friends data
                    ISFSArray player_friends = data.GetSFSArray("player_friends");
                    if(player_friends!=null)
                    {
                        FriendsManager.SetFriendsData(player_friends);
                    }

                    //player friends invites data
                    ISFSArray player_friends_invites = data.GetSFSArray("player_friends_invites");
                    if (player_friends_invites != null)
                    {
                        FriendsManager.SetFriendInvitesData(player_friends_invites);
                    }

                    ISFSArray player_login_reward = data.GetSFSArray("player_login_time_reward");
                    if(player_login_reward!=null)
                    {
                        TimeLoginManager.SetObtainedLoginReward(player_login_reward);
                    }

                    #endregion

              
                    // Any stored value above 0 counts as an existing local user; the flag is then
                    // written once, on the first successful load.
                    bool local_user_existing = PlayerPrefs.GetInt("localExistingUser",0) > 0 ? true : false;

                    // The callback is assigned before Init is called so it is in place when the
                    // time manager reports it is ready.
                    TimeManager.Instance.OnTimeManagerInit = Instance_OnTimeManagerInit;

                    TimeManager.Instance.Init();


                    if (!local_user_existing)
                    {
                        PlayerPrefs.SetInt("localExistingUser", 1);
                    }

                    if (m_Player.IsInGuild)
                    {
                        GuildBonusesData.RequestForActiveBonuses();
                    }

                    // Marks the game data as loaded before analytics, game services and billing
                    // are contacted.
                    isInit = true;

                    Analytics.SetPlayerData(m_Player);

                    if (!m_PlayerInit)
                    {
                        m_PlayerInit = true;
                    }

                    // Sends the PlayerConnected event only when EventCalled reports true for the
                    // first-time connection event.
                    if (AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.PlayerConnectedFirstTime))
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.PlayerConnected));

                    GameServiceManager.RegisterDevice();
                    GameServiceManager.Connect();

                    BillingManager.Connect();

                    // The bar started in Init stops here, before the next scene is loaded.
                    if (LoadProgressBar.Instance != null)
                    {
                        LoadProgressBar.Instance.StopAnimation();
                    }

                    // A saved battle takes priority over everything else and reopens its mission
                    // scene.
                    if (data.ContainsKey("battle_save_data"))
                    {
                        ISFSObject battleSavedObject = data.GetSFSObject("battle_save_data");
                        LoadBattle(battleSavedObject);
                    }
                    else
                    {
                        // Players who have not passed the tutorial and whose tutorial type starts
                        // with a battle ask the server for a tutorial battle when
                        // StartTutorialBattle is set; every other path opens Player_island.
                        if (!m_Player.PlayerCharacter.IsTutorialPassed)
                        {
                            PlayerStartedTutorial playerStartedTutorial = TutorialManager.PlayerStartedToPlay(TutorialManager.TutorialType);

                            if (playerStartedTutorial.TutorialType == TutorialManager.TutorialTypes.StartsWithBattle)
                            {
                                if (playerStartedTutorial.StartTutorialBattle)
                                {
                                    Instance.Player.RequestStartTutorialBattle(BeginTutorialBattleRecived);
                                }
                                else
                                {
                                    Application.LoadLevel("Player_island");
                                }
                            }
                            else
                            {
                                Application.LoadLevel("Player_island");
                            }
                        }
                        else
                        {
                            Application.LoadLevel("Player_island");
                        }
                    }
                }
            }
            catch (UnityException ex)
            {
                Debug.LogError("Error Loading player data: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a TimeLoginController to this persistent object and initializes it, so the
        /// component survives scene loads with GameSettings.
        /// </summary>
        private void Instance_OnTimeManagerInit()
        {
            TimeLoginController timeLoginController = gameObject.AddComponent<TimeLoginController>();
            timeLoginController.Init();
        }

        /// <summary>
        /// The saved battle object is stored in MissionCreateObjects.BattleData for the loaded
        /// scene to read, and the mission type picks the scene. For example, a missionType that
        /// maps to BossMission loads Boss_map. A type without a case stores the data but loads
        /// nothing.
        /// </summary>
        void LoadBattle(ISFSObject data)
		{
			MissionTypes missionType = (MissionTypes)data.GetInt("missionType");
            MissionCreateObjects.BattleData = data;
			switch(missionType)
			{
			case MissionTypes.SinglePlayer:
                    Application.LoadLevel("SingleMission_map");
				break;
            case MissionTypes.BonusMission:
                    Application.LoadLevel("Random_map");
				break;
            case MissionTypes.BossMission:
                    Application.LoadLevel("Boss_map");
				break;
            case MissionTypes.PvPMission:
                    Application.LoadLevel("Enemy_island");
				break;
            case MissionTypes.MultiPlayer:
                    Application.LoadLevel("Multiplayer_map");
				break;
            case MissionTypes.MultiplayerAI:
                    Application.LoadLevel("MultiplayerAI_map");
				break;
            case MissionTypes.PvPTournament:
                    Application.LoadLevel("PvPTournament_map");
                break;
            }
		}

        /// <summary>
        /// Disconnects the player and destroys the receiver's GameObject, since the receiver lives
        /// on a separate object that would otherwise remain.
        /// </summary>
        void OnDestroy()
        {
            if (m_Player != null)
            {
                m_Player.Disconnect();
                if (m_Player.Reciver != null)
                {
                    Destroy(m_Player.Reciver.gameObject);
                }
            }
        }

        /// <summary>
        /// Every full data request, whether first or repeated, goes to FullPlayerDataRecived.
        /// </summary>
        private void TryConnect()
        {
            m_Player.RequestFullPlayerData(FullPlayerDataRecived);
        }

        /// <summary>
        /// A delay above 0 waits that many seconds in a coroutine; 0 or less requests at once.
        /// </summary>
        private void TryConnect(int delay)
        {
            if (delay > 0)
            {
                StartCoroutine(DelayTryConnect(delay));
            }
            else
                TryConnect();
        }

        /// <summary>
        /// The coroutine runs on this component, so destroying GameSettings before the wait ends
        /// stops the retry.
        /// </summary>
        private IEnumerator DelayTryConnect(int delay)
        {
            yield return new WaitForSeconds(delay);
            TryConnect();
        }

        /// <summary>
        /// On a server "Error" the warning is logged and no scene is loaded; otherwise the battle
        /// data is stored for the tutorial map, like LoadBattle does for saved battles.
        /// </summary>
        private void BeginTutorialBattleRecived(ISFSObject data)
        {
            if (data.ContainsKey("Error"))
            {
                Debug.LogWarning(data.GetUtfString("Error"));
                return;
            }
            MissionCreateObjects.BattleData = data;
            Application.LoadLevel("Tutorial_map");
        }

        /// <summary>
        /// Runs Init, which Start skipped while the low-memory window was shown.
        /// </summary>
        void OnLowMemoryOkPress(object sender)
        {
            Init();
        }

        void ShowLowSystemMemoryWindow()
        {
            InformationWindowsManager.Instance.ShowInfoWindowWithOk(LocalizationManager.GetText("LowSystemMemoryTitle"),
                LocalizationManager.GetText("LowSystemMemoryText"),
                LocalizationManager.GetText("LowSystemMemoryButtonText"),
                OnLowMemoryOkPress);
            // Saving the flag at once means the warning is not shown again on later launches, even
            // if the app quits before OK is pressed.
            PlayerPrefs.SetInt("lmshow", 1);
            PlayerPrefs.Save();
        }

        void InitAppsflyer()
        {

        }

        void OnFBInitComplete()
        {

        }

        /// <summary>
        /// Callers must run this with StartCoroutine; it waits 0.1 seconds before sending the
        /// achievement state to the server through Player.
        /// </summary>
        public IEnumerator Wait(AchivementToServer a, ResponseReciver.DataRecivedHandler reciveHandler)
        {
            yield return new WaitForSeconds(0.1f);
            Player.RequestUpAchivementValue(reciveHandler, a.AchivementType, a.AchivementState);
        }
    }
}
