/*
 * Shows one inventory item and, on click, opens an info window about it whose buttons depend on
 * two flags. Awake hooks up the click handler, and that handler reads ItemRef, so ItemRef must be
 * set before the first click. With RequireItem on, the window offers to ask for the item when
 * ItemsExchanger allows it. Otherwise it offers to open the collection tab if ShowCollection is
 * on, and failing that it has only a close button. With RequireItem off it is a plain description.
 * Every button path ends by hiding or disabling windows.
 */
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui.island.playerInventory
{
    public class UIInventoryItem : MonoBehaviour
    {
        public UISprite ItemIcon;
        public UISprite BGIcon;
        public UILabel ItemCount;
        public UILabel ItemName;
        public UIButtonClick ClickButton;

        protected bool m_RequireItem;
        protected bool m_ShowCollection;

        public InventoryItem ItemRef { get; set; }

        /// <summary>
        /// This can only be set from outside, because the getter is private and only the click
        /// handler reads it.
        /// </summary>
        public bool RequireItem
        {
            private get
            {
                return m_RequireItem;
            }
            set
            {
                m_RequireItem = value;
            }
        }

        public bool ShowCollection
        {
            private get
            {
                return m_ShowCollection;
            }
            set
            {
                m_ShowCollection = value;
            }
        }

        protected virtual void Awake()
        {
            // Without a ClickButton the item still shows but never reacts to clicks.
            if (ClickButton != null)
            {
                ClickButton.OnMouseUpClick += ClickButton_OnMouseUpClick;
            }
        }

        protected virtual void ClickButton_OnMouseUpClick(object sender)
        {
            if (RequireItem)
            {
                // The ask option appears only when ItemsExchanger reports that the item can be
                // asked for or given.
                if (ItemsExchanger.CanAskOrGiveItem(ItemRef.ItemType))
                {
                    IslandWindowsManager.Instance.
                        ShowInfoWindowWithOkClose(LocalizationManager.GetText("ItemInfoTitle"),
                                                    LocalizationManager.GetText(ItemRef.ItemType.ToString() + "Description"),
                                                    LocalizationManager.GetText("AskItem"),
                                                    OnAskItemHandler, OnInfoItemClosePress);
                }
                else if(ShowCollection)
                {
                    IslandWindowsManager.Instance.
                        ShowInfoWindowWithOkClose(LocalizationManager.GetText("ItemInfoTitle"),
                                                    LocalizationManager.GetText(ItemRef.ItemType.ToString() + "Description") + "\n\n" + LocalizationManager.GetText("CantAskItem"),
                                                    LocalizationManager.GetText("ShowCollection"),
                                                    OnCantAskItemHandler, OnInfoItemClosePress);
                }
                else
                {
                    IslandWindowsManager.Instance.
                       ShowInfoWindowWithClose(LocalizationManager.GetText("ItemInfoTitle"),
                                                   LocalizationManager.GetText(ItemRef.ItemType.ToString() + "Description") + "\n\n" + LocalizationManager.GetText("CantAskItem"),
                                                   OnInfoItemClosePress);
                }
            }
            else
            {
                IslandWindowsManager.Instance.
                    ShowInfoWindowWithClose(LocalizationManager.GetText("ItemInfoTitle"),
                                                LocalizationManager.GetText(ItemRef.ItemType.ToString() + "Description"),
                                                OnInfoItemClosePress);
            }
        }

        protected virtual void OnInfoItemClosePress(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        protected virtual void OnAskItemHandler(object sender)
        {
            // After a successful ask, the inventory window is hidden if it is open. The top window
            // is hidden either way.
            if (ItemsExchanger.AskItem(ItemRef.ItemType))
            {
                if (UIPlayerInventory.Instance != null)
                {
                    UIPlayerInventory.Instance.Hide();
                }
            }

            IslandWindowsManager.Instance.HideWindowOnTop();
        }


        protected virtual void OnCantAskItemHandler(object sender)
        {
            // The coroutine runs on IslandUIManager rather than on this item, so it does not
            // depend on this item staying active once all windows are disabled.
            IslandUIManager.Instance.StartCoroutine(Wait(ItemRef.ItemType));
            IslandWindowsManager.Instance.DisableAllWindows();
        }

        System.Collections.IEnumerator Wait(InventoryItemType itemType)
        {
            // A 0.1 s delay separates closing every window from creating the inventory again with
            // the collection tab selected for this item type.
            yield return new WaitForSeconds(0.1f);
            UIPlayerInventory wnd = IslandUIManager.Instance.CreatePlayerInventory();
            wnd.SelectCollectionTabOnWndAppear(itemType);
        }
    }
}
