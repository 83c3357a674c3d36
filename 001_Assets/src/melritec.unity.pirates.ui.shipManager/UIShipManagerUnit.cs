/*
 * Holds one ship-manager unit's id, level, name, icon and ship type; the cell builds the icon's
 * sprite names from the ship type.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using UnityEngine;

namespace melritec.unity.pirates.ui.shipManager
{
    public class UIShipManagerUnit : MonoBehaviour
    {
        public int UnitID;
        public int UnitLevel;
        public string UnitName;
        public UISprite UnitIcon;
        public ShipTypes ShipType;
    }
}
