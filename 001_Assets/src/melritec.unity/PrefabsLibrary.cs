using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using melritec.unity.pirates.Battle.BattleObjects.Ships.Cannonballs;
using BattleStructures = melritec.unity.pirates.Battle.BattleObjects.Structures;
using HealthBarController = melritec.unity.pirates.Battle.BattleObjects.HealthBarController;

namespace melritec.unity
{
    public class PrefabsLibrary : MonoBehaviour
    {
        [Serializable]
        public class BuildingPrefabs
        {
            public List<IslandBuilding> BuildingsLevels = new List<IslandBuilding>();
        }

        public static PrefabsLibrary Instance;

        public UILabel NameLabel;
        public UILabel NameLabelOnBuilding;
        public IslandPirateController[] piratesPrefabs;
        public GameObject RumCollectEffect;
        public GameObject GoldCollectEffect;
        public GameObject BuildingRepairingAnimationPrefab;
        public GameObject ConstructionCompleteEffect;
        public GameObject WaterPlaceEffect;
        public GameObject IslandPlaceEffect;
        public GameObject TutorialPrefab;
        public GameObject TutorialUtilsPrefab;
        public AudioManager AudioManager;
        public GameObject ConnectionLostWnd;
        public SFSResponseReciver ResponseReciver;

        [NonSerialized]
        public BuildingPrefabs[] BuildingsPrefabs;

        private const string m_SHIPS_RPATH = "Prefabs/Ships/";
        private const string m_BATTLE_STRUCTURES_RPATH = "Prefabs/Battle/Structures/";
        private const string m_BATTLE_EFFECTS_RPATH = "Prefabs/Battle/Effects/";
        private const string m_ISLAND_RPATH = "Prefabs/Island/";
        private const string m_GUILD_ICON_RPATH = "Prefabs/Guild/GuildIcon";
        private const string m_ISLAND_GUILD_ICON_RPATH = "Prefabs/Guild/IslandGuildIcon";

        private readonly Dictionary<string, GameObject> m_LoadedAssets = new Dictionary<string, GameObject>();

        private void Awake()
        {
            Instance = this;
            ResetBuildingsPrefabs();
        }

        public static string GetBuildingHomePath(StructureClass structureClass, string structureName)
        {
            return m_ISLAND_RPATH + structureClass + "/" + structureName;
        }

        public StructureClass GetBuildingClass(StructureTypes type)
        {
            switch (type)
            {
                case StructureTypes.CannonTower:
                case StructureTypes.MortarTower:
                case StructureTypes.MagicTower:
                case StructureTypes.BigBomb:
                case StructureTypes.SmallBomb:
                case StructureTypes.Buoy:
                    return StructureClass.Defence;
                case StructureTypes.Banner:
                    return StructureClass.Decorations;
                default:
                    return StructureClass.Buildings;
            }
        }

        #region Island

        public IslandBuilding GetIslandStructure(StructureTypes type, int level = 0)
        {
            List<IslandBuilding> levels = BuildingsPrefabs[(int)type].BuildingsLevels;
            StructureClass structureClass = GetBuildingClass(type);
            for (int i = levels.Count; i <= level; i++)
            {
                string path = string.Format("{0}/{1} Lvl_{2}", GetBuildingHomePath(structureClass, type.ToString()), type, i + 1);
                GameObject prefab = LoadPrefab(path, GetIslandBuildingComponent(type));
                IslandBuilding building = prefab.GetComponent<IslandBuilding>();
                if (prefab.transform.childCount == 0)
                    AddBuildingView(building);
                building.CurBuildingType = type;
                building.CurBuildingClass = structureClass;
                levels.Add(building);
            }
            return levels[level];
        }

        public IslandBuilding CreateIslandStructure(StructureTypes type, int level, Vector3 position)
        {
            return Instantiate(GetIslandStructure(type, level - 1), position, Quaternion.identity);
        }

        public UIButtonClick GetBuildingMenu(int type)
        {
            GameObject prefab = LoadPrefab(m_ISLAND_RPATH + "BuildingMenu/" + (IslandBuilding.MenuIconTypes)type, typeof(UIButtonClick));
            if (prefab.GetComponent<UISprite>() == null)
            {
                prefab.AddComponent<UISprite>();
                prefab.AddComponent<BoxCollider>();
            }
            return prefab.GetComponent<UIButtonClick>();
        }

        public GameObject GetBuidlingDebris(int debrisType, int level, StructureTypes type)
        {
            return LoadPrefab(string.Format("{0}/Debris/Debris_{1}_{2}", GetBuildingHomePath(GetBuildingClass(type), type.ToString()), debrisType, level), null);
        }

        public GameObject GetTowerDebris(int towerType, int level, StructureTypes type)
        {
            return LoadPrefab(string.Format("{0}/Debris/TowerDebris_{1}_{2}", GetBuildingHomePath(GetBuildingClass(type), type.ToString()), towerType, level), null);
        }

        public GuildIconController CreateGuildIcon(GameObject parent, float scale)
        {
            return CreateGuildIcon(m_GUILD_ICON_RPATH, parent, scale);
        }

        public GuildIconController CreateIslandGuildIcon(GameObject parent, float scale = 1f)
        {
            return CreateGuildIcon(m_ISLAND_GUILD_ICON_RPATH, parent, scale);
        }

        private GuildIconController CreateGuildIcon(string path, GameObject parent, float scale)
        {
            GameObject prefab = LoadPrefab(path, null);
            if (prefab.GetComponent<GuildIconController>() == null)
            {
                GameObject icon = new GameObject("Icon", typeof(MeshRenderer));
                icon.transform.SetParent(prefab.transform, false);
                prefab.AddComponent<GuildIconController>().Icon = icon;
            }
            GameObject iconObj = NGUITools.AddChild(parent, prefab);
            iconObj.transform.localScale = Vector3.one * scale;
            return iconObj.GetComponent<GuildIconController>();
        }

        private void AddBuildingView(IslandBuilding building)
        {
            AddChild(building.gameObject, "Model").AddComponent<MeshRenderer>();
            building.LabelParent = AddChild(AddChild(building.gameObject, "UI"), "LabelParent").AddComponent<UIPanel>();
            building.BuilderPositions.Add(AddChild(building.gameObject, "BuilderPosition"));
            building.gameObject.AddComponent<BoxCollider>();
            building.gameObject.AddComponent<Timer>();
            building.ScaffoldingName = string.Empty;
            if (building is ResourceStructure)
            {
                for (int i = 0; i < 3; i++)
                {
                    building.StateList.Add(AddChild(building.gameObject, "State" + i));
                    building.StateList[i].SetActive(false);
                }
            }
            Builder builder = building as Builder;
            if (builder != null)
            {
                builder.StartPosition = AddChild(building.gameObject, "StartPosition");
                builder.AddPirateCreatePositionn = AddChild(building.gameObject, "AddPirateCreatePosition");
                builder.AddPirateStartPosition = AddChild(building.gameObject, "AddPirateStartPosition");
                builder.PiratePrefab = GetBuilderPirate();
            }
        }

        private IslandPirateBuilderController GetBuilderPirate()
        {
            GameObject prefab = LoadPrefab(m_ISLAND_RPATH + "Pirates/Builder", typeof(IslandPirateBuilderController));
            IslandPirateBuilderController pirate = prefab.GetComponent<IslandPirateBuilderController>();
            if (pirate.Agent == null)
            {
                pirate.Agent = prefab.AddComponent<UnityEngine.AI.NavMeshAgent>();
                prefab.AddComponent<Animator>();
                pirate.IdleAnimation = "Idle";
                pirate.WalkAnimation = "Walk";
                pirate.BuildingAnimation = "Build";
            }
            return pirate;
        }

        private static GameObject AddChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static Type GetIslandBuildingComponent(StructureTypes type)
        {
            switch (type)
            {
                case StructureTypes.PiratePort: return typeof(Port);
                case StructureTypes.Shipyard: return typeof(Shipyard);
                case StructureTypes.Dock: return typeof(Dock);
                case StructureTypes.Villa: return typeof(Villa);
                case StructureTypes.RumFactory: return typeof(RumFactory);
                case StructureTypes.BuilderHut: return typeof(Builder);
                case StructureTypes.Warehouse: return typeof(Warehouse);
                case StructureTypes.PirateStash: return typeof(PirateStash);
                case StructureTypes.Laboratory: return typeof(Laboratory);
                case StructureTypes.HeroHouse: return typeof(HeroHome);
                case StructureTypes.Guild: return typeof(Tavern);
                case StructureTypes.Banner: return typeof(Decoration);
                case StructureTypes.ResourceMiner:
                case StructureTypes.ResourceDigger: return typeof(ResourceStructure);
                case StructureTypes.Manufactory: return typeof(Manufactory);
                case StructureTypes.Armory: return typeof(Armory);
                case StructureTypes.Forge: return typeof(Forge);
                case StructureTypes.CannonTower: return typeof(CannonTower);
                case StructureTypes.MortarTower: return typeof(MortarTower);
                case StructureTypes.MagicTower: return typeof(MagicTower);
                case StructureTypes.BigBomb: return typeof(IslandBigBomb);
                case StructureTypes.SmallBomb: return typeof(SmallBomb);
                case StructureTypes.Buoy: return typeof(Buoy);
                default: return typeof(IslandBuilding);
            }
        }

        #endregion

        #region Battle

        public GameObject GetShipPrefab(ShipTypes type)
        {
            return LoadBattlePrefab(m_SHIPS_RPATH + type, GetShipComponent(type));
        }

        public GameObject GetShipUpgradePrefab(ShipTypes ship, UpgradeTypes upgrade, int level)
        {
            GameObject prefab = LoadPrefab(string.Format("{0}{1}/Upgrades/{2}_{3}", m_SHIPS_RPATH, ship, upgrade, level), null);
            if (upgrade == UpgradeTypes.Sail && prefab.GetComponent<ShipSailsPlacement>() == null)
                prefab.AddComponent<ShipSailsPlacement>().SailsRenderer = prefab.AddComponent<MeshRenderer>();
            if (upgrade == UpgradeTypes.Cannons && prefab.GetComponent<ShipCannonPlacement>() == null)
                prefab.AddComponent<ShipCannonPlacement>().CannonPlacements = Guns(prefab);
            return prefab;
        }

        public GameObject CreateBattlStructure(StructureTypes type, int level, Vector3 position)
        {
            GameObject prefab = LoadBattlePrefab(string.Format("{0}{1} Lvl_{2}", m_BATTLE_STRUCTURES_RPATH, type, level), GetBattleStructureComponent(type));
            return Instantiate(prefab, position, Quaternion.identity);
        }

        private GameObject LoadBattlePrefab(string path, Type component)
        {
            GameObject prefab = LoadPrefab(path, component);
            if (prefab.GetComponent<Collider>() == null)
                AddBattleView(prefab.GetComponent<BattleObject>());
            return prefab;
        }

        // A battle object's view: collider, mesh and animation on it, its animation manager (its field's type; a plain
        // structure's one) with effect prefabs, and the parts of its kind: shadow and trail, health bar, upgrades, cannonball, guns.
        private void AddBattleView(BattleObject obj)
        {
            GameObject view = obj.gameObject;
            view.AddComponent<BoxCollider>();
            view.AddComponent<MeshFilter>();
            view.AddComponent<Animation>();
            System.Reflection.FieldInfo animField = obj.GetType().GetField("AnimManager");
            var anim = (AnimationManager)view.AddComponent(animField.FieldType.IsAbstract ? typeof(StructureAnimationManager) : animField.FieldType);
            animField.SetValue(obj, anim);
            anim.DestroyPrefab = LoadPrefab(m_BATTLE_EFFECTS_RPATH + "Destroy", null);
            anim.DebrisPrefab = LoadPrefab(m_BATTLE_EFFECTS_RPATH + "Debris", typeof(Animation));
            var shipAnim = anim as ShipAnimationManager;
            if (shipAnim != null)
            {
                shipAnim.ShadowObj = AddChild(view, "Shadow");
                shipAnim.ShadowObj.AddComponent<ParticleSystem>();
                shipAnim.TrailGenerator = AddChild(view, "Trail").AddComponent<ShipTrailGenerator>();
                shipAnim.PlacePrefab = LoadPrefab(m_BATTLE_EFFECTS_RPATH + "Place", null);
            }
            var shootAnim = anim as ShootShipAnimationManager;
            if (shootAnim != null)
                shootAnim.HitPrefab = LoadPrefab(m_BATTLE_EFFECTS_RPATH + "Hit", null);
            var health = obj as BattleObjectHealth;
            if (health != null)
            {
                health.HealthBatPrefab = LoadPrefab(m_BATTLE_EFFECTS_RPATH + "HealthBar", typeof(HealthBarController));
                HealthBarController bar = health.HealthBatPrefab.GetComponent<HealthBarController>();
                if (bar.BarTexture == null)
                {
                    bar.BarTexture = AddChild(bar.gameObject, "Bar").AddComponent<UISprite>();
                    bar.PosibleDemageTex = AddChild(bar.gameObject, "PossibleDamage").AddComponent<UISprite>();
                    bar.BarBGTex = AddChild(bar.gameObject, "Background").AddComponent<UISprite>();
                }
            }
            var ship = obj as Ship;
            if (ship != null)
                ship.UpgradesParent = AddChild(view, "Upgrades");
            var shooter = obj as ShootShip;
            if (shooter != null)
            {
                shooter.CannonBallPrefab = LoadPrefab(m_BATTLE_EFFECTS_RPATH + "CannonBall", typeof(CannonBall));
                CannonBall ball = shooter.CannonBallPrefab.GetComponent<CannonBall>();
                if (ball.Trail == null)
                    (ball.Trail = AddChild(ball.gameObject, "Trail")).AddComponent<TrailRenderer>();
            }
            var tower = obj as BattleStructures.Tower;
            if (tower != null)
            {
                tower.ShootPositions = Guns(view);
                tower.RepairEffectParentObj = AddChild(view, "Repair");
                tower.RepairEffectPrefab = LoadPrefab(m_BATTLE_EFFECTS_RPATH + "Repair", null);
            }
        }

        private static ShootShip.ShootingPos[] Guns(GameObject view)
        {
            return new[] { new ShootShip.ShootingPos
            {
                ShootDir = AddChild(view, "ShootDir").transform,
                Cannons = new[] { AddChild(view, "Cannon").AddComponent<Animation>().transform }
            } };
        }

        private static Type GetShipComponent(ShipTypes type)
        {
            switch (type)
            {
                case ShipTypes.Scout: return typeof(Scout);
                case ShipTypes.Light: return typeof(LightShip);
                case ShipTypes.Support: return typeof(Support);
                case ShipTypes.Assault: return typeof(Assault);
                case ShipTypes.Artillery: return typeof(SplashDamageShip);
                case ShipTypes.Shark: return typeof(Shark);
                case ShipTypes.BlackPearl: return typeof(BlackPearl);
                case ShipTypes.Dragon: return typeof(Dragon);
                case ShipTypes.Vampire: return typeof(Vampire);
                case ShipTypes.Berserk: return typeof(Berserk);
                case ShipTypes.Phoenix: return typeof(Phoenix);
                default: return typeof(ShootShipAnim);
            }
        }

        private static Type GetBattleStructureComponent(StructureTypes type)
        {
            switch (type)
            {
                case StructureTypes.CannonTower:
                case StructureTypes.MortarTower: return typeof(BattleStructures.Tower);
                case StructureTypes.MagicTower: return typeof(BattleStructures.MagicTower);
                case StructureTypes.BigBomb: return typeof(BattleStructures.BigBomb);
                case StructureTypes.SmallBomb: return typeof(BattleStructures.SmallBomb);
                case StructureTypes.Buoy: return typeof(BattleStructures.Buoy);
                default: return typeof(Structure);
            }
        }

        #endregion

        public void ClearLoadedAssets()
        {
            m_LoadedAssets.Clear();
            ResetBuildingsPrefabs();
            UnityEngine.Resources.UnloadUnusedAssets();
        }

        private void ResetBuildingsPrefabs()
        {
            BuildingsPrefabs = new BuildingPrefabs[(int)StructureTypes.Max];
            for (int i = 0; i < BuildingsPrefabs.Length; i++)
                BuildingsPrefabs[i] = new BuildingPrefabs();
        }

        private GameObject LoadPrefab(string path, Type component)
        {
            GameObject prefab;
            if (!m_LoadedAssets.TryGetValue(path, out prefab) || prefab == null)
            {
                prefab = UnityEngine.Resources.Load<GameObject>(path);
                if (component != null && prefab.GetComponent(component) == null)
                    prefab.AddComponent(component);
                m_LoadedAssets[path] = prefab;
            }
            return prefab;
        }
    }
}
