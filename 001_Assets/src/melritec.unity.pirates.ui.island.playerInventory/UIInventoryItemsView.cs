/*
 * Builds the player's inventory as a grid of sellable item cells under an anchor and rebuilds it
 * after each sale. Show keeps the prefab and anchor so that the sell handler can call Hide and
 * InitItems again with them. Hide destroys every cell and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.island.playerInventory
{
    public class UIInventoryItemsView : IUInventoryView
    {
        List<UIInventoryItem> m_Items = new List<UIInventoryItem>();

        /// <summary>
        /// Number of cells per row.
        /// </summary>
        int xMax = 4;
        float m_XBetweenOffset = 20.0f;
        float m_YBetweenOffset = 50.0f;

        Transform m_AnchorTransform = null;
        GameObject m_ItemPrefab = null;
        
        public void Show(GameObject itemPrefab,Transform positionAnchor)
        {
            m_ItemPrefab = itemPrefab;
            m_AnchorTransform = positionAnchor;
            InitItems(positionAnchor, itemPrefab);
        }
        
        public void Hide()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                Object.Destroy(m_Items[i].gameObject);
            }
            m_Items.Clear();
        }

       void InitItems(Transform anchorTransform, GameObject itemPrefab)
        {
            Inventory inv = GameSettings.Instance.Player.PlayerInventory;
            List<InventoryItem> items = inv.GetInventoryItems(InventoryItemClass.None);

            Vector3 itemPosition = Vector3.zero;

            // With fewer than 12 items, the scroll view on the anchor's parent is switched off, so
            // that parent must carry a UIScrollView.
            if (items.Count < 12)
            {
                anchorTransform.transform.parent.gameObject.GetComponent<UIScrollView>().enabled = false;
            }

            int i = 0;
            foreach (InventoryItem invItem in items)
            {
                GameObject obj = NGUITools.AddChild(anchorTransform.gameObject, itemPrefab);
                obj.transform.localPosition = itemPosition;

                // The prefab must carry UISelledInventoryItem, whose OnItemSell event drives the
                // rebuild.
                UISelledInventoryItem uiItem = obj.GetComponent<UISelledInventoryItem>();

                uiItem.ItemRef = invItem;
                uiItem.ItemCount.text = invItem.Count.ToString();
                uiItem.ItemIcon.spriteName = invItem.ItemType.ToString();
                uiItem.ItemIcon.SetDimensions(120, 120);
                uiItem.ItemName.text = LocalizationManager.GetText(invItem.ItemType.ToString());

                uiItem.OnItemSell += uiItem_OnItemSell;
                m_Items.Add(uiItem);

                i++;

                // Grid trace with 120-wide icons: x goes 0, 140, 280, 420. After the fourth cell,
                // x returns to 0 and y drops by 170.
                if (i >= xMax)
                {
                    itemPosition.x = 0.0f;
                    itemPosition.y -= uiItem.ItemIcon.localSize.y + m_YBetweenOffset;
                    i = 0;
                }
                else
                {
                    itemPosition.x += uiItem.ItemIcon.localSize.x + m_XBetweenOffset;
                }
            }
        }

        void uiItem_OnItemSell(UIInventoryItem sender)
        {
            // The whole grid is rebuilt so that counts and removed items match the inventory after
            // the sale.
            Hide();
            InitItems(m_AnchorTransform, m_ItemPrefab);
        }

        public void DisableInput(bool state)
        {
            // DisableInput(true) turns each cell's collider off, and false turns it back on.
            foreach (UIInventoryItem item in m_Items)
            {
                item.ClickButton.GetComponent<Collider>().enabled = !state;
            }
        }
    }
}
