// Test support: the Player_island scene as the editor holds it, built after the start has loaded "Player_island".
using System;
using System.Collections.Generic;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;

namespace Pirates.Tests
{
    public static class IslandScene
    {
        // Starts the game and loads the island against the shipped server data, the player data changed by `change` first.
        public static PlayerData Start(Action<ISFSObject> change = null)
        {
            StartGame(change);
            return Load();
        }

        // Game.StartGame() with the shipped player data changed by `change` (if given); the island is not loaded yet.
        public static PlayerData StartGame(Action<ISFSObject> change)
        {
            if (change == null)
                return Game.StartGame();
            Game.Reset();
            ISFSObject data = Game.Shipped("ResponseFullPlayerData");
            change(data);
            GameServer.Answer("RequestFullPlayerData", data);
            Game.BuildStartScene();
            if (!EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Player_island", 600))
                throw new InvalidOperationException("The start did not load Player_island:\n" + string.Join("\n", EngineLoop.Logs));
            return GameSettings.Instance.Player;
        }

        // After Game.StartGame()/StartGame(change) (and the test's own answers): builds the scene and runs until the island is up (buildings
        // loaded, input given back), tapping away the tips it shows on the way as a player would.
        public static PlayerData Load()
        {
            Build();
            bool up = EngineLoop.RunUntil(() =>
            {
                Input.MouseButtonsDown.Clear();
                if (UnityEngine.Object.FindObjectOfType<TutorialInformation>() == null)
                    return IslandManager.BuildingsAreLoaded && IslandManager.Instance.LoadingIsFinished;
                Input.MouseButtonsDown.Add(0);
                return false;
            }, 600);
            Input.MouseButtonsDown.Clear();
            if (!up)
                throw new InvalidOperationException("The island did not come up:\n" + string.Join("\n", EngineLoop.Logs)
                    + "\nRequests: " + string.Join(", ", GameServer.Requests.ConvertAll(r => r.Name)));
            return GameSettings.Instance.Player;
        }

        // The scene's root objects with the fields the editor sets on them; the roots wake in this order. The island map
        // (20x20 hexes): land to build on within 5 cells of (10,10), a ring of defence-ship places, water around.
        public static void Build()
        {
            IslandManager.BuildingsAreLoaded = false;
            var roots = new List<GameObject>();
            Add<WindowsController>(roots, "WindowsController");
            Add<Camera>(roots, "Main Camera", c =>
            {
                c.tag = "MainCamera";
                c.transform.rotation = Quaternion.Euler(50f, 0f, 0f);
                c.gameObject.AddComponent<CameraManager>();
            });
            Add<MapManager>(roots, "IslandMap", m =>
            {
                m.gameObject.AddComponent<BoxCollider>();
                m.ObscaleMaterials = new Material[5];
                for (int i = 0; i < m.ObscaleMaterials.Length; i++)
                    m.ObscaleMaterials[i] = new Material(Shader.Find("Standard")) { name = ((TileType)i).ToString() };
                m.SetMapSize(20, 20);
                foreach (Point p in m.GetCellsListOfType(ObstacleType.None))
                {
                    int d = m.CellsDistance(p, new Point(10, 10));
                    m.SetCellObstacleType(p, d <= 5 ? ObstacleType.Build : d <= 7 ? ObstacleType.UnitPlacement : ObstacleType.None);
                }
            });
            IslandWindowsManager windows = Add<IslandWindowsManager>(roots, "IslandWindowsManager", w => SceneSetup.Fill(w.gameObject.AddComponent<StringShow>()));
            windows.ConfirmScreenPrefab.gameObject.AddComponent<ConfirmScreenTools>();
            windows.ConfirmScreenOverlayPrefab.gameObject.AddComponent<ConfirmScreenTools>();
            var menu = Add<MainBuildingMenuManager>(roots, "MainBuildingMenu");
            var menuParent = new GameObject("BuildingMenuParent");
            menuParent.transform.SetParent(menu.transform, false);
            IslandManager island = Add<IslandManager>(roots, "IslandManager", m =>
            {
                var hexes = m.gameObject.AddComponent<HexGridController>();
                hexes.selectionHexPrefab = new GameObject[16];
                for (int i = 0; i < hexes.selectionHexPrefab.Length; i++)
                    hexes.selectionHexPrefab[i] = SceneSetup.Prefab<MeshRenderer>("SelectionHex" + (HexType)i);
                m.BuildingMenuParent = menuParent;
                SceneSetup.Fill(m.gameObject.AddComponent<IslandInputManager>());
                for (var t = (StructureTypes)0; t < StructureTypes.Max; t++)
                    m.PossibleStructureCount.Add(new StructureCount { BuildingType = t });
                m.NewMenu = Prefab<BuildingApplyMenu>();
                m.BuildingProgress = Prefab<BuildingProgressBar>();
                m.CollectMenu = Prefab<ResourceStructurePopUpMenu>();
                m.CollectMenu.gameObject.AddComponent<Animation>();
                m.GuildBonus = Prefab<ResourceStructurePopUpMenu>();
                m.GuildBonus.gameObject.AddComponent<Animation>();
                m.BeginersPackUnitReceiveObj = SceneSetup.Prefab<Transform>("BeginersPackUnitReceive");
                m.ShipWaterIdleEffect = SceneSetup.Prefab<Transform>("ShipWaterIdleEffect");
                m.StructureHealthBarPrefab = SceneSetup.Prefab<HealthBarController>("StructureHealthBar");
                m.OceanIslandMaterial = new Material((Shader)null);
                m.OceanTropicsMaterial = new Material((Shader)null);
                m.OceanVulcanicMaterial = new Material((Shader)null);
            });
            UnityEngine.Object.DestroyImmediate(island.TutorialObj.gameObject);
            island.TutorialObj = null;
            island.ShipOcean.gameObject.SetActive(false);
            foreach (CrystalsAnimation a in island.ResourceAnimations) a.gameObject.SetActive(false);
            Add<GuildTournamentTimer>(roots, "GuildTournamentTimer");
            Add<ChatManager>(roots, "ChatManager");
            IslandUIManager ui = Add<IslandUIManager>(roots, "IslandUIManager", u =>
            {
                u.UICharacterBar = SceneSetup.Prefab<IslandUICharacterManager>("UICharacterBar");
                u.UICharacterBar.AddComponent<BoxCollider>();
            });
            ui.gameObject.AddComponent<Timer>();
            foreach (GameObject root in roots)
                foreach (UIButtonClick button in root.GetComponentsInChildren<UIButtonClick>(true))
                    if (button.GetComponent<Collider>() == null) button.gameObject.AddComponent<BoxCollider>();
            ui.DefenceUnitsSelection.gameObject.SetActive(false);
            ui.ConfirmScreen.gameObject.SetActive(false);
            ui.OverlayConfirmScreen.gameObject.SetActive(false);
            foreach (GameObject root in roots)
            {
                if (root.GetComponent<Camera>() == null && root.GetComponent<MapManager>() == null && root.GetComponent<IslandManager>() == null)
                    root.transform.position = UiPlace;
                root.SetActive(true);
            }
        }

        // Where the UI roots sit, away from the island: the stand-in's raycasts see every collider, Unity's layers don't.
        static readonly Vector3 UiPlace = new Vector3(0f, -1000f, 0f);

        // One finger on the island at a world point for one frame (IslandInputManager reads touches and mousePosition).
        public static void Touch(Vector3 world, TouchPhase phase)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            Input.mousePosition = new Vector3(screen.x, screen.y, 0f);
            Input.touches = new[] { new UnityEngine.Touch { position = Input.mousePosition, phase = phase } };
            EngineLoop.Step();
            Input.touches = new UnityEngine.Touch[0];
        }

        // A tap on the island at a world point (e.g. a building's position: selects it and shows its menu).
        public static void Tap(Vector3 world)
        {
            Touch(world, TouchPhase.Began);
            Touch(world, TouchPhase.Ended);
        }

        // The selected building's menu button of that type (under IslandManager.BuildingMenuParent), or null.
        public static UIButtonClick MenuButton(IslandBuilding.MenuIconTypes type)
        {
            foreach (UIButtonClick button in IslandManager.Instance.BuildingMenuParent.GetComponentsInChildren<UIButtonClick>())
                if (button.name.StartsWith(type + "(", StringComparison.Ordinal)) return button;
            return null;
        }

        // An inactive root object carrying T; `setup` sets the fields that differ from what SceneSetup fills in.
        static T Add<T>(List<GameObject> roots, string name, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            T c = go.AddComponent<T>();
            if (setup != null) setup(c);
            SceneSetup.Fill(c);
            roots.Add(go);
            return c;
        }

        static T Prefab<T>() where T : Component { return SceneSetup.Prefab<T>().GetComponent<T>(); }
    }
}
