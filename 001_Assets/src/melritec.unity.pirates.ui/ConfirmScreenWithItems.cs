/*
 * Confirm screen that adds a description label and inventory item slots.
 */
using melritec.unity.pirates.ui.island.playerInventory;
using UnityEngine;

namespace melritec.unity.pirates.ui
{
    public class ConfirmScreenWithItems : ConfirmScreen
    {
        public UILabel Description;
        public UIInventoryItem[] ItemsObjs;
    }
}
