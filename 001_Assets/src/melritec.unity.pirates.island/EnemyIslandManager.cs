/*
 * Builds a playable enemy island from a PlayerData record and prepares the PvP search reply that
 * leads to it. When the scene starts, Start takes Mission.EnemyPlayer and LoadIsland turns each
 * building record into a prefab on the map grid. It attaches combat components (Building, Bomb,
 * BigBomb), registers them with faction 1 and hands the non-mortar buildings to mission objective
 * 1. Records with no health left are dropped, shown as debris or destroyed. BeginPVPBattleResponce
 * parses a server reply into Mission.EnemyPlayer, the Mission reward fields and the static
 * EnemyFacebookID, then loads the "Enemy_island" scene, so these statics carry the enemy across
 * the scene load. The next-enemy and to-island buttons stay disabled from Start until the flag
 * animation ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.playerData.tables.structures;
using melritec.unity.pirates.ui.inGame;
using melritec.unity.analytics;

namespace melritec.unity.pirates.island
{
    public class EnemyIslandManager : MonoBehaviour
    {
        /// <summary>
        /// Static so it outlives the scene load: BeginPVPBattleResponce sets it before loading
        /// "Enemy_island" and Start reads it; an empty value means no enemy icon is loaded.
        /// </summary>
        public static string EnemyFacebookID = string.Empty;

        /// <summary>
        /// Assigned in Start, not Awake, so until Start runs it holds whatever was last assigned.
        /// </summary>
        public static EnemyIslandManager Instance;

        public bool LoadDefault;

        /// <summary>
        /// Every instantiated structure object, minus those removed for having no health;
        /// DestroyIsland destroys the ones not tagged "Building" from here.
        /// </summary>
        private List<GameObject> m_EnemyPlayerStructures = new List<GameObject>();
        private List<GameObject> m_EnemyPlayerUnits = new List<GameObject>();
        /// <summary>
        /// Live "Building"-tagged structures other than mortars; copied into mission objective 1
        /// and torn down, with their health bars, in DestroyIsland.
        /// </summary>
        private List<GameObject> m_TargetBuilding = new List<GameObject>();
        /// <summary>
        /// Live buoys, collected during the building loop so every buoy can see the complete list
        /// when ropes are updated afterwards.
        /// </summary>
        private List<Buoy> m_BuoyList = new List<Buoy>();


        void Start()
        {
            Instance = this;

            AudioManager.Instance.StopAll();

            // The player cannot skip or leave while the flag animation plays;
            // FlagAnimationEndHandler turns these colliders back on.
            UIInfoBar.Instance.ButtonNextEnemy.GetComponent<Collider>().enabled = false;
            UIInfoBar.Instance.ButtonToIsland.GetComponent<Collider>().enabled = false;


            if (EnemyFacebookID != string.Empty)
            {
                UIInfoBar.Instance.EnemyHeroManager.LoadIcon(EnemyFacebookID, -1);
            }

            // Mission.EnemyPlayer must already be filled, normally by BeginPVPBattleResponce
            // before the scene load.
            LoadIsland(Mission.EnemyPlayer);
        }

        /// <summary>
        /// Loads the island.
        /// </summary>
        /// <param name="player">Player.</param>
        public void LoadIsland(PlayerData player)
        {
            // The flag is shown before the island is built and moved only at the end of
            // LoadIsland; its end-of-animation callback starts battle music and re-enables the
            // buttons.
            FlagManager.Instance.ShowFlag(UIInfoBar.Instance.GUICamera.gameObject, null, FlagAnimationEndHandler);

            foreach (BuildingData strucureData in player.PlayerBuildings.Values)
            {
                int structureType = strucureData.StructureType;
                int buildingLevel = strucureData.StructureLevel;

                int pointX = strucureData.PointX;
                int pointY = strucureData.PointY;

                // Prefabs are looked up with level minus one, so a level 1 record uses prefab
                // index 0.
                IslandBuilding building = (IslandBuilding)GameObject.Instantiate(
                    PrefabsLibrary.Instance.GetIslandStructure((StructureTypes)structureType, buildingLevel - 1),
                                                                                        Vector3.zero, Quaternion.identity);
                m_EnemyPlayerStructures.Add(building.gameObject);

                building.MapPosition = new Point(pointX, pointY);
                building.CurID = strucureData.Id;

                // Beach and water structures use the plain cell position; all others pass the
                // extra 1.75f argument.
                if (building.BuildingOnBeach || building.BuildingOnWater)
                {
                    building.gameObject.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(pointX, pointY));
                }
                else
                {
                    building.gameObject.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(pointX, pointY),
                                                                                                       1.75f);
                }
                // SetAdditionalTypes may destroy this object for dead bombs and buoys; Unity
                // defers Destroy until the frame ends, so the tag check below still reads it.
                SetAdditionalTypes(building, strucureData, structureType, buildingLevel, pointX, pointY);

                // Only "Building"-tagged structures get a Building component, faction setup and
                // target registration here; other structures keep just what SetAdditionalTypes
                // attached.
                if (building.gameObject.tag == "Building")
                {
                    // The cell is reset to None before the component is set up; the component
                    // itself is then given ObstacleKind Hill.
                    MapManager.Instance.SetCellObstacleType(building.MapPosition, ObstacleType.None);

                    Building buildingComponent = building.gameObject.AddComponent<Building>();

                    // A record with health above zero becomes a live target; otherwise it is
                    // removed from its faction's list, debris is shown and the object is
                    // destroyed.
                    if (strucureData.CurrentHealth > 0)
                    {
                        buildingComponent.Init();
                        // Only port, shipyard and dock take their stats from level tables here;
                        // any other "Building"-tagged type keeps what Init gives it. Maximum
                        // health is set from the table before RestoreHP receives the saved current
                        // health.
                        switch ((StructureTypes)structureType)
                        {
                            case StructureTypes.PiratePort:
                                buildingComponent.Id = strucureData.Id;
                                buildingComponent.BuildingType = StructureTypes.PiratePort;
                                buildingComponent.BuildingLevel = buildingLevel;
                                buildingComponent.health = Port.GetPiratePorthUpgradeData(buildingLevel).Health;
                                buildingComponent.RestoreHP(strucureData.CurrentHealth);
                                buildingComponent.ExperienceForDestruction = Port.GetPiratePorthUpgradeData(buildingLevel).
                                                                                                        ExperienceForDestruction;
                                break;
                            case StructureTypes.Shipyard:
                                buildingComponent.Id = strucureData.Id;
                                buildingComponent.BuildingType = StructureTypes.Shipyard;
                                buildingComponent.BuildingLevel = buildingLevel;
                                buildingComponent.health = Shipyard.GetShipyardUpgradeData(buildingLevel).Health;
                                buildingComponent.RestoreHP(strucureData.CurrentHealth);
                                buildingComponent.ExperienceForDestruction = Shipyard.GetShipyardUpgradeData(buildingLevel)
                                                                                                     .ExperienceForDestruction;
                                break;
                            case StructureTypes.Dock:
                                buildingComponent.Id = strucureData.Id;
                                buildingComponent.BuildingType = StructureTypes.Dock;
                                buildingComponent.BuildingLevel = buildingLevel;
                                buildingComponent.health = Dock.GetDockUpgradeData(buildingLevel).Health;
                                buildingComponent.RestoreHP(strucureData.CurrentHealth);
                                buildingComponent.ExperienceForDestruction = Shipyard.GetShipyardUpgradeData(buildingLevel)
                                                                                                     .ExperienceForDestruction;
                                break;
                        }
                        buildingComponent.OccupiedTiles = building.GetBuildingPointsList(building.MapPosition);
                        buildingComponent.ObstacleKind = ObstacleType.Hill;

                        // Mortars are still set up in the faction but do not count as objective
                        // targets.
                        if (structureType != (int) StructureTypes.Mortar)
                        {
                            m_TargetBuilding.Add(building.gameObject);
                        }

                        // Every enemy building in this loop is set up in faction index 1.
                        SceneManager.Instance.factions[1].SetupBuilding(buildingComponent, building.MapPosition);
                    }
                    else
                    {
                        SceneManager.Instance.factions[(int)buildingComponent.factionId].Buildings.Remove(buildingComponent);
                        building.ShowDebris();

                        m_EnemyPlayerStructures.Remove(building.gameObject);
                        GameObject.Destroy(building.gameObject);
                    }
                }
            }

            // The objective at index 1 receives all non-mortar targets, so missionObjectives needs
            // at least two entries.
            Mission.Instance.missionObjectives[1].buildingsObjects = m_TargetBuilding.ToArray();

            // Runs only after the loop, when m_BuoyList holds every live buoy.
            SetAdditionalEffects();
            
            // Mission.Init runs after the objective targets have been assigned.
            Mission.Instance.Init();
            FlagManager.Instance.MoveFlag();
        }

        /// <summary>
        /// True as soon as one unit that is not a defence unit, has status 0 and uses the given
        /// sail colour is found; false for an empty dictionary.
        /// </summary>
        private bool IsAnyUnitHaveSailColor(Dictionary<int, UnitData> unitsArray, int sailColorID)
        {
            foreach (UnitData unit in unitsArray.Values)
            {
                if(!unit.isDefence && (int)unit.status == 0 && unit.sailColor == sailColorID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the additional types.
        /// </summary>
        /// <param name="building">Building.</param>
        /// <param name="data">Data.</param>
        /// <param name="structureType">Structure type.</param>
        /// <param name="buildingLevel">Building level.</param>
        /// <param name="pointX">Point x.</param>
        /// <param name="pointY">Point y.</param>
        private void SetAdditionalTypes(IslandBuilding building, BuildingData data, int structureType, int buildingLevel,
                                        int pointX, int pointY)
        {

            // Bombs get health 1 and a single-cell Init; a dead bomb is destroyed without any
            // component and dropped from the structure list.
            if (structureType == (int)StructureTypes.Bomb)
            {
                if (data.CurrentHealth > 0)
                {
                    Bomb bomb = building.gameObject.AddComponent<Bomb>();
                    bomb.Id = building.CurID;
                    bomb.health = 1;
                    bomb.Init(new Point(pointX, pointY));
                    bomb.ObstacleKind = ObstacleType.Hill;
                    SceneManager.Instance.AddObject(bomb);
                }
                else
                {
                    m_EnemyPlayerStructures.Remove(building.gameObject);
                    GameObject.Destroy(building.gameObject);
                }
            }

            else if (structureType == (int) StructureTypes.BigBomb)
            {
                if (data.CurrentHealth > 0)
                {
                    BigBomb bigBomb = building.gameObject.AddComponent<BigBomb>();
                    // The blow radius comes from the level's upgrade table, and Init receives
                    // every cell the big bomb covers rather than one point.
                    BigBombUpgradesData bigBombData = IslandBigBomb.GetBigBombUpgradeData(buildingLevel);
                    bigBomb.Id = building.CurID;
                    bigBomb.BlowRadius = bigBombData.BlowRadius;
                    bigBomb.health = 1;
                    bigBomb.Init(building.GetBuildingPointsList(new Point(pointX, pointY)));
                    bigBomb.ObstacleKind = ObstacleType.Hill;
                    SceneManager.Instance.AddObject(bigBomb);
                }
                else
                {
                    m_EnemyPlayerStructures.Remove(building.gameObject);
                    GameObject.Destroy(building.gameObject);
                }
            }

            else if (structureType == (int)StructureTypes.Buoy)
            {
                // The Building component is added before the health check, so a dead buoy also
                // carries it until its deferred destroy.
                Building buildingProperties = building.gameObject.AddComponent<Building>();

                if (data.CurrentHealth > 0)
                {
                    // A prefab that is not a Buoy adds null here.
                    m_BuoyList.Add(building as Buoy);
                    BuoyUpgradesData buoyData = Buoy.GetBuoyUpgradeData(buildingLevel);
                    buildingProperties.Id = building.CurID;
                    buildingProperties.BuildingType = StructureTypes.Max;
                    buildingProperties.Init();
                    buildingProperties.health = buoyData.Health;
                    buildingProperties.RestoreHP(data.CurrentHealth);
                    buildingProperties.ObstacleKind = ObstacleType.Hill;
                    SceneManager.Instance.factions[1].SetupBuilding(buildingProperties, new Point(pointX, pointY));
                }

                // The same health value decides both blocks, so exactly one of them runs for each
                // buoy.
                if (data.CurrentHealth <= 0)
                {
                    m_EnemyPlayerStructures.Remove(building.gameObject);
                    GameObject.Destroy(building.gameObject);
                }
            }

            else if (structureType == (int)StructureTypes.CannonTower)
            {
                // A cannon tower still being built or upgraded shows scaffolding, and its cell is
                // marked Hill.
                if (data.IsBuilding || data.IsUpgrading)
                {
                    building.ShowScaffoldingOnAttack();
                    MapManager.Instance.SetCellObstacleType(new Point(pointX, pointY), ObstacleType.Hill);
                }
            }
            else if (structureType == (int)StructureTypes.BigCannonTower)
            {
                if (data.IsBuilding || data.IsUpgrading)
                {
                    building.ShowScaffoldingOnAttack();
                    MapManager.Instance.SetCellObstacleType(new Point(pointX, pointY), ObstacleType.Hill);
                }
            }
        }

        private void SetAdditionalEffects()
        {
            foreach (Buoy buoy in m_BuoyList)
            {
                buoy.UpdateRopeStateInGame(m_BuoyList);
            }
        }

        /// <summary>
        /// Both search handlers only lock the two buttons; BeginPVPBattleResponce or the flag
        /// callback unlocks them again.
        /// </summary>
        public void GetNextEnemy(object sender)
        {
            UIInfoBar.Instance.ButtonNextEnemy.GetComponent<Collider>().enabled = false;
            UIInfoBar.Instance.ButtonToIsland.GetComponent<Collider>().enabled = false;

        }
        private void GetNextEnemyCrystall(object sender)
        {
            UIInfoBar.Instance.ButtonNextEnemy.GetComponent<Collider>().enabled = false;
            UIInfoBar.Instance.ButtonToIsland.GetComponent<Collider>().enabled = false;

        }

        /// <summary>
        /// Checks run in order: an "Error" key logs and stops. If neither "NoResources" nor
        /// "EnemyNotFound" is present, the enemy is built and the scene loads. "EnemyNotFound"
        /// unlocks the buttons and shows a not-found window. "NoResources" unlocks them and may
        /// offer a crystal-paid search.
        /// </summary>
        private void BeginPVPBattleResponce(SFSObject data)
        {
            if (data.ContainsKey("Error"))
            {
                Debug.LogWarning(data.GetUtfString("Error"));
                return;
            }

            if (!data.ContainsKey("NoResources"))
            {
                if (!data.ContainsKey("EnemyNotFound"))
                {
                    ISFSObject observedEnemy = data.GetSFSObject("observedEnemy");
                    ISFSObject reward = data.GetSFSObject("reward");

                    // Rewards go into static Mission fields so the loaded battle scene can read
                    // them.
                    Mission.GoldReward = reward.GetInt("goldReward");
                    Mission.RumReward = reward.GetInt("rumReward");
                    Mission.TrophyReward = reward.GetInt("trophyReward");
                    Mission.TrophyLost = reward.GetInt("trophyLost");

                    PlayerData enemyPlayer = new PlayerData();
                    Mission.EnemyPlayer = enemyPlayer;

                    ISFSObject enemyAcount = observedEnemy.GetSFSObject("enemy_account");

                    enemyPlayer.PlayerCharacter = new CharacterData(enemyAcount, true);
                    enemyPlayer.PlayerResources = new Resources(enemyAcount);

                    ISFSArray buildings = observedEnemy.GetSFSArray("enemy_structures");

                    // Buildings are keyed by their "id"; a repeated id makes Dictionary.Add throw
                    // and stops the parse.
                    foreach (SFSObject enemyStructure in buildings)
                    {
                        enemyPlayer.PlayerBuildings.Add(enemyStructure.GetInt("id"), new BuildingData(enemyStructure));
                    }

                    ISFSArray units = observedEnemy.GetSFSArray("enemy_defence_ships");

                    // Only defence ships are read into the enemy's units.
                    foreach (ISFSObject recivedUnitData in units)
                    {
                        enemyPlayer.AddUnit(new UnitData(recivedUnitData), false, false);
                    }

                    if (data.ContainsKey("crystals"))
                    {
                        // The spent amount is the old balance minus the server's new one: 120 held
                        // and 100 returned tracks 20 used, with 100 as the new balance.
                        int resultCrysall = GameSettings.Instance.Player.PlayerResources.CrystalMoney - data.GetInt("crystals");
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), 
                                                 AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.RumBuyChangeEnemy),
                                                 resultCrysall.ToString(),
                                                 GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                    }
                    // Rum is taken from the reply whenever an enemy is found, whether or not
                    // crystals were charged.
                    GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("rum");

                    
                    if (observedEnemy.ContainsKey("facebookIds"))
                    {
                        // Only the first entry of the id array is used.
                        EnemyFacebookID = observedEnemy.GetSFSArray("facebookIds").GetSFSObject(0).GetUtfString("player_id");
                    }
                    else
                    {
                        EnemyFacebookID = string.Empty;
                    }

                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattlePvPSearch));
                    // Loading the scene leads to Start in the new EnemyIslandManager, which reads
                    // Mission.EnemyPlayer and EnemyFacebookID.
                    Application.LoadLevel("Enemy_island");
                }
                else
                {
                    UIInfoBar.Instance.ButtonNextEnemy.GetComponent<Collider>().enabled = true;
                    UIInfoBar.Instance.ButtonToIsland.GetComponent<Collider>().enabled = true;
                    InGameWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("SearchPvPNotFoundTitle"),
                                               LocalizationManager.GetText("SearchPvPNotFoundDesc"),
                                               LocalizationManager.GetText("SearchPvPNotFoundButton"),
                                               EnemyNotFoundHandlerOkButtonClick,
                                               EnemyNotFoundHandlerOkButtonClick);
                }
            }
            else
            {
                UIInfoBar.Instance.ButtonNextEnemy.GetComponent<Collider>().enabled = true;
                UIInfoBar.Instance.ButtonToIsland.GetComponent<Collider>().enabled = true;
                if (data.ContainsKey("crystalsCost"))
                {
                    // With enough crystals the window offers a paid search through
                    // GetNextEnemyCrystall; otherwise it gets no confirm callback and false as its
                    // last argument. The rum figure is the shortfall: 500 required and 350 held
                    // shows "150".
                    if (GameSettings.Instance.Player.PlayerResources.CrystalMoney >= data.GetInt("crystalsCost"))
                    {
                        InGameWindowsManager.Instance.ShowPvpSearch(LocalizationManager.GetText("SearchPvPTitle"),
                                                                    LocalizationManager.GetText("SearchPvPDescription"),
                                                                    data.GetInt("crystalsCost").ToString(),
                                                                    (Mission.RumRequiredForSearch - GameSettings.Instance.Player.PlayerResources.Rum).ToString(),
                                                                    GetNextEnemyCrystall,
                                                                    DestroyWindows, true);

                    }
                    else
                    {
                        InGameWindowsManager.Instance.ShowPvpSearch(LocalizationManager.GetText("StopSearchPvPTitle"),
                                                                    LocalizationManager.GetText("StopSearchPvPDescription"),
                                                                    data.GetInt("crystalsCost").ToString(),
                                                                    (Mission.RumRequiredForSearch - GameSettings.Instance.Player.PlayerResources.Rum).ToString(),
                                                                    null,
                                                                    DestroyWindows, false);
                    }
                }
                // Logged on every "NoResources" reply, whether or not a window was shown.
                Log.Info("No resources");
            }
        }

        private void EnemyNotFoundHandlerOkButtonClick(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        private void FlagAnimationEndHandler()
        {
            AudioManager.Instance.PlayRandomShuffleSound(AudioManager.Instance.BattleMusics);
            UIInfoBar.Instance.ButtonNextEnemy.GetComponent<Collider>().enabled = true;
            UIInfoBar.Instance.ButtonToIsland.GetComponent<Collider>().enabled = true;
        }

        private void DestroyWindows(object sender)
        {
            InformationWindowsManager.Instance.DisableAllWindows();
        }

        /// <summary>
        /// Objects not tagged "Building" are destroyed from the structure list; the target
        /// buildings are destroyed in the second loop together with their health bars.
        /// </summary>
        public void DestroyIsland()
        {
            for (int i = 0; i < m_EnemyPlayerStructures.Count; i++)
            {
                if (m_EnemyPlayerStructures[i].tag != "Building")
                {
                    GameObject.Destroy(m_EnemyPlayerStructures[i]);
                }
            }
            for (int i = 0; i < m_TargetBuilding.Count; i++)
            {
                Building building = m_TargetBuilding[i].GetComponent<Building>();
                // The health bar container is destroyed explicitly along with its building.
                GameObject.Destroy(building.HealthBarCntr.gameObject);
                GameObject.Destroy(m_TargetBuilding[i]);
            }
        }
    }
}
