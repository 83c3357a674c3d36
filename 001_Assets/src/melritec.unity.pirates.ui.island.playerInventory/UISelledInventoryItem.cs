/*
 * Inventory item widget whose click depends on UIPlayerInventory.Instance.SendMode: it either
 * offers the item for giving to another player or starts a sell flow. Selling moves from an info
 * window to a count window, whose arrows keep the amount between 1 and the owned count. Only one
 * sell request is sent to the server at a time. The reply updates gold, removes the sold items,
 * refreshes the resource display and raises OnItemSell.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData.inventory;
using melritec.unity.pirates.windows;
using System;
using System.Linq;
using UnityEngine;

namespace melritec.unity.pirates.ui.island.playerInventory
{
    public class UISelledInventoryItem : UIInventoryItem
    {
        /// <summary>
        /// Raised after every sell reply, whether or not the reply held "success".
        /// </summary>
        public event SellItemHandler OnItemSell;
        public delegate void SellItemHandler(UIInventoryItem sender);

        private SellCountWindow m_SellWnd;
        private BaseWindow m_ItemInfoWnd;
        /// <summary>
        /// Amount chosen in the sell count window; reset to 1 each time that window opens.
        /// </summary>
        private int m_Count = 1;
        /// <summary>
        /// Stays true while a sell request awaits its reply, so further OK presses send nothing. It
        /// is cleared at the end of OnSellInventoryItemRecived.
        /// </summary>
        private bool m_SellRequestSend = false;

        protected override void ClickButton_OnMouseUpClick(object sender)
        {
            if (UIPlayerInventory.Instance.SendMode)
            {
                // Items that ItemsExchanger does not allow to be given get only an info window
                // with a note and a close button.
                if (ItemsExchanger.CanAskOrGiveItem(ItemRef.ItemType))
                {
                    IslandWindowsManager.Instance.ShowInfoWindowWithOkCancelClose(LocalizationManager.GetText("ItemInfoTitle"),
                    LocalizationManager.GetText(ItemRef.ItemType + "Description") + " " + LocalizationManager.GetText("GiveItemQ"),
                    LocalizationManager.GetText("ExitConfirmationOk"), LocalizationManager.GetText("ExitConfirmationCancell"),
                    OnSendItemOKButtonPress, OnInfoItemClosePress, OnInfoItemClosePress);
                }
                else
                {
                    IslandWindowsManager.Instance.ShowInfoWindowWithClose(LocalizationManager.GetText("ItemInfoTitle"),
                    LocalizationManager.GetText(ItemRef.ItemType + "Description") + "\n\n" + LocalizationManager.GetText("CantAskItem"),
                    OnInfoItemClosePress);
                }
                
            }
            else
            {
                // Only this path keeps its window in m_ItemInfoWnd, which the sell and close
                // handlers act on.
                m_ItemInfoWnd = IslandWindowsManager.Instance.ShowSellWindow(LocalizationManager.GetText("ItemInfoTitle"),
                    LocalizationManager.GetText(ItemRef.ItemType + "Description"),
                    LocalizationManager.GetText("SellItemButton"), OnInfoItemSellButtonPress, OnInfoItemClosePress);
            }
        }

        private void OnSendItemOKButtonPress(object sender)
        {
            // Gives this item type to the recipient stored by SwitchToSendMode, then closes the
            // open windows.
            ItemsExchanger.GiveItem(ItemRef.ItemType, UIPlayerInventory.Instance.RecepientID, false);
            IslandWindowsManager.Instance.HideAllWindows();
        }

        private void OnInfoItemSellButtonPress(object sender)
        {
            if (m_ItemInfoWnd != null)
            {
                // The info window is disabled rather than hidden, so it stays behind the count
                // window.
                m_ItemInfoWnd.DisableWindow();   
            }
            m_Count = 1;
            // The price text is m_Count * GoldCost, starting with m_Count at 1. For example, a
            // GoldCost of 20 shows 20, and the arrow handlers rewrite it, so 3 items show 60.
            m_SellWnd = IslandWindowsManager.Instance.ShowSellCountWindow(LocalizationManager.GetText("SellItemTitle"),
                string.Format(LocalizationManager.GetText("SellItemText"), m_Count * ItemRef.GoldCost),
                LocalizationManager.GetText("SellItemButton"),
                LocalizationManager.GetText("SellCountItemTitle"), OnLeftPress,
                OnRightPress, OkSellItemPress, CloseSellItemPress);
            UpdateSellCount();
        }

        protected override void OnInfoItemClosePress(object sender)
        {
            if (m_ItemInfoWnd != null)
            {
                m_ItemInfoWnd.Hide();
            }
        }

        private void OnLeftPress(object sender)
        {
            // The lower bound is 1; UpdateSellCount also hides the left arrow there.
            if (m_Count > 1)
            {
                --m_Count;
                m_SellWnd.Description.text = string.Format(LocalizationManager.GetText("SellItemText"), m_Count * ItemRef.GoldCost);
                UpdateSellCount();
            }
        }

        private void OnRightPress(object sender)
        {
            // The upper bound is the owned count ItemRef.Count. With 3 owned, presses go 1, 2, 3
            // and then stop.
            if (m_Count < ItemRef.Count)
            {
                ++m_Count;
                m_SellWnd.Description.text = string.Format(LocalizationManager.GetText("SellItemText"), m_Count*ItemRef.GoldCost);
                UpdateSellCount();
            }
        }

        private void UpdateSellCount()
        {
            m_SellWnd.CountText.text = m_Count.ToString();
            // Each arrow is hidden at its bound, so when only one item is owned both arrows are
            // hidden and the amount stays 1.
            if (m_Count <= 1)
            {
                m_SellWnd.LeftArrowButton.gameObject.SetActive(false);
            }
            else
            {
                m_SellWnd.LeftArrowButton.gameObject.SetActive(true);
            }

            if (m_Count >= ItemRef.Count)
            {
                m_SellWnd.RightArrowButton.gameObject.SetActive(false);
            }
            else
            {
                m_SellWnd.RightArrowButton.gameObject.SetActive(true);
            }
        }

        private void OkSellItemPress(object sender)
        {
            if (!m_SellRequestSend)
            {
                m_SellRequestSend = true;
                GameSettings.Instance.Player.RequestSellInventoryItems(OnSellInventoryItemRecived, this.ItemRef.ItemType, m_Count);
            }
        }


        private void CloseSellItemPress(object sender)
        {
            if (m_SellWnd != null)
            {
                m_SellWnd.Hide();
            }
        }

        private void OnSellInventoryItemRecived(Sfs2X.Entities.Data.SFSObject data)
        {
            
            if (data.ContainsKey("success"))
            {
                int gold = data.GetInt("gold");

                // The gold gained is the returned total minus the local gold before it is
                // overwritten below, so this call must stay ahead of that update. For example, 100
                // before and 160 returned gives 60.
                analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.SellItem),
                    ItemRef.ItemType.ToString(), m_Count.ToString(), (gold - GameSettings.Instance.Player.PlayerResources.Gold).ToString(),
                    gold.ToString());
                
                // The server's total replaces local gold rather than being added to it.
                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                GameSettings.Instance.Player.PlayerInventory.RemoveItem(ItemRef.ItemType, m_Count);
                IslandUIManager.Instance.UpdateUIResources();
            }

            // This step runs on success and failure alike, as do hiding the window and clearing
            // the request flag.
            if (OnItemSell != null)
            {
                OnItemSell(this);
            }

            if (m_SellWnd != null)
            {
                m_SellWnd.Hide();
            }

            m_SellRequestSend = false;
        }
    }
}
