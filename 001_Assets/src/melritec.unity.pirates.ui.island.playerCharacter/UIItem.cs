/*
 * Holds an inventory item's type and the sprite used as its icon.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
    public class UIItem : MonoBehaviour
    {
        public InventoryItemType ItemType { get; set; }
        public UISprite ItemIcon;

    }
}
