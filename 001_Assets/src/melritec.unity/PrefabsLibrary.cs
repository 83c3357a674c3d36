using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Ships.Cannonballs;
using BattleStructures = melritec.unity.pirates.Battle.BattleObjects.Structures;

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
                if (prefab.transform.childCount == 0)
                    new GameObject("Model").transform.SetParent(prefab.transform, false);
                IslandBuilding building = prefab.GetComponent<IslandBuilding>();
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
                prefab.AddComponent<UISprite>();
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
            return LoadPrefab(m_SHIPS_RPATH + type, GetShipComponent(type));
        }

        public GameObject GetShipUpgradePrefab(ShipTypes ship, UpgradeTypes upgrade, int level)
        {
            return LoadPrefab(string.Format("{0}{1}/Upgrades/{2}_{3}", m_SHIPS_RPATH, ship, upgrade, level), null);
        }

        public GameObject CreateBattlStructure(StructureTypes type, int level, Vector3 position)
        {
            GameObject prefab = LoadPrefab(string.Format("{0}{1} Lvl_{2}", m_BATTLE_STRUCTURES_RPATH, type, level), GetBattleStructureComponent(type));
            return Instantiate(prefab, position, Quaternion.identity);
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
