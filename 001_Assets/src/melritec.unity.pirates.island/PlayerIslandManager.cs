/*
 * Builds a view of the island of the player held in Mission.EnemyPlayer: it spawns that player's
 * buildings, defensive ships, resource and trophy HUD and character bar from a PlayerData. Start
 * hides the HUD, loads everything through LoadIsland and then has FlagManager move its flag. The
 * flag's move and end callbacks reset the main camera. The end callback also starts a camera zoom,
 * and when that zoom completes OnCameraMoveEnd shows the HUD again. The static Instance and
 * PlayerFacebookID are shared with other code, and Close clears the ID before loading the
 * "Player_island" level.
 */
using System.Collections.Generic;                                               
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Compass;
using load.unity.pirates;
using load.unity.pirates.Achievements;
using melritec.unity.pirates.Island;
using melritec.unity.pirates.Editor;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.island
{
    public class PlayerIslandManager : MonoBehaviour
    {
        #region Public Properties

        /// <summary>
        /// Assigned in Awake without checking for an existing manager, so the most recently
        /// awakened one wins.
        /// </summary>
        public static PlayerIslandManager Instance;

        public GameObject ResourceParent;
        public GameObject TrophyParent;
        public GameObject BuildingMenuParent;
        public GameObject UICharacterParent;
        public GameObject UICharacterBar;
        public GameObject ToIslandParent;
        public UIButtonClick ToIsland;
        public BuildingInfo BuildingsInfo;

        public Camera UICamera;
        
        public UILabel UnitName;
        public UILabel UnitLevel;
        public UILabel Trophy;
        public UILabel MoneyLabel;
        public UILabel RumLabel;
        public UILabel MoneyCapacityLabel;
        public UILabel RumCapacityLabel;
        public UILabel ToIslandLabel;
        public UISprite MoneyBar;
        public UISprite RumBar;
        /// <summary>
        /// Static, so it outlives scene loads; a non-empty value makes OnCameraMoveEnd load the
        /// character icon, and Close resets it to empty.
        /// </summary>
        public static string PlayerFacebookID = string.Empty;

        /// <summary>
        /// Setting true hides five HUD objects and false shows them; each referenced object must be
        /// assigned or the setter throws. Start sets it true and OnCameraMoveEnd sets it false.
        /// </summary>
        public bool DisableInput
        {
            get{ return m_DisableInput;} 
            set
            {
                m_DisableInput = value;
                UICharacterParent.gameObject.SetActive(!value);
                ResourceParent.gameObject.SetActive(!value);
                TrophyParent.gameObject.SetActive(!value);
                ToIsland.gameObject.SetActive(!value);
                ToIslandParent.gameObject.SetActive(!value);
            }
        }

        public IslandBuilding SelectedBuilding
        {
            get{ return m_SelectedBuilding; }
            set 
            {
                m_SelectedBuilding = value;
            }
        }

        /// <summary>
        /// Keyed by the building Id from PlayerData; LoadIsland uses Add, so a duplicate Id throws
        /// and stops the rest of the loading.
        /// </summary>
        public  Dictionary<int, IslandBuilding> BuildingsInScene
        {
            get {return m_buildingsInScene;}
        }

        #endregion
        
        #region Private members

        private bool m_DisableInput;
        private IslandUICharacterManager m_PlayerCharacter;
        private IslandBuilding m_SelectedBuilding;

        /// <summary>
        /// Zoom target handed to CameraManager.ZoomCameraToValue once the flag animation ends.
        /// </summary>
        private float m_CameraEndPosition = 19f;
        /// <summary>
        /// Local position both flag handlers put the main camera at before the zoom starts.
        /// </summary>
        private Vector3 m_CameraStartPosition = new Vector3(-2.4f, 40f, -35f);
        private Dictionary<int, IslandBuilding> m_buildingsInScene = new Dictionary<int, IslandBuilding>();

        #endregion
        
        #region UnityMethods

        void Awake()
        {
            Instance = this;
            // All audio stops here; island music only starts again in FlagAnimationEndHandler.
            AudioManager.Instance.StopAll();
        }

        // Use this for initialization
        void Start()
        {
            ToIslandLabel.text = LocalizationManager.GetText("GoHomeSelectMissionButtonTitle");
            // The end handler starts the camera zoom whose completion re-enables input, so the HUD
            // stays hidden until the flag animation finishes.
            FlagManager.Instance.ShowFlag(UICamera.gameObject, FlagAnimationMoveHandler, FlagAnimationEndHandler);
            ToIsland.AddCallback(OnClose);

            CameraManager.BlockMoving = false;
            // Hides the HUD before anything is loaded; it stays hidden through the flag animation
            // and zoom.
            DisableInput = true;
            // Runs after the flag is shown, because LoadIsland ends by calling MoveFlag.
            LoadIsland(Mission.EnemyPlayer);
        }

        #endregion

        #region Private members

        public void LoadIsland(PlayerData player)
        {
            foreach(var bData in player.PlayerBuildings.Values)
            {
                int structureType = bData.StructureType;
                int structureLevel = bData.StructureLevel;
                int x = bData.PointX;
                int y = bData.PointY;

                StructureTypes stype = (StructureTypes)structureType;

                // Bomb structures are skipped entirely: no object is spawned and nothing is added
                // to BuildingsInScene.
                if(stype == StructureTypes.SmallBomb || stype == StructureTypes.BigBomb)
                    continue;

                // The prefab lookup takes a zero-based level, so a StructureLevel of 1 asks for
                // index 0 and a level of 0 would ask for -1.
                IslandBuilding structure = (IslandBuilding)Instantiate(PrefabsLibrary.Instance.GetIslandStructure((StructureTypes)structureType, structureLevel -1),
                                                             Vector3.zero,
                                                             Quaternion.identity);

                structure.MapPosition = new Point(x, y);
                structure.CurLevel = structureLevel;
                structure.CurID = bData.Id;

                BuildingsInScene.Add(bData.Id, structure);

                // The stored amount is copied only when the building holds a resource type;
                // otherwise the prefab's own value is kept.
                if (bData.StoredResourceType != BuildingData.StoredResourcesTypes.None)
                {
                   structure.StoredResourceCount = bData.StoredResourceCount;
                }
                
                
                // Beach and water buildings use the plain cell position; all other buildings pass
                // an extra 1.75f to GetPositionByCellIndex.
                if(structure.BuildingOnBeach || structure.BuildingOnWater){
                    structure.gameObject.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(x, y));
                }else{
                    structure.gameObject.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(x, y), 1.75f);
                }

                // Called only after level, Id, stored amount and position have been set on the new
                // building.
                structure.OnAwakeOnShowIsland();
            }
            
            // Runs after every building is placed, and the HUD and character bar follow, so all of
            // them exist before the flag moves.
            LoadDefenceUnits(player);
            LoadResourcesUI(player);
            LoadCharacter(player);

            FlagManager.Instance.MoveFlag();
        }
        
        private void LoadDefenceUnits(PlayerData player)
        {
            foreach(UnitData uData in player.PlayerUnits.Values)
            {
                if(uData.isDefence)
                {
                    // Only units flagged isDefence are shown; others in PlayerUnits are ignored.
                    Ship ship = AddUnitToScene(uData);
                    
                    // The unit's cell is marked with the Hill obstacle type in MapManager.
                    MapManager.Instance.SetCellObstacleType(uData.MapPosition, ObstacleType.Hill);
                    ship.MapPosition = uData.MapPosition;

                    //Add WaterIdle effect
                    GameObject effect = (GameObject)GameObject.Instantiate(IslandManager.Instance.ShipWaterIdleEffect);
                    
                    // The water effect is parented to the ship at its origin and turned -90
                    // degrees about X.
                    effect.transform.parent = ship.transform;
                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
                }
            }
        }

        private void LoadResourcesUI(PlayerData player)
        {

            MoneyLabel.text =player.PlayerResources.Gold.ToString();
            RumLabel.text = player.PlayerResources.Rum.ToString();
            MoneyCapacityLabel.text = player.MaxPlayerResourcesAmount.MaxGold.ToString();
            RumCapacityLabel.text = player.MaxPlayerResourcesAmount.MaxRum.ToString();
           
            // Fill ratio clamped to 1, e.g. 250 gold of 1000 gives 0.25 and 1500 of 1000 gives 1.
            // A zero capacity with positive gold gives infinity, which the clamp also turns into
            // 1.
            float barFillPercent = (float)player.PlayerResources.Gold / (float)player.MaxPlayerResourcesAmount.MaxGold;
            
            if(barFillPercent > 1f)
                barFillPercent = 1f;
            
            // The bar's current x scale is multiplied rather than replaced, so the prefab's
            // starting x scale acts as the full bar; a second call would shrink it again.
            MoneyBar.transform.localScale = new Vector3(MoneyBar.transform.localScale.x * (barFillPercent), 
                                                        MoneyBar.transform.localScale.y, 
                                                        MoneyBar.transform.localScale.z);
            
            barFillPercent = (float)player.PlayerResources.Rum / (float)player.MaxPlayerResourcesAmount.MaxRum;
            if(barFillPercent > 1f)
                barFillPercent = 1f;
            
            RumBar.transform.localScale = new Vector3(RumBar.transform.localScale.x * (barFillPercent), 
                                                      RumBar.transform.localScale.y, 
                                                      RumBar.transform.localScale.z);
            
            Trophy.text = player.PlayerResources.Trophy.ToString();

        }
        
        private void LoadCharacter(PlayerData player)
        {
            // NGUITools.AddChild instantiates UICharacterBar under UICharacterParent; the instance
            // must carry an IslandUICharacterManager.
            GameObject playerUnit = (GameObject)NGUITools.AddChild(UICharacterParent, UICharacterBar);
            m_PlayerCharacter = playerUnit.GetComponent<IslandUICharacterManager>();
            m_PlayerCharacter.SetCharacterData(player);
            m_PlayerCharacter.UpdateHeroInfo();
        }
        
        /// <summary>
        /// Picks one of three builds: a live combat ship, a live Support ship, or debris when
        /// currentHealth is 0 or less. Every result is set to idle and disabled before it is
        /// returned.
        /// </summary>
        private Ship AddUnitToScene(UnitData uData)
        {   
            Vector3 position = MapManager.Instance.GetPositionByCellIndex(uData.MapPosition);
            
            Ship ship = null;
            GameObject prefab = PrefabsLibrary.Instance.GetShipPrefab(uData.shipType);
            
            if(uData.currentHealth > 0)
            {
                GameObject ShipBody = (GameObject)Instantiate(prefab, position, Quaternion.identity);
                
                // Sail upgrade value is looked up for every live ship type; the cannon and powder
                // values apply only to non-Support ships.
                int sailLevel = ShipUpgrater.GetUpgrade(uData.shipType, UpgradeTypes.Sail, uData.sailUpgradeLvl).Value;
                
                // Support ships use the Support component and a heal-power upgrade, while all
                // other types use ShootShip with cannon and powder upgrades.
                if(uData.shipType != ShipTypes.Support)
                {
                    int powderLevel = ShipUpgrater.GetUpgrade(uData.shipType, UpgradeTypes.GunPowder, uData.powderUpgradeLvl).Value;
                    int damageLevel = ShipUpgrater.GetUpgrade(uData.shipType, UpgradeTypes.Cannons, uData.cannonsUpgradeLvl).Value;
                    
                    ShootShip shipComponent = ShipBody.GetComponent<ShootShip>();
                    shipComponent.Init(uData.id, ObjectTypes.Ship, uData.MapPosition, uData.level, uData.health, uData.currentHealth, 0, true, 
                                       uData.unitName, uData.shipType, uData.experience, uData.bodyUpgradeLvl, 
                                       uData.sailUpgradeLvl, sailLevel, uData.cannonsUpgradeLvl, uData.powderUpgradeLvl, powderLevel, damageLevel,
                                       uData.sailColor, uData.sailDecal, uData.sailDecalColor
                                       );
                    ship = shipComponent;
                }
                else
                {
                    int healLevel = ShipUpgrater.GetUpgrade(uData.shipType, UpgradeTypes.HealPower, uData.healPowerUpgradeLvl).Value;
                    
                    Support support = ShipBody.GetComponent<Support>();
                    support.Init(uData.id, uData.MapPosition, uData.level, uData.health, uData.currentHealth, 0, true, 
                                 uData.unitName, uData.shipType, uData.experience, uData.bodyUpgradeLvl, 
                                 uData.sailUpgradeLvl, sailLevel, uData.healPowerUpgradeLvl, healLevel,
                                 uData.sailColor, uData.sailDecal, uData.sailDecalColor
                                 );
                    ship = support;
                }
            }
            else
            {
                // For a wreck these components are read from the prefab asset itself; only the
                // debris object is instantiated.
                Ship shipComponent = prefab.GetComponent<Ship>();
                ShipAnimationManager animationManager = prefab.GetComponent<ShipAnimationManager>();
                
                GameObject debrisObj = (GameObject)Instantiate(animationManager.DebrisPrefab, position, Quaternion.identity);
                
                // The debris gets a sphere collider of radius 1.2, plus new ShipDebris and
                // animation components that copy the PlacePrefab and HealthBatPrefab references
                // from the ship prefab.
                SphereCollider collider = debrisObj.AddComponent<SphereCollider>();
                collider.radius = 1.2f;
                
                ShipDebris debrisComponent = debrisObj.AddComponent<ShipDebris>();                            
                debrisComponent.AnimManager = debrisObj.AddComponent<ShipDebrisAnimationManager>();
                debrisComponent.AnimManager.PlacePrefab = animationManager.PlacePrefab;                                        
                debrisComponent.HealthBatPrefab = shipComponent.HealthBatPrefab;                   
                
                debrisComponent.Init(uData.id, uData.MapPosition, uData.shipType, uData.unitName, uData.level);
                ship = debrisComponent;
            }

            // Disabling the component stops its Unity update callbacks, so the unit stays in place
            // in the idle pose.
            ship.GetAnimationManager().Idle();
            ship.enabled = false;

            return ship;
        }
        
        private void FlagAnimationEndHandler()
        {
            // Resets the camera once more before zooming, so the zoom always starts from the same
            // point.
            Camera.main.transform.localPosition = m_CameraStartPosition;
            CameraManager.Instance.ZoomCameraToValue(m_CameraEndPosition, OnCameraMoveEnd);

            // Island music starts here, since Awake stopped all audio.
            AudioManager.Instance.PlayRandomShuffleSound(AudioManager.Instance.IslandMusics);
        }

        private void FlagAnimationMoveHandler()
        {
            Camera.main.transform.localPosition = m_CameraStartPosition;
        }
        
        private void OnCameraMoveEnd()
        {
            // The zoom is complete, so the HUD hidden by Start is shown again.
            CameraManager.BlockMoving = false;
            DisableInput = false;

            // The icon is loaded only after the character bar exists, which LoadIsland guarantees
            // before the flag moves.
            if (PlayerFacebookID!=string.Empty)
            m_PlayerCharacter.LoadIcon(PlayerFacebookID, -1);
        }

        /// <summary>
        /// Registered with the ToIsland button in Start.
        /// </summary>
        private void OnClose(object sender)
        {
           Close();
        }

        #endregion

        #region Public members

        /// <summary>
        /// Clears the shared Facebook ID first, so the next island scene does not load this
        /// player's icon.
        /// </summary>
        public void Close()
        {
            PlayerFacebookID = string.Empty;
            // Replaces the current scene with the "Player_island" level.
            Application.LoadLevel("Player_island");
        }
        #endregion
    }
}
