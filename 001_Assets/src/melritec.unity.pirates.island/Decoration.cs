/*
 * A decoration building whose build cost comes from the structures table for its building type,
 * and whose menu adds only a sell button.
 */
using melritec.framework;
using melritec.framework.net;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    using playerData.tables;
    using windows;

    public class Decoration : IslandBuilding
    {
        public override void OnAwake()
        {
            base.OnAwake();

            BuildCost = StructuresBuildData.GetBuildStructureData(CurBuildingType).BuildCost;
        }

        protected override void CreateMainMenu()
        {
            // The menu is already built, so returning keeps its items from being added twice.
            if (m_menuList.Count > 0)
            {
                return;
            }
            
            base.CreateMainMenu();
            // A decoration that is being built or upgraded gets only the base menu, and this early
            // return also skips SetMainMenuPosition.
            if (BuildingIsConstructing || m_buildingIsUpgrading)
            return;

            //SellBuilding button
            AddMainMenuItem(new UIButtonClick.MouseUpClickHeadler(ShowSellConstructionScreen), IslandBuilding.MenuIconTypes.SellBuilding);

            SetMainMenuPosition();
        }
    }
}
