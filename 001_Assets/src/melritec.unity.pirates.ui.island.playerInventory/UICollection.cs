/*
 * Holds the references for one collection row, namely its title, collider, ingredient buy buttons,
 * crystal labels, item widgets, result item and collect button, together with the Collection it
 * shows; UIInventoryCollectionsView fills these in and reads them back in its click handlers.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.windows;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.ui.island.playerInventory
{
    public class UICollection : MonoBehaviour
    {
        public UILabel CollectionName;
        public BoxCollider CollectionCollider;

        public UIButtonClick[] BuyItemButtons;
        public UILabel[] CrystalRequiredCount;
        public UIInventoryItem[] ItemsRequired;

        public UIInventoryItem ResultItem;

        public UIButtonClick CollectButton;
        public UILabel CollectButtonText;
        public UIWidget Background;

        public Collection CollectionRef { get; set; }
    }
}
