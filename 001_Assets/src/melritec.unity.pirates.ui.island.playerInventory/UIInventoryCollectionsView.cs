/*
 * Shows every item collection as a row in the inventory, using collection data kept in a static
 * array that SetCollections fills from the server. Show creates one row per collection, stacked
 * downward. Each row is filled from the player's current inventory, and its buy and collect
 * buttons are wired up. A buy button opens a crystal confirmation dialog. Confirming sends
 * RequestBuyInventoryItem, and its reply updates crystals and the inventory. A collect button
 * sends RequestCreateCollection, and its reply removes the ingredients and adds the result. Both
 * replies then refresh every row from the stored CollectionRef. Hide destroys the rows.
 */
using System;
using UnityEngine;
using melritec.unity.pirates;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.playerData;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.ui.island.playerInventory
{
    public class UIInventoryCollectionsView : IUInventoryView
    {
        /// <summary>
        /// One-shot callback. It runs as soon as a collect request is sent, before the reply
        /// arrives, and is then cleared.
        /// </summary>
        public Action OnCollectionCollected;

        /// <summary>
        /// Static, so it is shared by all views. It stays null until SetCollections runs, and
        /// ShowCollections reads its Length, so SetCollections has to come first.
        /// </summary>
        static Collection[] m_ItemCollectionList = null;

        List<UICollection> m_CollectionObjs = new List<UICollection>();
        float m_YOffset = 20.0f;

        /// <summary>
        /// The ingredient type picked by the last buy-button press; the confirm handler reads it
        /// later. Max means nothing has been picked yet.
        /// </summary>
        InventoryItemType m_ItemType = InventoryItemType.Max;

        public float YOffset
        {
            get { return m_YOffset; }
        }

        public static Collection[] ItemCollectionList
        {
            get { return m_ItemCollectionList; }
        }

        public static void SetCollections(ISFSArray data)
        {
            // Each call replaces the whole array, sized from data.Count.
            m_ItemCollectionList = new Collection[data.Count];
            int index = 0;
            foreach (ISFSObject obj in data)
            {
                m_ItemCollectionList[index++] = new Collection(obj);
            }
        }

        public void Show(GameObject itemPrefab,Transform positionAnchor)
        {
            ShowCollections(itemPrefab, positionAnchor);
        }
        
        public void Hide()
        {
            RemoveAllItems();    
        }

        /// <summary>
        /// Each row sits below the previous one by the previous row's collider height plus
        /// m_YOffset. Example: with a height of 100 and an offset of 20, rows are placed at y = 0,
        /// -120, -240.
        /// </summary>
        void ShowCollections(GameObject itemPrefab, Transform positionAnchor)
        {
            Vector3 position = Vector3.zero;
            for (int i = 0; i < m_ItemCollectionList.Length; i++)
            {
                GameObject obj = NGUITools.AddChild(positionAnchor.gameObject, itemPrefab);
                obj.transform.localPosition = position;

                UICollection collection = obj.GetComponent<UICollection>();

                m_CollectionObjs.Add(collection);

                position.y -= collection.CollectionCollider.size.y + m_YOffset;

                // CollectionRef is set before the row is filled, so the refresh and collect
                // handlers can find the row's data later.
                collection.CollectionRef = m_ItemCollectionList[i];
                SetUICollection(collection, m_ItemCollectionList[i]);

                collection.CollectButton.OnMouseUpClick += CollectButton_OnMouseUpClick;
                collection.CollectButtonText.text = LocalizationManager.GetText("ButtonCollectText");

                // Three buy buttons per row are wired. Rows are destroyed on Hide and rebuilt on
                // Show, so each button gets a single subscription.
                for (int j = 0; j < 3; j++)
                {
                    collection.BuyItemButtons[j].OnMouseUpClick += BuyInventoryItem_OnMouseUpClick;
                }
            }
        }

        void BuyInventoryItem_OnMouseUpClick(object sender)
        {
            UIButtonClick buttonSource = (UIButtonClick)sender;
            // The row is found from the button's parent, so buy buttons have to be direct children
            // of the UICollection object.
            UICollection col = buttonSource.transform.parent.GetComponent<UICollection>();

            for (int i = 0; i < 3; i++)
            {
                // The index of the matching button picks the ingredient, whose type and crystal
                // label text go into the dialog.
                if (buttonSource == col.BuyItemButtons[i])
                {
                    m_ItemType = col.ItemsRequired[i].ItemRef.ItemType;
                    IslandWindowsManager.Instance.
                        ShowWindowCurrencyButton(LocalizationManager.GetText("ItemTitle"),
                                                string.Format(LocalizationManager.GetText("ConfirmBuyItem"),LocalizationManager.GetText(m_ItemType.ToString())),
                                                col.CrystalRequiredCount[i].text, ConfirmBuyItem_OnMouseUpClick, CloseConfirmBuyItem_OnMouseUpClick,ResourceTypes.Crystals);
                    break;
                }
            }
        }

        void ConfirmBuyItem_OnMouseUpClick(object sender)
        {
            // Buys the type stored by the last buy press, not a value taken from the dialog.
            GameSettings.Instance.Player.RequestBuyInventoryItem(BuyInventoryItemRecived, m_ItemType);
            IslandWindowsManager.Instance.HideWindowOnTop();
        }
        void CloseConfirmBuyItem_OnMouseUpClick(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        void CollectButton_OnMouseUpClick(object sender)
        {
            UIButtonClick buttonSource = (UIButtonClick)sender;
            UICollection col = buttonSource.transform.parent.GetComponent<UICollection>();
            // The request is sent here, and OnCollectionCollected below fires without waiting for
            // the reply.
            GameSettings.Instance.Player.RequestCreateCollection(CreateCollectionRecived, col.CollectionRef.Id);

            if (OnCollectionCollected != null)
            {
                OnCollectionCollected();
                OnCollectionCollected = null;
            }
        }

        /// <summary>
        /// Redraws one row from the current inventory. A MaxReusltItems of -1 means no cap: the
        /// count is shown alone, otherwise as "count/max". Example with max 2 and result 1,
        /// ingredients 3/3, 1/2 and 0/1: the second and third buy buttons are shown,
        /// itemNotRequired ends at 1, and collect stays hidden. Once the result reaches 2, all buy
        /// buttons are hidden and itemNotRequired is 3, but the max check still hides collect.
        /// </summary>
        void SetUICollection(UICollection uiCol, Collection collection)
        {
            Inventory inv = GameSettings.Instance.Player.PlayerInventory;

            InventoryItem resultItem = inv.GetInventoryItem(collection.ResultItem.ItemType);

            uiCol.CollectionName.text = LocalizationManager.GetText(collection.CollectionName);

            uiCol.ResultItem.ItemRef = resultItem;
            uiCol.ResultItem.ItemIcon.spriteName = collection.ResultItem.ItemType.ToString();
            uiCol.ResultItem.ItemIcon.SetDimensions(120, 120);
            uiCol.ResultItem.ItemName.text = LocalizationManager.GetText(resultItem.ItemType.ToString());
            
            if (collection.MaxReusltItems == -1)
            {
                uiCol.ResultItem.ItemCount.text = resultItem.Count.ToString();
            }
            else
            {
                uiCol.ResultItem.ItemCount.text = string.Format("{0}/{1}", resultItem.Count, collection.MaxReusltItems);
            }

            if(resultItem.Count == 0)
            {
                uiCol.ResultItem.RequireItem = true;
            }

            int itemNotRequired = 0;
            for (int i = 0; i < 3; i++)
            {
                InventoryItem requiredItem = inv.GetInventoryItem(collection.RequiredItems[i].ItemType);
                int requiredItemCount = collection.RequiredItems[i].ItemCount;

                uiCol.ItemsRequired[i].ItemRef = requiredItem;
                uiCol.ItemsRequired[i].ItemCount.text = string.Format("{0}/{1}", requiredItem.Count,requiredItemCount);
                
                uiCol.ItemsRequired[i].ItemIcon.spriteName = requiredItem.ItemType.ToString();
                uiCol.ItemsRequired[i].ItemIcon.SetDimensions(120, 120);
                uiCol.ItemsRequired[i].ItemName.text = LocalizationManager.GetText(requiredItem.ItemType.ToString());

                uiCol.CrystalRequiredCount[i].text = requiredItem.CrystalCost.ToString();
                uiCol.ItemsRequired[i].RequireItem = requiredItem.Count < requiredItemCount;
                // A buy button shows only while the result is below its cap (or uncapped) and this
                // ingredient is short. Every other case counts as satisfied.
                if ((collection.MaxReusltItems == -1 || resultItem.Count < collection.MaxReusltItems) && (requiredItem.Count < requiredItemCount))
                {
                    uiCol.BuyItemButtons[i].gameObject.SetActive(true);
                    continue;
                }
                uiCol.BuyItemButtons[i].gameObject.SetActive(false);

                itemNotRequired++;
            }

            if ((resultItem.Count < collection.MaxReusltItems) || collection.MaxReusltItems == -1)
            {
                // Collect needs all three ingredients to be counted as satisfied.
                if (itemNotRequired >= 3)
                {
                    uiCol.CollectButton.gameObject.SetActive(true);
                }
                else
                {
                    uiCol.CollectButton.gameObject.SetActive(false);
                }
            }
            else
            {
                uiCol.CollectButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Refreshes every shown row from its own CollectionRef. The buy and collect replies call
        /// it after changing the inventory.
        /// </summary>
        void UpadteCollectionItemValues()
        {
            for (int i = 0; i < m_CollectionObjs.Count; i++)
            {
                SetUICollection(m_CollectionObjs[i], m_CollectionObjs[i].CollectionRef);
            }
        }

        void RemoveAllItems()
        {
            for (int i = 0; i < m_CollectionObjs.Count; i++)
            {
                UnityEngine.Object.Destroy(m_CollectionObjs[i].gameObject);
            }
            // Clearing the list means the next Show starts with no stale rows.
            m_CollectionObjs.Clear();
        }

        /// <summary>
        /// A "NoResources" key marks a failure and opens the no-resources window. On success, the
        /// new crystal balance replaces the old one, and the difference is logged as the amount
        /// spent (example: 50 to 30 logs 20). The item is added before the rows are refreshed, so
        /// the new counts show up.
        /// </summary>
        void BuyInventoryItemRecived(ISFSObject data)
        {
            if (!data.ContainsKey("NoResources"))
            {
                InventoryItemType itemType = (InventoryItemType)System.Enum.Parse(typeof(InventoryItemType), data.GetUtfString("itemType"));
                int itemCount = data.GetInt("itemCount");

                int oldCrystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                melritec.unity.analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                   AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.CollectionBuyItem),
                                   itemType.ToString(),
                                   (oldCrystals - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                                   GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());

                IslandUIManager.Instance.UpdateUIResources();

                GameSettings.Instance.Player.PlayerInventory.AddItem(itemType, itemCount);

                UpadteCollectionItemValues();
            }
            else
            {
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
        }

        /// <summary>
        /// A "NotAvailable" key marks a failure. Otherwise both strings are parsed with
        /// InventoryItem.Parse: every removed entry is taken out of the inventory, and only the
        /// first result entry is added, before the rows are refreshed and analytics and the
        /// Collector achievement are updated.
        /// </summary>
        void CreateCollectionRecived(ISFSObject data)
        {
            if (!data.ContainsKey("NotAvailable"))
            {
                string resultItem = data.GetUtfString("resultItem");
                string removedItems = data.GetUtfString("removedItems");

                InventoryItem[] resItem = InventoryItem.Parse(resultItem);
                InventoryItem[] removedItem = InventoryItem.Parse(removedItems);

                Inventory inv = GameSettings.Instance.Player.PlayerInventory;

                for (int i = 0; i < removedItem.Length; i++)
                {
                    inv.RemoveItem(removedItem[i].ItemType, removedItem[i].Count);
                }

                inv.AddItem(resItem[0].ItemType, resItem[0].Count);

                UpadteCollectionItemValues();

                melritec.unity.analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.GatherCollection),
                                   resItem[0].ItemType.ToString());

                AchivementData.AddProgressToAchivement(AchivementTypes.Collector);
            }
            else
            {
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
        }

        /// <summary>
        /// Toggles the colliders on every row's buttons and items. The scroll view is taken from
        /// two levels above the first row, so at least one row must be shown.
        /// </summary>
        public void DisableInput(bool state)
        {
            foreach (var collection in m_CollectionObjs)
            {
                foreach (var btn in collection.BuyItemButtons)
                {
                    btn.GetComponent<Collider>().enabled = !state;
                }

                foreach (var item in collection.ItemsRequired)
                {
                    item.ClickButton.GetComponent<Collider>().enabled = !state;
                }

                collection.ResultItem.ClickButton.GetComponent<Collider>().enabled = !state;
            }

            m_CollectionObjs[0].transform.parent.transform.parent.gameObject.GetComponent<UIScrollView>().enabled = !state;
        }

        /// <summary>
        /// Finds the first row whose result item type matches, with i counting the rows before it,
        /// then raises the shared parent by 314 per preceding row. Example: the third row (i = 2)
        /// moves the parent up by 628. There has to be a matching row, because uiCol is used
        /// without a null check.
        /// </summary>
        public UICollection FocusOnItem(InventoryItemType resultItem)
        {
            UICollection uiCol = null;

            int i = 0;
            foreach (var col in m_CollectionObjs)
            {
                if (col.ResultItem.ItemRef.ItemType == resultItem)
                {
                    uiCol = col;
                    break;
                }
                i++;
            }

            uiCol.transform.parent.transform.localPosition = new Vector3(
                uiCol.transform.parent.transform.localPosition.x,
                uiCol.transform.parent.transform.localPosition.y + (314 * i),
                uiCol.transform.parent.transform.localPosition.z);

            return uiCol;
        }

        /// <summary>
        /// Returns the first row whose collect button is active, paired with its position in the
        /// list. If no row has one, the default pair is returned, with key 0 and a null row.
        /// </summary>
        public KeyValuePair<int,UICollection> GetCollectionPossibleToCollect()
        {
            KeyValuePair<int,UICollection> u = new KeyValuePair<int, UICollection>();

            int i = 0;
            foreach (var col in m_CollectionObjs)
            {
                if (col.CollectButton.gameObject.activeSelf)
                {
                    u = new KeyValuePair<int, UICollection>(i,col);
                    return u;
                }
                i++;
            }

            return u;
        }
    }
}
