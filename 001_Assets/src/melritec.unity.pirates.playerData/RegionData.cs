/*
 * Turns server data objects (SmartFoxServer ISFSObject and ISFSArray) into client-side region
 * progress, mission tables and defence reports. Each RegionData instance holds one player's
 * open-mission counters, and the static dictionaries hold the mission tables that all instances
 * share. The three Set...Info methods each clear and refill their table. The constructor's
 * RegionFinished test reads the single and boss table sizes, so those two tables should be filled
 * before a RegionData is built from server data. Each ReportData decodes one report, including its
 * packed ship string, into UnitTypesInReport entries and updates a shared count of unvisited
 * reports.
 */
using System;
using System.Collections.Generic;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace melritec.unity.pirates.playerData
{
    /// <summary>
    /// Per-player region progress together with the static mission tables shared by every instance.
    /// </summary>
    public class RegionData
    {
        public int BonusMissionOpen;
        public int PvPMissionOpen;
        public int MultiplayerMissionOpen;
        public bool RegionFinished;
        public RegionTypes RegionType;

        /// <summary>
        /// Holds the raw count as received, counted across all regions. The properties below
        /// subtract the offset for earlier regions.
        /// </summary>
        private int m_SingleMissionsOpen;
        private int m_BossMissionsOpen;

        /// <summary>
        /// Keyed by the server's "mission" number exactly as sent. Every call to
        /// SetSingleMissionsInfo replaces the whole table.
        /// </summary>
        public static Dictionary<int, SingleMissionData> SingleMissionsData = new Dictionary<int, SingleMissionData>();
        /// <summary>
        /// The outer key is the region, and the inner key is the mission number within that region
        /// (server number minus region value times BONUS_MISSIONS_IN_REGION_COUNT).
        /// </summary>
        public static Dictionary<RegionTypes, Dictionary<int, BonusMissionData>>   BonusMissionsData = new Dictionary<RegionTypes, Dictionary<int, BonusMissionData>>();
        public static Dictionary<int, BossMissionData>   BossMissionsData   = new Dictionary<int, BossMissionData>();

        /// <summary>
        /// These per-region sizes convert between global mission numbers and numbers within a
        /// region. They are static and writable, so changing one affects every conversion.
        /// </summary>
        public static int SINGLE_MISSIONS_IN_REGION_COUNT = 100;
        public static int BONUS_MISSIONS_IN_REGION_COUNT  = 10;
        public static int BOSS_MISSIONS_IN_REGION_COUNT   = 5;

        public static RegionTypes LAST_POSSIBLE_REGION = RegionTypes.Glacier;
        
        public RegionData()
        {
            
        }

        public RegionData(ISFSObject data)
        {
            // RegionType must be set first because the SingleMissionsOpen and BossMissionsOpen
            // getters used below read it. Enum.Parse throws if the string is missing or is not a
            // RegionTypes name.
            RegionType                    = (RegionTypes)Enum.Parse(typeof(RegionTypes), data.GetUtfString("regionType"));
            int currentPlayerRegion       = (int)RegionType;
            m_SingleMissionsOpen          = data.GetInt("singleMissionsPassed");
            m_BossMissionsOpen            = data.GetInt("bossMissionsPassed");
            BonusMissionOpen              = data.GetInt("bonusMissionsPassed");
            PvPMissionOpen                = data.GetInt("PvPMissionsPassed");
            MultiplayerMissionOpen        = data.GetInt("multMissionPassed");
            // The getters subtract region offsets that this expression adds back, so it compares
            // the raw single plus boss counts with the two table sizes. Example: region value 2,
            // raw counts 250 and 12 give getters 50 and 2, so the sum is 50+200+2+10 = 262.
            RegionFinished                = SingleMissionsOpen + currentPlayerRegion * SINGLE_MISSIONS_IN_REGION_COUNT + BossMissionsOpen + currentPlayerRegion * BOSS_MISSIONS_IN_REGION_COUNT 
                                            == SingleMissionsData.Count + BossMissionsData.Count;
        }
        
        public int SingleMissionsOpen
        {
            // Example: RegionType value 1 and a raw count of 130 give 30. The setter stores the
            // value as given, with no offset added.
            get { return m_SingleMissionsOpen - (int)RegionType * SINGLE_MISSIONS_IN_REGION_COUNT; }
            set { m_SingleMissionsOpen = value; }
        }
        
        public int BossMissionsOpen
        {
            get { return m_BossMissionsOpen - (int)RegionType * BOSS_MISSIONS_IN_REGION_COUNT; }
            set { m_BossMissionsOpen = value; }
        }

        public static int Single_Missions_RegionsCount()
        {
            // The per-region count times the numeric value of LAST_POSSIBLE_REGION. With a value
            // of 3, for example, the result is 300.
            return SINGLE_MISSIONS_IN_REGION_COUNT * (int)LAST_POSSIBLE_REGION;
        }
        
        public static int Boss_Missions_RegionsCount()
        {
            return BOSS_MISSIONS_IN_REGION_COUNT   * (int)LAST_POSSIBLE_REGION;
        }

        /// <summary>
        /// Moves to the next RegionTypes value until LAST_POSSIBLE_REGION is reached, and from then
        /// on only sets RegionFinished. The raw counters stay unchanged, so the getters then
        /// subtract the new region's larger offset.
        /// </summary>
        public void PassRegion()
        {
            if (RegionType < LAST_POSSIBLE_REGION)
            {
                RegionType = ++RegionType;
            }
            else
            {
                RegionFinished = true;
            }
        }

        public static void SetSingleMissionsInfo(ISFSArray data)
        {
            // Add throws on a duplicate mission number, which leaves the table partly refilled.
            SingleMissionsData.Clear();

            foreach (ISFSObject missionData in data)
            {
                int mission = missionData.GetInt("mission");
                int goldReward = missionData.GetInt("goldReward");
                string objective = missionData.GetUtfString("objective");
                // Stays null when the row has no "objective" field.
                MissionObjectiveTypes[] objetiveTypes = null;

                if (objective != null)
                {
                    // Each comma-separated name must parse as a MissionObjectiveTypes name, so a
                    // string with two names gives a two-element array.
                    string[] objects = objective.Split(',');
                    
                    objetiveTypes = new MissionObjectiveTypes[objects.Length];
                    
                    for (int i = 0; i < objects.Length; ++i)
                    {
                        objetiveTypes[i] = (MissionObjectiveTypes) Enum.Parse(typeof(MissionObjectiveTypes), objects[i]);
                    }
                }
                
                SingleMissionsData.Add(mission, new SingleMissionData(goldReward, objetiveTypes));
            }
        }

        public static void SetBonusMissionsInfo(ISFSArray data)
        {
            BonusMissionsData.Clear();
            // Max is used as the starting value so that the first row always opens a new region
            // group.
            RegionTypes currentType = RegionTypes.Max;
            
            foreach (ISFSObject missionData in data)
            {
                RegionTypes regionType  = (RegionTypes) Enum.Parse(typeof(RegionTypes), missionData.GetUtfString("regionType"));
                // Example: region value 2 and server mission 23 give a key of 23 - 20 = 3.
                int mission             = missionData.GetInt("mission") - (int)regionType * BONUS_MISSIONS_IN_REGION_COUNT;
                int goldReward          = missionData.GetInt("goldReward");
                string objectives       = missionData.GetUtfString("objectives");
                int openAtSingleMission = missionData.GetInt("openAtSingleMission");
                string itemsToDrop      = missionData.GetUtfString("itemsToDrop");
                MissionObjectiveTypes[] objetiveTypes = null;
                InventoryItemType[] inventoryItemTypes = null;

                if (objectives != null)
                {
                    string[] objects = objectives.Split(',');
                    
                    objetiveTypes = new MissionObjectiveTypes[objects.Length];
                    
                    for (int i = 0; i < objects.Length; ++i)
                    {
                        objetiveTypes[i] = (MissionObjectiveTypes) Enum.Parse(typeof(MissionObjectiveTypes), objects[i]);
                    }
                }

                if (itemsToDrop != null)
                {
                    //"InventoryItem, 1, 0, 1|InventoryItem, 1, 1,  3"
                    string[] objects = itemsToDrop.Split('|');
                    
                    inventoryItemTypes = new InventoryItemType[objects.Length];
                    
                    for (int i = 0; i < objects.Length; ++i)
                    {
                        string[] typeAndProbability = objects[i].Split(',');
                        inventoryItemTypes[i] = (InventoryItemType) Enum.Parse(typeof(InventoryItemType), typeAndProbability[0]);
                    }
                }
                
                // A region's rows must arrive together. If a region turns up again after another
                // region, Add throws because that region already has a dictionary.
                if (currentType != regionType)
                {
                    currentType = regionType;
                    Dictionary<int, BonusMissionData> differentTypeData = new Dictionary<int, BonusMissionData>();
                    differentTypeData.Add(mission, new BonusMissionData(goldReward, objetiveTypes, inventoryItemTypes, openAtSingleMission));
                    BonusMissionsData.Add(regionType, differentTypeData);
                }
                else
                {
                    BonusMissionsData[currentType].Add(mission, new BonusMissionData(goldReward, objetiveTypes, inventoryItemTypes, openAtSingleMission));        
                }
            }
        }

        public static void SetBossMissionsInfo(ISFSArray data)
        {
            // Works the same way as the single-mission table but also keeps trophyReward and
            // openAtSingleMission. Note the constructor's argument order on the Add below.
            BossMissionsData.Clear();
            
            foreach (ISFSObject missionData in data)
            {
                int mission             = missionData.GetInt("mission");
                int goldReward          = missionData.GetInt("goldReward");
                int trophyReward        = missionData.GetInt("trophyReward");
                int openAtSingleMission = missionData.GetInt("openAtSingleMission");
                string objectives       = missionData.GetUtfString("objectives");
                MissionObjectiveTypes[] objetiveTypes = null;

                if (objectives != null)
                {
                    string[] objects = objectives.Split(',');
                    
                    objetiveTypes = new MissionObjectiveTypes[objects.Length];
                    
                    for (int i = 0; i < objects.Length; ++i)
                    {
                        objetiveTypes[i] = (MissionObjectiveTypes) Enum.Parse(typeof(MissionObjectiveTypes), objects[i]);
                    }
                }
                
                BossMissionsData.Add(mission, new BossMissionData(goldReward, openAtSingleMission, objetiveTypes, trophyReward));
            }
        }
    }
    
    /// <summary>
    /// One defence report. The static IsUnvisitedReports count is shared by all instances.
    /// </summary>
    public class ReportData
    {
        public static int IsUnvisitedReports;

        public string AttackerName;
        public int AttackerID;
        public int Stars;
        public int TakenTrophy;
        public int AttackerTrophyState;
        public int TakenGold;
        public int TakenRum;
        public int ReportID;
        public long AttackDate;
        public bool WasVisit;
        public bool WasRevanged;
        public bool DefenceWinState;
        public bool KillAllSucces;
        public bool DestroyAllBuildingsSucces;
        public bool SaveAllSuccess;
        public bool LogAvailable;

        public List<UnitTypesInReport> UnitTypesInReportList = new List<UnitTypesInReport>();

        /// <summary>
        /// Builds a report from local values. It leaves AttackerID, ReportID and the flags at their
        /// defaults, keeps the caller's list object rather than a copy, and does not touch
        /// IsUnvisitedReports.
        /// </summary>
        public ReportData(string userName, bool winState, int stars, int trophyCount, int trophyState, int reward, List<UnitTypesInReport> unitTypesInReportList)
        {
            AttackerName = userName;
            DefenceWinState = winState;
            Stars = stars;
            TakenTrophy = trophyCount;
            AttackerTrophyState = trophyState;
            TakenGold = reward;
            UnitTypesInReportList = unitTypesInReportList;
        }

        public ReportData(ISFSObject data)
        {
            AttackerID = data.GetInt("attacker_id");
            AttackerName = data.GetUtfString("attackerName");
            // A result of 0 means the defence won, and any other value means it lost.
            DefenceWinState = data.GetInt("result") == 0 ? true : false;
            AttackerTrophyState = data.GetInt("attackerTrophyCount");
            TakenTrophy = data.GetInt("attackerTakenTrophy");
            Stars = data.GetInt("attackerTakenStars");
            TakenGold = data.GetInt("attackerTakenAwards");
            TakenRum = data.GetInt("attackerTakenRum");
            ReportID = data.GetInt("id");
            // Only exactly 1 counts as visited, whereas "revanged" counts for any positive value.
            WasVisit = data.GetInt("wasVisit") == 1 ? true : false;
            WasRevanged = data.GetInt("revanged") > 0 ? true : false;
            AttackDate = data.GetLong("attackDate");
            KillAllSucces = data.GetInt("killAllSuccess") == 0 ? false : true;
            DestroyAllBuildingsSucces = data.GetInt("destroyBuildingsSuccess") == 0 ? false : true;
            SaveAllSuccess = data.GetInt("saveAllSuccess") == 0 ? false : true;
            // "log" is read as a long, and any non-zero value marks the log as available.
            LogAvailable = data.GetLong("log") == 00 ? false : true;

            // "attackerShips" must be present, since Split is called on it directly. Entries are
            // separated by '|' and fields by ','. Each entry must have exactly two, or at least
            // five, fields.
            string[] unitsInfo = data.GetUtfString("attackerShips").Split('|');
            foreach (var unitInfo in unitsInfo)
            {
                var valuesOfUnit = unitInfo.Split(',');
                // A two-field entry such as name,3 becomes level 3 with experience 0 and health 1
                // of 1. An empty string splits to one empty entry, which the check below skips.
                if (valuesOfUnit.Length <= 2)
                {
                    if (valuesOfUnit[0] != string.Empty)
                    {
                        // The ship type is parsed by name and then stored as its integer value.
                        UnitTypesInReportList.Add(new UnitTypesInReport((int)Enum.Parse(typeof(ShipTypes), valuesOfUnit[0]), int.Parse(valuesOfUnit[1]), 0, 1, 1));
                    }
                }
                else
                {
                    if (valuesOfUnit[0] != string.Empty)
                    {
                        UnitTypesInReportList.Add(new UnitTypesInReport((int)Enum.Parse(typeof(ShipTypes), valuesOfUnit[0]), int.Parse(valuesOfUnit[1])
                                                                        , int.Parse(valuesOfUnit[2]), int.Parse(valuesOfUnit[3]), int.Parse(valuesOfUnit[4])));
                    }
                }
            }

            // The count goes up only after parsing succeeds, so a report that throws while parsing
            // is not counted.
            if (!WasVisit)
            {
                IsUnvisitedReports++;
            }
        }

        /// <summary>
        /// Produces name|win|stars|trophy|trophyState|gold| followed by units written as
        /// number,level and joined with '/'. For example, types 4 and 7 at levels 2 and 1 give
        /// ...|4,2/7,1. Experience and health are left out, and the final '|' appears even when
        /// there are no units.
        /// </summary>
        public override string ToString()
        {
            string winState = DefenceWinState ? "1" : "0";
            string toReturn = $"{AttackerName}|{winState}|{Stars}|{TakenTrophy}|{AttackerTrophyState}|{TakenGold}|";
            for(int i = 0; i < UnitTypesInReportList.Count; ++i)
            {
                toReturn += UnitTypesInReportList[i].ShipType.ToString() + ",";
                toReturn += UnitTypesInReportList[i].Level.ToString();
                if(i < UnitTypesInReportList.Count - 1)
                {
                    toReturn += "/";
                }
            }
            return toReturn;
        }

    }

    /// <summary>
    /// One ship line in a report. ShipType holds the integer value of a ShipTypes member.
    /// </summary>
    public class UnitTypesInReport
    {
        public int ShipType;
        public int Level;
        
        public int UnitExperience;
        public int UnitMaxhealth;
        public int UnitCurrentHealth;
        
        public UnitTypesInReport(int unitType, int unitLevel, int unitExperience, int unitMaxhealth, int unitCurrentHealth)
        {
            ShipType = unitType;
            Level = unitLevel;

            UnitExperience = unitExperience;
            UnitMaxhealth = unitMaxhealth;
            UnitCurrentHealth = unitCurrentHealth;
        }
    }
}
