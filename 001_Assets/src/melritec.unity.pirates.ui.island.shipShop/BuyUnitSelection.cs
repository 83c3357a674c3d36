/*
 * Ship strip of the shipyard shop: each cell holds one ship type in ShipTypes order. Picking a
 * cell moves a highlight onto it and tells the owning UIShipShop which ship was chosen. On start,
 * cells are labelled by what the current shipyard upgrade level offers. The ship under
 * construction is highlighted, or the first cell if nothing is being built. Cell count and panel
 * width come from the shop window.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.shipManager;
using UnityEngine;

namespace melritec.unity.pirates.ui.island.shipShop
{
    public class BuyUnitSelection : UIShipManager
    {
        public UIShipShop ShipShopRoot;
       
        public GameObject ShipSelectionObj;
        /// <summary>
        /// Max matches no cell, so the first pick after start passes the check in PickupUnitInCell,
        /// even on the cell that Start highlighted.
        /// </summary>
        private ShipTypes m_SelectedUnitType = ShipTypes.Max;

        protected override void Start()
        {
            m_Cam = IslandUIManager.Instance.cam;
            base.Start();

            SetUnitsCount();

            if (ShipBuilder.Instance.IsAnyShipBuilding)
            {
                // Indexing by the built type works because ShowAvailableUnits puts type i in cell
                // i.
                SelectUnit(m_Cells[(int)ShipBuilder.Instance.BuildUnitType]);
            }
            else
            {
                SelectUnit(m_Cells[0]);
            }
        }

        protected override void PickupUnitInCell(UIShipManagerCell cell)
        {
            // Picking the current type again, or picking while CanShipSelect is false, does
            // nothing.
            if (CanShipSelect && cell.UnitInCell.ShipType != m_SelectedUnitType)
            {
                SelectUnit(cell);
                ShipShopRoot.SelectShip(cell.UnitInCell.ShipType);
                m_SelectedUnitType = cell.UnitInCell.ShipType;
            }
        }

        protected override int GetCellsCount()
        {
            return ShipShopRoot.GetMaxUnitCount();
        }

        protected override float GetUnitPanelWidth()
        {
            var wndCloseButton = UIShipShop.Instance.WindowCloseButton.GetComponentInChildren<UIWidget>().localSize.x;
            // Narrows the base width by the close button's widget width and a further 165.
            return base.GetUnitPanelWidth() - wndCloseButton - 165;
        }

        protected override int ShowAvailableUnits(int index)
        {
            // Fills cells from index through 11 with (ShipTypes)index and returns 12. An index of
            // 12 or more fills nothing and is returned unchanged.
            for (; index < 12; index++)
            {
                UIShipManagerCell cell = m_Cells[index];
                ShipTypes type = (ShipTypes) index;

                AddToCell(CreateUIUnit(type, true), cell);
                cell.UnitName.text = LocalizationManager.GetText(type.ToString());
            }
            return index;
        }

        protected override void SetupHandlers()
        {
        }

        private void SelectUnit(UIShipManagerCell cell)
        {
            ShipSelectionObj.transform.localPosition = cell.transform.localPosition;
        }

        //Shows available ships when opening shipyard window (not matched ship - can't create)
        public void SetUnitsCount()
        {
	        // Tracks the cell position plus one, so the third cell shows a required level of 3
	        // when its ship is unavailable.
	        int levelNumber = 1;
            foreach (UIShipManagerCell item in m_Cells)
            {
                int shipCount = Shipyard.GetShipyardShipsAvailableCount(Shipyard.Instance.CurrentUpgrade.Level, item.UnitInCell.ShipType);
                item.UnitLevel.text = string.Empty;
                // With no ships available at the current level, the cell is grayed. The red
                // required-level text appears only when Shipyard.Instance.NextGrade is true;
                // otherwise the plain ship name is shown.
                if (shipCount == 0)
                {
                    if (Shipyard.Instance.NextGrade)
                    {
                        item.UnitName.text = string.Format("{0} {1}", LocalizationManager.GetText("ReqShipyardLevel"), levelNumber);
                        item.UnitName.color = Color.red;
                    }
                    else
                    {
                        item.UnitName.text = LocalizationManager.GetText(item.UnitInCell.ShipType.ToString());
                    }
                    item.IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);
                }
                else
                {
                    item.UnitName.text = LocalizationManager.GetText(item.UnitInCell.ShipType.ToString()); 
                }
                levelNumber = levelNumber + 1;
            }
        }
    }

}
