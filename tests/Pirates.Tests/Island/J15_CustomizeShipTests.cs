using System;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island.shipUpgrade;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J15_CustomizeShipTests
    {
        // One row of info_ships_customize.
        static ISFSObject Item(string equipType, int id, object itemType, string currency, int price)
        {
            return GameServer.FromJson(string.Format("{{\"equipType\": \"{0}\", \"id\": {1}, \"itemType\": \"{2}\", \"currency\": \"{3}\", \"price\": {4}}}",
                equipType, id, itemType, currency, price));
        }

        [Fact]
        public void BuyingASailDecalForGoldEquipsItOnTheShip()
        {
            PlayerData player = ShipIsland.Start(d =>
            {
                var items = new SFSArray();
                for (int i = 0; i < (int)ShipCustomizer.DecalTypes.Max; i++)
                    items.AddSFSObject(Item("sailDecal", i + 1, (ShipCustomizer.DecalTypes)i, "Gold", 100));
                d.PutSFSArray("info_ships_customize", items);
            });
            UIShipUpgrade window = ShipIsland.ShipUpgrade();
            window.CustumizeButton.CallMouseUpEvent();
            EngineLoop.Run(60);
            UIShipCustomize customize = window.ShipCustomizerManager;
            UIDecalItem crab = Array.Find(customize.DecalsAnchor.GetComponentsInChildren<UIDecalItem>(), i => i.DecalType == ShipCustomizer.DecalTypes.crab);
            Assert.Equal("100", crab.Price.text);

            crab.GetComponent<UIButtonClick>().CallMouseUpEvent();
            Assert.Equal("100", customize.BuyButtonMoneyText.text);
            GameServer.AnswerOnce("RequestCustomizeShip", GameServer.FromJson(
                "{\"currency\": 0, \"gold\": 900, \"itemsData\": [{\"shipID\": 1, \"itemID\": 14, \"equipType\": \"sailDecal\", \"isEquiped\": true}]}"));
            customize.BuyButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            ISFSObject sent = Game.Sent("RequestCustomizeShip");
            Assert.Equal(1, sent.GetInt("shipID"));
            Assert.Equal(new[] { 14 }, sent.GetIntArray("itemIDs"));
            Assert.Equal((int)ResourceTypes.Gold, sent.GetInt("currency"));
            Assert.Equal(14, player.GetUnit(1).sailDecal);
            Assert.Equal(900, player.PlayerResources.Gold);
            Assert.Equal(LocalizationManager.GetText("SailDecalEquiped"), crab.Text.text);
        }
        [Fact]
        public void ABoughtSailColourDoesNotLetANewDecalColourGoWithoutConfirmation()
        {
            ShipIsland.Start(d =>
            {
                var items = new SFSArray();
                for (int i = 0; i < 8; i++)
                {
                    items.AddSFSObject(Item("sailColor", i + 101, (ShipCustomizer.SailColorTypes)i, "Crystals", 5));
                    items.AddSFSObject(Item("sailDecalColor", i + 201, (ShipCustomizer.DecalColorTypes)i, "Crystals", 5));
                }
                d.PutSFSArray("info_ships_customize", items);
            });
            UIShipUpgrade window = ShipIsland.ShipUpgrade();
            window.CustumizeButton.CallMouseUpEvent();
            EngineLoop.Run(60);
            UIShipCustomize customize = window.ShipCustomizerManager;
            ShipCustomizer.AddBoughtItem(1, 104);
            Array.Find(customize.SailColorsAnchor.GetComponentsInChildren<UIShipColorItem>(), i => (int)i.SailItemType == 3).GetComponent<UIButtonClick>().CallMouseUpEvent();
            Array.Find(customize.DecalColorsAnchor.GetComponentsInChildren<UIShipColorItem>(), i => (int)i.DecalItemType == 3).GetComponent<UIButtonClick>().CallMouseUpEvent();
            Assert.Equal("10", customize.BuyButtonMoneyText.text);

            customize.BuyButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Null(Game.Sent("RequestCustomizeShip"));
            Assert.Equal(Array.Find(customize.SailColorsAnchor.GetComponentsInChildren<UIShipColorItem>(), i => i.SailItemType == ShipCustomizer.SailColorTypes.sail_purpule).Icon.color,
                Array.Find(customize.DecalColorsAnchor.GetComponentsInChildren<UIShipColorItem>(), i => i.DecalItemType == ShipCustomizer.DecalColorTypes.decal_purpule).Icon.color);
        }
    }
}
