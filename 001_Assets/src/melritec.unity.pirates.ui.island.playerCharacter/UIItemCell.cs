/*
 * Holds a UI cell's current item, its bonus label, sprites and click handler, plus a flag marking
 * hero cells.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
    public class UIItemCell : MonoBehaviour
    {
        public UIItem ItemInCell { get; set; }
        public UILabel ItemBonusDescription;
        public UISprite BGIcon;
        public UISprite BG;
        public UIButtonClick ClickHandler;
        public bool IsHeroCell = false;
    }
}
