/*
 * Shows whether the unit in a ship-manager grid cell is active: a blue background and normal
 * sprite when it is, and a gray background, grey sprite and visible red cross when it is not.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.shipManager
{
    public class UIShipManagerCell : UnitView
    {
        public BoxCollider2D BoxCollider;
        public UIShipManagerUnit UnitInCell { get; set; }
        public int Index { get; set; }

        protected override void SetUnitActive(bool state)
        {
            IconBackground.color = state ?
                ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue)
                : ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);
            // UnitInCell must be assigned before this runs. The inactive sprite name is the ship
            // type's name followed by "_grey".
            UnitInCell.UnitIcon.spriteName = state ? UnitInCell.ShipType.ToString() : string.Format("{0}_grey", UnitInCell.ShipType);
            if (RedCross != null)
            {
                RedCross.gameObject.SetActive(!state);
            }
        }
    }
}
