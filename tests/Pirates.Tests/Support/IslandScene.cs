// Test support: the Player_island scene as the editor holds it, built after the start has loaded "Player_island".
using System;
using System.Collections.Generic;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.tabs;
using melritec.unity.pirates.tabs.dailyLogin;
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
        // Starts the game and loads the island against the shipped server data, the player data changed by `change` first, the
        // scene completed by `scene` (see Load).
        public static PlayerData Start(Action<ISFSObject> change = null, Action scene = null)
        {
            Game.StartGame(change);
            return Load(scene);
        }

        // After Game.StartGame(change) (and the test's own answers): builds the scene, lets `scene` complete it (its objects
        // awake, not started yet), and runs until `up` (default: the island is up, buildings loaded, input given back), see RunTapping.
        public static PlayerData Load(Action scene = null, Func<bool> up = null)
        {
            Build();
            if (scene != null)
                scene();
            if (!RunTapping(up ?? (() => IslandManager.BuildingsAreLoaded && IslandManager.Instance.LoadingIsFinished)))
                throw new InvalidOperationException("The island did not come up:\n" + string.Join("\n", EngineLoop.Logs)
                    + "\nRequests: " + string.Join(", ", GameServer.Requests.ConvertAll(r => r.Name)));
            return GameSettings.Instance.Player;
        }

        // Runs a frame, then frames (at most 600) until `up` holds with no tip on screen, tapping the tips away as a player would (not
        // the tutorial's: it waits for its own steps).
        public static bool RunTapping(Func<bool> up)
        {
            EngineLoop.Step();
            bool done = EngineLoop.RunUntil(() =>
            {
                Input.MouseButtonsDown.Clear();
                bool tip = UnityEngine.Object.FindObjectOfType<TutorialInformation>() != null && TutorialManager.Instance == null;
                if (tip)
                    Input.MouseButtonsDown.Add(0);
                return !tip && up();
            }, 600);
            Input.MouseButtonsDown.Clear();
            return done;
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
            Shop(windows.ShopWindowPrefab);
            Daily(windows);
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
            Add<ObjectInfoController>(roots, "ObjectInfoController");
            var views = new List<GameObject>(roots);
            foreach (System.Reflection.FieldInfo f in typeof(IslandWindowsManager).GetFields())
                if (f.GetValue(windows) is Component prefab) views.Add(prefab.gameObject);
            foreach (GameObject view in views)
                foreach (UIButtonClick button in view.GetComponentsInChildren<UIButtonClick>(true))
                    if (button.GetComponent<Collider>() == null)
                    {
                        button.gameObject.AddComponent<BoxCollider>();
                        new GameObject("Background", typeof(UISprite)).transform.SetParent(button.transform, false);
                    }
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

        // Opens the daily window from the island's button and selects its tab of type T.
        public static T DailyTab<T>() where T : TabObject
        {
            IslandUIManager.Instance.QuestsButton.CallMouseUpEvent();
            EngineLoop.Run(5);
            T tab = UnityEngine.Object.FindObjectOfType<T>();
            tab.ClickHandler.CallMouseUpEvent();
            return tab;
        }

        // The daily window (IslandUIManager.QuestsButton): quests, monthly-login and time-login tabs; the reward window's gold icon.
        static void Daily(IslandWindowsManager windows)
        {
            var quests = SceneSetup.Prefab<TabObjectQuests>().GetComponent<TabObjectQuests>();
            quests.ItemPrefab.ClaimBtn.gameObject.AddComponent<BoxCollider>();
            quests.ItemPrefab.ShowBtn.gameObject.AddComponent<BoxCollider>();
            quests.RewardAnimation = SceneSetup.Prefab<AchivementItemRewardAnimationController>().GetComponent<AchivementItemRewardAnimationController>();
            quests.RewardAnimation.gameObject.AddComponent<Animation>();
            DailyLoginTabsManager window = windows.QuestsWindowPrefab;
            window.Tabs = new TabObject[] { quests, SceneSetup.Prefab<TabObjectMonthlyLogin>().GetComponent<TabObjectMonthlyLogin>(),
                SceneSetup.Prefab<TabObjectTimeLogin>().GetComponent<TabObjectTimeLogin>() };
            foreach (TabObject tab in window.Tabs)
                tab.transform.SetParent(window.transform, false);
            UILoginRewardWindow reward = windows.LoginRewardWindowPrefab;
            reward.RewardIconParams = new[] { new UILoginRewardWindow.RewardIconParam { RewardType = "Resource", RewardID = 1, SpriteName = "coin" } };
            reward.BoxParticleScales = reward.StarsParticleScales = new[] { Vector3.one };
        }

        // The shop prefab: main-page tab buttons and, per content tab, a grid with its items (the buildings tab's are the test's:
        // VillaIsland.BuyFromShop).
        static void Shop(IslandShopManager shop)
        {
            shop.gameObject.AddComponent<UIAnchor>();
            UnityEngine.Object.DestroyImmediate(shop.BeginnerSetItem.gameObject);
            shop.BeginnerSetItem = ShopItem<IslandBeginnersSetCrystalPackItem>(i => { }).GetComponent<IslandBeginnersSetCrystalPackItem>();
            foreach (UIElement_Shop_MainPage_Tab tab in shop.MainPageTabs)
                tab.gameObject.AddComponent<UIButtonClick>();
            shop.ContentTabs.Add(ShopTab<UIElement_Shop_Tab_Treasures>(shop, IslandShopManager.TabTypes.Treasures,
                ShopItem<IslandFillResourcesItem>(i => i.Resource = ResourceTypes.Gold),
                ShopItem<IslandCrystalPackItem>(i => { i.Id = "1"; i.AndroidPackType = CrystallPacksData.CrystalPackTypes.Android_Pack_Starter; })));
            shop.ContentTabs.Add(ShopTab<UIElement_Shop_Tab_Buildings>(shop, IslandShopManager.TabTypes.Buildings));
            shop.ContentTabs.Add(ShopTab<IslandShopTab>(shop, IslandShopManager.TabTypes.Defence));
            shop.ContentTabs.Add(ShopTab<IslandShopTab>(shop, IslandShopManager.TabTypes.Decorations));
            shop.ContentTabs.Add(ShopTab<UIElement_Shop_Tab_HeroItems>(shop, IslandShopManager.TabTypes.HeroItems,
                ShopItem<IslandHeroItemsShopItem>(i => i.ItemType = InventoryItemType.Spyglass)));
            shop.ContentTabs.Add(ShopTab<UIElement_Shop_Tab_Shields>(shop, IslandShopManager.TabTypes.Shields,
                ShopItem<IslandShieldShopItem>(i => i.ResourceType = ResourceTypes.Crystals)));
        }

        static IslandShopTab ShopTab<T>(IslandShopManager shop, IslandShopManager.TabTypes type, params GameObject[] items) where T : IslandShopTab
        {
            GameObject tab = SceneSetup.Prefab<T>(type.ToString());
            foreach (GameObject item in items)
                item.transform.SetParent(tab.transform.GetChild(0), false);
            tab.transform.SetParent(shop.transform, false);
            return tab.GetComponent<T>();
        }

        public static GameObject ShopItem<T>(Action<T> setup) where T : Component
        {
            GameObject item = SceneSetup.Prefab<T>();
            item.AddComponent<UIButtonClick>();
            setup(item.GetComponent<T>());
            return item;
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

        // A message string of that localization key is on screen (its text up to the first argument).
        public static bool Shows(string key)
        {
            string text = LocalizationManager.GetText(key);
            int arg = text.IndexOf("{0}", StringComparison.Ordinal);
            foreach (UILabel label in WindowsManager.Instance.InstantiateRoot.GetComponentsInChildren<UILabel>())
                if (arg < 0 ? label.text == text : label.text.StartsWith(text.Substring(0, arg), StringComparison.Ordinal))
                    return true;
            return false;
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
