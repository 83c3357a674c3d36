using System;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.ui.island.playerCharacter;
using melritec.unity.pirates.ui.island.playerInventory;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J17_HeroHomeTests
    {
        static void AddItem(ISFSObject data, string type, int count)
        {
            data.GetSFSArray("player_items").AddSFSObject(GameServer.FromJson(string.Format("{{\"itemType\": \"{0}\", \"count\": {1}}}", type, count)));
        }

        [Fact]
        public void TheHeroSelectsASkillEquipsAnItemAndSellsAnother()
        {
            PlayerData player = ShipIsland.Start(d =>
            {
                ShipIsland.AddStructure(d, "HeroHouse", 12, 12);
                d.GetSFSObject("info_structures_upgrades").GetSFSArray("heroHouseData").GetSFSObject(0).PutInt("equipmentCellsOpen", 2);
                d.GetSFSArray("info_equipment_items").AddSFSObject(GameServer.FromJson("{\"itemType\": \"Amulet\", \"crystalCost\": 20, "
                    + "\"currency\": \"Gold\", \"heroParamType\": \"Defence\", \"boostedLevel\": 1, \"sellCost\": 80}"));
                AddItem(d, "Spyglass", 1);
                AddItem(d, "Amulet", 1);
            });
            UIPlayerChatacter window = ShipIsland.HeroWindow();

            UIButtonClick healing = window.SkillsController.Skills[(int)SkillTypes.Healing].SkillClickHandler;
            GameServer.AnswerOnce("RequestSelectActiveSkill", GameServer.FromJson("{\"skillTypes\": \"0,Healing|1,Max\"}"));
            healing.SendMessage("OnPress", true);
            healing.SendMessage("OnPress", true);
            EngineLoop.Run(2);
            Assert.Equal(0, Game.Sent("RequestSelectActiveSkill").GetInt("cellIndex"));
            Assert.Equal("Healing", Game.Sent("RequestSelectActiveSkill").GetUtfString("skillType"));
            Assert.Equal(SkillTypes.Healing, player.PlayerCharacter.selectedActiveSkills[0]);

            UIItemsController items = window.TabEquipement.ItemsController;
            int spyglass = Array.FindIndex(items.InventoryCells, c => c.ItemInCell.ItemType == InventoryItemType.Spyglass);
            GameServer.AnswerOnce("RequestEquipItem", GameServer.FromJson("{\"itemType\": \"Spyglass\", \"heroParamType\": \"Accuracy\"}"));
            items.InventoryCells[spyglass].ClickHandler.SendMessage("OnPress", true);
            items.InventoryCells[spyglass].ClickHandler.SendMessage("OnPress", true);
            EngineLoop.Run(2);
            Assert.Equal("Spyglass", Game.Sent("RequestEquipItem").GetUtfString("itemType"));
            Assert.Equal(InventoryItemType.Spyglass, player.PlayerCharacter.eqiupementItems[CharacterData.HeroParams.Accuracy]);
            Assert.Equal("Spyglass", items.CellsForItems[(int)CharacterData.HeroParams.Accuracy].ItemInCell.ItemIcon.spriteName);

            InfoClickButton amuletInfo = Array.Find(window.GetComponentsInChildren<InfoClickButton>(), b => b.Button.ClickButtonValue == 1 - spyglass);
            amuletInfo.Button.CallMouseUpEvent();
            ((InformationWindowOkClose)IslandWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();
            var count = Assert.IsType<SellCountWindow>(IslandWindowsManager.Instance.GetWindowOnTop());
            GameServer.AnswerOnce("RequestSellEquipementItem", GameServer.FromJson("{\"success\": true, \"gold\": 1080, \"itemCount\": 0, \"itemType\": \"Amulet\"}"));
            count.ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal("Amulet", Game.Sent("RequestSellEquipementItem").GetUtfString("itemType"));
            Assert.Equal(1080, player.PlayerResources.Gold);
            Assert.Equal(0, player.PlayerInventory.GetInventoryItem(InventoryItemType.Amulet).Count);
            Assert.DoesNotContain(items.InventoryCells, c => c.ItemInCell != null && c.ItemInCell.ItemType == InventoryItemType.Amulet);
        }

        [Fact]
        public void TheInventoryBuysAMissingItemForCrystalsCollectsTheCollectionAndSellsItems()
        {
            PlayerData player = ShipIsland.Start(d =>
            {
                foreach (string item in new[] { "Rivet", "MetalSheet" })
                    d.GetSFSArray("info_inventory_items").AddSFSObject(GameServer.FromJson(
                        "{\"itemType\": \"" + item + "\", \"dropChance\": 50, \"crystalCost\": 5, \"goldCost\": 100}"));
                d.GetSFSArray("info_collections_data").GetSFSObject(0).PutSFSArray("requiredItems", GameServer.FromJson("{\"items\": [{\"itemType\": \"Board\", "
                    + "\"count\": 2}, {\"itemType\": \"Rivet\", \"count\": 2}, {\"itemType\": \"MetalSheet\", \"count\": 2}]}").GetSFSArray("items"));
                AddItem(d, "Rivet", 3);
                AddItem(d, "MetalSheet", 1);
            });
            UIPlayerInventory inventory = ShipIsland.Inventory();
            inventory.CollectionsButton.CallMouseUpEvent();
            UICollection collection = inventory.CollectionsInstantiateAnchor.GetComponentInChildren<UICollection>();
            Assert.False(collection.CollectButton.gameObject.activeSelf);
            Assert.Equal("5", collection.CrystalRequiredCount[2].text);

            collection.BuyItemButtons[2].CallMouseUpEvent();
            GameServer.AnswerOnce("RequestBuyInventoryItem", GameServer.FromJson("{\"itemType\": \"MetalSheet\", \"itemCount\": 1, \"crystals\": 45}"));
            ((InformationWindowOkClose)IslandWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal("MetalSheet", Game.Sent("RequestBuyInventoryItem").GetUtfString("itemType"));
            Assert.Equal(45, player.PlayerResources.CrystalMoney);
            Assert.True(collection.CollectButton.gameObject.activeSelf);

            GameServer.AnswerOnce("RequestCreateCollection", GameServer.FromJson(
                "{\"resultItem\": \"Spyglass,1\", \"removedItems\": \"Board,2|Rivet,2|MetalSheet,2\"}"));
            collection.CollectButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal(1, Game.Sent("RequestCreateCollection").GetInt("collectionId"));
            Assert.Equal(1, player.PlayerInventory.GetInventoryItem(InventoryItemType.Spyglass).Count);
            Assert.Equal(0, player.PlayerInventory.GetInventoryItem(InventoryItemType.Board).Count);

            inventory.ItemsButton.CallMouseUpEvent();
            UISelledInventoryItem rivet = inventory.ItemsInstantiateAnchor.GetComponentInChildren<UISelledInventoryItem>();
            Assert.Equal(InventoryItemType.Rivet, rivet.ItemRef.ItemType);
            rivet.ClickButton.CallMouseUpEvent();
            ((InformationWindowOkClose)IslandWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();
            GameServer.AnswerOnce("RequestSellInventoryItems", GameServer.FromJson("{\"success\": true, \"gold\": 1100}"));
            ((SellCountWindow)IslandWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal("Rivet", Game.Sent("RequestSellInventoryItems").GetUtfString("itemType"));
            Assert.Equal(1, Game.Sent("RequestSellInventoryItems").GetInt("count"));
            Assert.Equal(1100, player.PlayerResources.Gold);
            Assert.Equal(0, player.PlayerInventory.GetInventoryItem(InventoryItemType.Rivet).Count);
        }
    }
}
