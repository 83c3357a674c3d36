using System;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.ui.island.shipShop;
using melritec.unity.pirates.ui.island.shipUpgrade;
using melritec.unity.pirates.ui.island.playerCharacter;
using melritec.unity.pirates.ui.island.playerInventory;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.ui.shipManager;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    // The island with the ship tables the shipyard, dock and hero windows read; `change` edits the player data first.
    static class ShipIsland
    {
        public static PlayerData Start(Action<ISFSObject> change = null)
        {
            Game.StartGame(data =>
            {
                var upgrades = new SFSArray();
                foreach (string ship in new[] { "Scout", "Light" })
                    foreach (string type in new[] { "Body", "Sail", "GunPowder", "Cannons" })
                        for (int level = 0; level < 3; level++)
                            upgrades.AddSFSObject(GameServer.FromJson(string.Format("{{\"shipType\": \"{0}\", \"upgradeType\": \"{1}\", \"items\": \"\", "
                                + "\"upgradeLevel\": {2}, \"goldCost\": {3}, \"value\": {4}, \"upgradeSeconds\": 60}}", ship, type, level, 300 * level, 100 + 10 * level)));
                data.PutSFSArray("info_ships_upgrades", upgrades);
                if (change != null) change(data);
            });
            SceneSetup.Add<ShipCustomizer>("ShipCustomizer", c => c.Decals = Array.ConvertAll(new int[(int)ShipCustomizer.DecalTypes.Max], i => (Texture)new Texture2D(1, 1)));
            GameObject placer = SceneSetup.Prefab<DefenceUnitPlacer>("DefenceUnitPlacer");
            PlayerData player = IslandScene.Load();
            UIDefenceUnitSelection selection = IslandUIManager.Instance.DefenceUnitsSelection;
            UnityEngine.Object.DestroyImmediate(selection.UnitPlacer.gameObject);
            selection.UnitPlacer = UnityEngine.Object.Instantiate(placer).GetComponent<DefenceUnitPlacer>();
            EngineLoop.Run(1);
            return player;
        }

        // A window prefab's NGUI buttons as the editor holds them: collider and background sprite.
        public static T Buttons<T>(T window) where T : Component
        {
            foreach (var button in window.GetComponentsInChildren<UIButtonClick>(true))
            {
                if (button.GetComponent<Collider>() != null) continue;
                button.gameObject.AddComponent<BoxCollider>();
                new GameObject("Background", typeof(UISprite)).transform.SetParent(button.transform, false);
            }
            return window;
        }

        // Opens the ship shop from the shipyard's menu, its prefab completed as the editor holds it.
        public static UIShipShop ShipShop()
        {
            UIShipShop prefab = IslandWindowsManager.Instance.ShipShopWindowPrefab;
            Cells(prefab.ShipSelection);
            prefab.ShipSelection.ShipShopRoot = prefab;
            prefab.cam.tag = "MainCamera";
            prefab.ScaffoldingObj.AddComponent<Animation>();
            prefab.BuildingAnim.AddComponent<Animation>();
            prefab.ConfirmScreenPrefab = Buttons(SceneSetup.Prefab<ConfirmScreen>().GetComponent<ConfirmScreen>()).gameObject;
            VillaIsland.ClickMenu(Shipyard.Instance, IslandBuilding.MenuIconTypes.ShipShopButton);
            return UIShipShop.Instance;
        }

        // Opens the manage-ships window from the shipyard's menu, its prefab completed as the editor holds it.
        public static UIShipUpgrade ShipUpgrade()
        {
            UIShipUpgrade prefab = IslandWindowsManager.Instance.ShipUpgradeWindowPrefab;
            for (int i = 0; i < prefab.UpgradeButtons.Length; i++)
            {
                UIUpgradeButton button = prefab.UpgradeButtons[i];
                button.TypeOfUpgrade = (UpgradeTypes)Math.Min(i, (int)UpgradeTypes.HealPower);
                button.ClickHandler = button.gameObject.AddComponent<UIButtonClick>();
            }
            Buttons(prefab);
            Cells(prefab.ShipSelection);
            prefab.ShipSelection.ShipUpgradeRoot = prefab;
            prefab.ModelCamera.tag = "MainCamera";
            prefab.ScaffoldingObj.AddComponent<Animation>();
            prefab.ConstructionAnim.AddComponent<Animation>();
            prefab.ConfirmScreenPrefab = Buttons(SceneSetup.Prefab<ConfirmScreen>().GetComponent<ConfirmScreen>()).gameObject;
            UIShipCustomize customize = prefab.ShipCustomizerManager;
            customize.DecalsScrollView.gameObject.AddComponent<UIPanel>();
            customize.DecalPrefab = SceneSetup.Prefab<UIDecalItem>();
            customize.DecalPrefab.AddComponent<UIButtonClick>();
            customize.ColorPickPrefab = SceneSetup.Prefab<UIShipColorItem>();
            customize.ColorPickPrefab.AddComponent<UIButtonClick>();
            prefab.UpgradePositions = Array.ConvertAll(new int[(int)ShipTypes.Max], i => new UIShipUpgrade.UpgradeViewPositions
            {
                BodyUpgradePosition = prefab.transform, CannonsUpgradePosition = prefab.transform,
                SailUpgradePosition = prefab.transform, PowderUpgradePosition = prefab.transform
            });
            VillaIsland.ClickMenu(Shipyard.Instance, IslandBuilding.MenuIconTypes.ManageShipsButton);
            return UIShipUpgrade.Instance;
        }

        // Adds Scout ships to the player data up to `count` ships (ids 3, 4...); `health` is their current health.
        public static void AddShips(ISFSObject data, int count, int health = 100)
        {
            ISFSArray ships = data.GetSFSArray("ships");
            for (int id = ships.Size() + 1; id <= count; id++)
                ships.AddSFSObject(GameServer.FromJson(string.Format(
                    "{{\"id\": {0}, \"shipName\": \"ShipName{0}\", \"shipType\": \"Scout\", \"health\": 100, \"currentHealth\": {1}}}", id, health)));
        }

        // Opens the repair queue window from the dock's menu, its prefab completed as the editor holds it (unit views carry their collider).
        public static IslandUnitRepair RepairQueue()
        {
            IslandUnitRepair prefab = IslandWindowsManager.Instance.RepairQueueInformationWindowPrefab;
            prefab.DamagedUnitPrefab.gameObject.AddComponent<BoxCollider>();
            prefab.QueueUnitPrefab.gameObject.AddComponent<BoxCollider>();
            VillaIsland.ClickMenu(Dock.Instance, IslandBuilding.MenuIconTypes.RepairQueue);
            EngineLoop.Run(20);
            return IslandUnitRepair.Instance;
        }

        // Adds a built level-1 structure of that type to the player data.
        public static void AddStructure(ISFSObject data, string type, int x, int y)
        {
            ISFSArray structures = data.GetSFSArray("structures");
            structures.AddSFSObject(GameServer.FromJson(string.Format("{{\"id\": {0}, \"structureType\": \"{1}\", \"level\": 1, "
                + "\"currentHealth\": 500, \"health\": 500, \"pointX\": {2}, \"pointY\": {3}, \"isBuild\": 0, \"isUpgrade\": 0}}", 100 + structures.Size(), type, x, y)));
        }

        // The repair queue window's unit views: the damaged ships' (queue: false) or the queue's cells, left to right.
        public static UnitViewQueue[] Views(IslandUnitRepair window, bool queue)
        {
            var views = Array.FindAll(window.GetComponentsInChildren<UnitViewQueue>(), v => v.IsQueueItem == queue);
            Array.Sort(views, (a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
            return views;
        }

        // A finger pressed on `from`, held, moved onto `to` and lifted, as `cam` sees them; then the views settle.
        public static void Drag(Camera cam, Component from, Component to)
        {
            Input.mousePosition = cam.WorldToScreenPoint(from.transform.position);
            Input.MouseButtonsDown.Add(0);
            Input.MouseButtons.Add(0);
            EngineLoop.Run(1);
            Input.MouseButtonsDown.Clear();
            EngineLoop.Run(3);
            Input.mousePosition = cam.WorldToScreenPoint(to.transform.position);
            EngineLoop.Run(1);
            Input.MouseButtons.Clear();
            Input.MouseButtonsUp.Add(0);
            EngineLoop.Run(1);
            Input.MouseButtonsUp.Clear();
            EngineLoop.Run(10);
        }

        // Opens the defence ship placement from the port's menu, the scene's selection completed as the editor holds it.
        public static UIDefenceUnitSelection DefenceSelection()
        {
            UIDefenceUnitSelection selection = IslandUIManager.Instance.DefenceUnitsSelection;
            Cells(selection);
            selection.CloseButtonPrefab = SceneSetup.Prefab<UIButtonClick>();
            selection.CloseButtonPrefab.AddComponent<BoxCollider>();
            selection.UnitCountTextPrefab = SceneSetup.Prefab<UILabel>();
            VillaIsland.ClickMenu(Port.Instance, IslandBuilding.MenuIconTypes.ChooseUnitScreen);
            EngineLoop.Run(20);
            return selection;
        }

        // Opens the hero window from the hero house's menu, its prefab completed as the editor holds it.
        public static UIPlayerChatacter HeroWindow()
        {
            UIPlayerChatacter prefab = IslandWindowsManager.Instance.PlayerCharacterWindowPrefab;
            UIItemsController items = prefab.TabEquipement.ItemsController;
            items.CellPrefab = SceneSetup.Prefab<UIItemCell>();
            UIItemCell cell = items.CellPrefab.GetComponent<UIItemCell>();
            cell.ClickHandler = items.CellPrefab.AddComponent<UIButtonClick>();
            items.InventoryItemPrefab = SceneSetup.Prefab<UIItem>();
            foreach (UIItemCell heroCell in items.CellsForItems)
                SceneSetup.Fill(heroCell);
            items.InfoButtonPrefab = Buttons(SceneSetup.Prefab<InfoClickButton>().GetComponent<InfoClickButton>());
            UISkillsController skills = prefab.SkillsController;
            skills.Skills = Array.ConvertAll(new int[(int)SkillTypes.Max], i =>
            {
                GameObject view = SceneSetup.Prefab<UIActiveSkill>("Skill" + i);
                view.transform.SetParent(skills.transform, false);
                view.AddComponent<BoxCollider>();
                return view.GetComponent<UIActiveSkill>();
            });
            foreach (UIActiveSkill skill in skills.Skills)
                skill.SkillClickHandler = skill.gameObject.AddComponent<UIButtonClick>();
            foreach (UISkillCell skillCell in prefab.SkillsController.SelectedSkillCells)
                skillCell.ClickHandler = skillCell.gameObject.AddComponent<UIButtonClick>();
            VillaIsland.ClickMenu(HeroHome.Instance, IslandBuilding.MenuIconTypes.HeroMenu);
            return UIPlayerChatacter.Instance;
        }

        // Opens the inventory from the island's inventory button, its prefab completed as the editor holds it (item and
        // collection views with their buttons).
        public static UIPlayerInventory Inventory()
        {
            UIPlayerInventory prefab = IslandWindowsManager.Instance.InventoryWindowPrefab;
            prefab.ItemsInstantiateAnchor.transform.parent.gameObject.AddComponent<UIScrollView>();
            prefab.ItemPrefab = SceneSetup.Prefab<UISelledInventoryItem>();
            prefab.CollectionPrefab = SceneSetup.Prefab<UICollection>();
            Buttons(prefab.CollectionPrefab.GetComponent<UICollection>());
            IslandUIManager.Instance.Inventory.CallMouseUpEvent();
            EngineLoop.Run(20);
            return UIPlayerInventory.Instance;
        }

        // Opens the laboratory from its building's menu, its prefab completed as the editor holds it (an item a passive skill).
        public static IslandLaboratory Laboratory()
        {
            IslandLaboratory prefab = IslandWindowsManager.Instance.LaboratoryWindowPrefab;
            for (var ship = ShipTypes.Scout; ship <= ShipTypes.Assault; ship++)
            {
                GameObject item = SceneSetup.Prefab<IslandLaboratoryItem>(ship.ToString());
                item.transform.SetParent(prefab.transform, false);
                item.GetComponent<IslandLaboratoryItem>().ShipType = ship;
                item.AddComponent<UIButtonClick>().ClickButtonValue = (int)ship;
                prefab.SkillsList.Add(item.GetComponent<IslandLaboratoryItem>());
            }
            VillaIsland.ClickMenu(melritec.unity.pirates.island.Laboratory.Instance, IslandBuilding.MenuIconTypes.LabMenu);
            return IslandLaboratory.Instance;
        }

        // A ship list window's cell (its 2D collider on itself) and unit prefabs as the editor holds them; the list's clip
        // region covers its first cells.
        public static void Cells(UIShipManager list)
        {
            list.UICellPrefab = SceneSetup.Prefab<UIShipManagerCell>();
            var cell = list.UICellPrefab.GetComponent<UIShipManagerCell>();
            UnityEngine.Object.DestroyImmediate(cell.BoxCollider.gameObject);
            cell.BoxCollider = list.UICellPrefab.AddComponent<BoxCollider2D>();
            list.UIUnitPrefab = SceneSetup.Prefab<UIShipManagerUnit>();
            list.AllUnitsPanel.baseClipRegion = new Vector4(0.5f, 0f, 2f, 1f);
        }
    }

    public class ShipRuleTests
    {
        [Fact]
        public void AShipCannotBeSoldWhenTheFleetIsAtThePortsMinimum()
        {
            ShipIsland.Start();
            UIShipUpgrade window = ShipIsland.ShipUpgrade();
            window.SellButton.CallMouseUpEvent();
            Assert.True(IslandScene.Shows("MinShipRequired"));
            Assert.IsNotType<InformationWindowOkClose>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Null(Game.Sent("RequestSellShip"));
        }

        [Fact]
        public void TheShipyardBuildsNothingWhileAShipIsUpgrading()
        {
            ShipIsland.Start(d => d.GetSFSArray("ships").GetSFSObject(1).PutUtfString("status", "Upgrade"));
            UIShipShop shop = ShipIsland.ShipShop();
            shop.BuildMoneyButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.True(IslandScene.Shows("ShipIsUpgrading"));
            Assert.Null(Game.Sent("RequestBuildShip"));
        }

        [Fact]
        public void WithoutGoldTheShipyardOffersCrystalsAndBuildsForThem()
        {
            PlayerData player = ShipIsland.Start();
            UIShipShop shop = ShipIsland.ShipShop();
            GameServer.AnswerOnce("RequestBuildShip", GameServer.FromJson("{\"currency\": 0, \"NoResources\": true, \"crystalsCost\": 3}"));
            shop.BuildMoneyButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal("3", shop.ConfirmWindow.ButtonOkText.text);
            Assert.Equal(2, player.PlayerUnits.Count);

            GameServer.AnswerOnce("RequestBuildShip", GameServer.FromJson("{\"currency\": 2, \"gold\": 1000, \"crystals\": 47, \"buildedShip\": "
                + "{\"id\": 3, \"shipName\": \"ShipName1\", \"shipType\": \"Scout\", \"health\": 100, \"currentHealth\": 100, \"leftSeconds\": 60}}"));
            shop.ConfirmWindow.ButtonOk.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal((int)ResourceTypes.Crystals, Game.Sent("RequestBuildShip").GetInt("currency"));
            Assert.Equal(47, player.PlayerResources.CrystalMoney);
            Assert.Equal(UnitStatus.Build, player.GetUnit(3).status);
        }

        [Fact]
        public void RepairWithoutGoldGoesForCrystalsEndsWithItsTimerAndRepairAllHealsTheRest()
        {
            PlayerData player = ShipIsland.Start(d =>
            {
                d.GetSFSArray("ships").GetSFSObject(0).PutInt("currentHealth", 40);
                ShipIsland.AddShips(d, 3, 50);
            });
            UIShipUpgrade window = ShipIsland.ShipUpgrade();
            Assert.Equal("00:01:00", window.RepairTime.text);
            GameServer.AnswerOnce("RequestRepairShip", GameServer.FromJson("{\"currency\": 0, \"NoResources\": true, \"crystalsCost\": 2}"));
            window.RepairButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal("2", window.ConfirmFinishScreen.ButtonOkText.text);
            GameServer.AnswerOnce("RequestRepairShip", GameServer.FromJson("{\"currency\": 2, \"gold\": 1000, \"crystals\": 48, \"shipId\": 1, \"leftSeconds\": 60}"));
            window.ConfirmFinishScreen.ButtonOk.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal((int)ResourceTypes.Crystals, Game.Sent("RequestRepairShip").GetInt("currency"));
            Assert.Equal(UnitStatus.Repair, player.GetUnit(1).status);

            GameServer.AnswerOnce("RequestRepairingShip", GameServer.FromJson("{\"shipId\": 1}"));
            EngineLoop.Run(61, 1f);
            Assert.NotNull(Game.Sent("RequestRepairingShip"));
            Assert.Equal(100, player.GetUnit(1).currentHealth);
            Assert.Equal(UnitStatus.Available, player.GetUnit(1).status);

            window.RepairAllButton.CallMouseUpEvent();
            GameServer.AnswerOnce("RequestRepairAllShips", GameServer.FromJson("{\"crystals\": 47, \"gold\": 1000}"));
            window.ConfirmFinishScreen.ButtonOk.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.False(Game.Sent("RequestRepairAllShips").GetBool("onlyDefenceShips"));
            Assert.Equal(100, player.GetUnit(3).currentHealth);
            Assert.Equal(47, player.PlayerResources.CrystalMoney);
        }

        [Fact]
        public void SwappingQueuedShipsSendsTheNewOrderAndTheDockRepairsInIt()
        {
            PlayerData player = ShipIsland.Start(d =>
            {
                ShipIsland.AddShips(d, 5, 40);
                ShipIsland.AddStructure(d, "Dock", 7, 12);
            });
            IslandUnitRepair window = ShipIsland.RepairQueue();
            Camera cam = IslandUIManager.Instance.cam;
            for (int i = 0; i < 3; i++)
                ShipIsland.Drag(cam, ShipIsland.Views(window, false)[0], ShipIsland.Views(window, true)[i]);
            GameServer.AnswerOnce("RequestRepairShipsInOrder", GameServer.FromJson("{\"currency\": 0, \"gold\": 900, \"ships\": [{\"id\": 3, "
                + "\"leftSeconds\": 60, \"status\": \"OrderRepair\"}, {\"id\": 4, \"leftSeconds\": 60, \"status\": \"OrderRepair\"}, "
                + "{\"id\": 5, \"leftSeconds\": 60, \"status\": \"OrderRepair\"}]}"));
            window.RepairButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal(new[] { 3, 4, 5 }, Game.Sent("RequestRepairShipsInOrder").GetIntArray("shipIDs"));

            UnitViewQueue[] queue = ShipIsland.Views(window, true);
            ShipIsland.Drag(cam, queue[2], queue[1]);
            Assert.Equal(new[] { 3, 5, 4 }, Game.Sent("RequestSetShipsRepairOrder").GetIntArray("shipIDs"));

            EngineLoop.Run(61, 1f);
            Assert.Equal(UnitStatus.Available, player.GetUnit(3).status);
            Assert.True(RepairQueueBuilder.Instance.IsFirstUnitInQueue(5));
            Assert.Equal(UnitStatus.OrderRepair, player.GetUnit(4).status);
        }
    }
}
