/*
 * Plain holder for one buy-ship entry: its unit class, button, label and a settable type count.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class BuyShipItem : MonoBehaviour
    {
        public UnitClassType UnitType;
        public UIButtonClick ButtonObj;
        public UILabel LabelObj;
        public int UnitTypeCount { get; set; }
    }

}
