using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;

namespace Pirates.Tests.Island
{
    // The start with villas in the tables (3 levels; level 3 needs port level 2) and on the island: "id level x y [isBuild]".
    static class VillaIsland
    {
        public static PlayerData StartGame(params string[] villas)
        {
            return Game.StartGame(data =>
            {
                data.GetSFSArray("info_structures").AddSFSObject(GameServer.FromJson("{\"structureType\": \"Villa\", \"buildCost\": 500, "
                    + "\"buildTimeSeconds\": 60, \"portLevel\": 1, \"buildAvailableCount\": 3, \"buildResourceType\": \"Gold\"}"));
                var levels = new SFSArray();
                for (int level = 1; level <= 3; level++)
                    levels.AddSFSObject(GameServer.FromJson(string.Format("{{\"buildTimeSeconds\": {0}, \"buildCost\": {1}, \"portLevel\": {2}, "
                        + "\"goldCapacity\": {3}, \"goldProductionInHour\": 100}}", 60 * level, 300 + 200 * level, level < 3 ? 1 : 2, 1000 * level)));
                data.GetSFSObject("info_structures_upgrades").PutSFSArray("villaData", levels);
                foreach (string villa in villas)
                {
                    string[] v = villa.Split(' ');
                    data.GetSFSArray("structures").AddSFSObject(GameServer.FromJson(string.Format("{{\"id\": {0}, \"structureType\": \"Villa\", "
                        + "\"level\": {1}, \"currentHealth\": 100, \"health\": 100, \"pointX\": {2}, \"pointY\": {3}, \"isBuild\": {4}, \"isUpgrade\": 0}}",
                        v[0], v[1], v[2], v[3], v.Length > 4 ? v[4] : "0")));
                }
            });
        }

        public static PlayerData Start(params string[] villas)
        {
            StartGame(villas);
            return IslandScene.Load();
        }

        // Taps the building, clicks its menu icon and runs a few frames.
        public static void ClickMenu(IslandBuilding building, IslandBuilding.MenuIconTypes icon)
        {
            IslandScene.Tap(building.transform.position);
            IslandScene.MenuButton(icon).CallMouseUpEvent();
            EngineLoop.Run(2);
        }

        // Opens the shop (its buildings tab holding an item of `type`) and buys `type`.
        public static IslandBuilding BuyFromShop(StructureTypes type)
        {
            IslandShopTab tab = IslandWindowsManager.Instance.ShopWindowPrefab.ContentTabs[(int)IslandShopManager.TabTypes.Buildings];
            IslandScene.ShopItem<IslandBuildingShopItem>(i => { i.StructureType = type; i.icon3dHelper = null; }).transform.SetParent(tab.transform.GetChild(0), false);

            melritec.unity.pirates.ui.island.IslandUIManager.Instance.Shop.CallMouseUpEvent();
            EngineLoop.Run(5);
            IslandShopManager.Instance.GetComponentInChildren<IslandBuildingShopItem>().GetComponent<UIButtonClick>().CallMouseUpEvent();
            EngineLoop.Run(5);
            return IslandManager.Instance.Added;
        }
    }
}
