/*
 * Builds and runs the hero equipment screen: a scrolling row of inventory cells filled with the
 * player's equipable items, plus one equipment slot per hero stat that shows what is equipped.
 * Init must run first, because every other method depends on the player, home, stat colours and
 * cells that it sets up. Clicking an item selects it, and clicking the same item again sends an
 * equip request. The server reply then updates the character's equipment map and the matching
 * slot. Info buttons open an info or sell window, and a confirmed sale can rebuild the row. The
 * drag-input members share m_ClickedItem and m_SelectedItem with the click handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
    public class UIItemsController : MonoBehaviour, iPlayerCharacterInputControllerUser
    {
        [HeaderAttribute("Text")]
        public UILabel EqupementTitle;
        public UILabel EquipmentTapLabel;

        [HeaderAttribute("Prefabs")]
        public GameObject CellPrefab;
        public GameObject InventoryItemPrefab;
        public InfoClickButton InfoButtonPrefab;

        [HeaderAttribute("References")]
        public GameObject EquipmentCellsRoot;
        public GameObject CellAnchorPosition;
        public UIScrollView EquipmentPanel;
        public UIAtlas Atlas;

        /// <summary>
        /// One cell per equipment capacity slot, in left-to-right order; the whole array is
        /// replaced when the row is rebuilt.
        /// </summary>
        public UIItemCell[] InventoryCells { get; private set; }
        /// <summary>
        /// Equipment slots indexed by (int)HeroParams, so there must be an entry for every stat
        /// that can appear in the equipment map or in an equip reply.
        /// </summary>
        public UIItemCell[] CellsForItems;

        /// <summary>
        /// Raised only after the server confirms an equip and the slot has been updated.
        /// </summary>
        public Action OnItemEquiped;

        [Serializable]
        public struct StatColor
        {
            public CharacterData.HeroParams StatType;
            public Color Color;
        }
        /// <summary>
        /// Inspector list of stat colours; if a stat is listed twice, InitStatColors keeps only the
        /// first entry.
        /// </summary>
        public StatColor[] StatColors;        

        private PlayerData m_Player;
        private bool m_IsInitialized;
        private HeroHome m_HeroHome;
        private Vector3 m_ClickPosDelta = Vector3.zero;
        private Vector3 m_OriginalItemScale = Vector3.zero;
        /// <summary>
        /// InventoryItemType.Max serves as the "nothing selected" marker.
        /// </summary>
        private InventoryItemType m_SelectedItem = InventoryItemType.Max;
        private InventoryItemType m_ClickedItem = InventoryItemType.Max;
        private BaseWindow m_ShowedInfoWnd;
        private BaseWindow m_SellWnd;
        /// <summary>
        /// Item type picked through an info button; the sell flow reads it until the sale reply
        /// arrives.
        /// </summary>
        private InventoryItemType m_ItemType;
        private InfoClickButton[] m_ItemInfoButtons;
        /// <summary>
        /// Set while a click-triggered equip request is pending so that repeated clicks send
        /// nothing more until the reply.
        /// </summary>
        private bool m_EquipRequestSend = false;
        private Dictionary<CharacterData.HeroParams, StatColor> m_StatColors;

        /// <summary>
        /// Horizontal distance in local units between neighbouring inventory cells.
        /// </summary>
        private float m_InventoryCellXOffset = 240;

        public void Init(PlayerData player, HeroHome heroHome)
        {
            // Later calls are ignored, so cells and items are never created twice.
            if (m_IsInitialized)
            {
                return;
            }

            m_Player = player;
            m_HeroHome = heroHome;
            // Captured before any item is created, because equipped items are scaled from this
            // base.
            m_OriginalItemScale = InventoryItemPrefab.transform.localScale;
            SetupHandlers();
            Localize();
            // Must run before ShowInventoryItems, which reads the colour dictionary through
            // GetStatColor.
            InitStatColors();
            LoadEquipmentItems(m_Player);
            InventoryCells = CreateInventoryCells();
            ShowInventoryItems(InventoryCells);
            // The collections hint appears only when the home has no show callback and there are
            // fewer than 3 equipable items. Because of short-circuiting, the PlayerPrefs countdown
            // is checked, and decremented, only when those two conditions already hold.
            if(m_HeroHome.OnPlayerCharacterShow == null && m_Player.PlayerInventory.GetInventoryItems(InventoryItemClass.Equipable).Count < 3 && 
               DelayShowInfoCollectionsExceeded())
            {
                ShowInfoItemsCollect();
            }
            m_IsInitialized = true;
        }

        private void SetupHandlers()
        {
            
        }

        private void Localize()
        {
            EqupementTitle.text = LocalizationManager.GetText("EquipmentTitle");
            EquipmentTapLabel.text = LocalizationManager.GetText("PlayerCharacterTap");
        }

        private void LoadEquipmentItems(PlayerData player)
        {
            foreach (var item in player.PlayerCharacter.eqiupementItems.Keys)
            {
                EquipmentInventoryItem(item, player.PlayerCharacter.eqiupementItems[item]);
            }
        }

        /// <summary>
        /// Two-click equip. If item A is clicked first, A becomes selected. A second click on A
        /// sends a request, but only if A is not equipped and no request is pending, and it then
        /// clears the selection. Clicking B after A just moves the selection to B. In every case
        /// the clicked item is recorded for the drag interface.
        /// </summary>
        private void ClickOnItemHandler_OnMouseDownClick(System.Object sender)
        {
            UIButtonClick clickButton = (UIButtonClick)sender;
            UIItemCell cell = clickButton.GetComponent<UIItemCell>();
            if(cell.ItemInCell.ItemType == m_SelectedItem && !m_Player.PlayerCharacter.eqiupementItems.ContainsValue(cell.ItemInCell.ItemType) && !m_EquipRequestSend)
            {
                m_EquipRequestSend = true;
                m_Player.RequestEquipItem(EquipItemRecived, m_SelectedItem);
                m_SelectedItem = InventoryItemType.Max;
            }
            else
            {
                m_SelectedItem = cell.ItemInCell.ItemType;
            }

            m_ClickedItem = cell.ItemInCell.ItemType;
        }

        private void EquipItemRecived(SFSObject data)
        {
            // Enum.Parse throws if the server sends a name that is not in the enum.
            InventoryItemType itemType = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), data.GetUtfString("itemType"));
            CharacterData.HeroParams heroParam = (CharacterData.HeroParams)Enum.Parse(typeof(CharacterData.HeroParams), data.GetUtfString("heroParamType"));

            // Adding or overwriting keeps exactly one item per stat in the equipment map.
            if (!m_Player.PlayerCharacter.eqiupementItems.ContainsKey(heroParam))
            {
                m_Player.PlayerCharacter.eqiupementItems.Add(heroParam, itemType);
            }
            else
            {
                m_Player.PlayerCharacter.eqiupementItems[heroParam] = itemType;
            }

            EquipmentInventoryItem(heroParam, itemType);
            m_EquipRequestSend = false;
            if(OnItemEquiped != null)
            {
                OnItemEquiped();
            }
        }

        /// <summary>
        /// Reuses the UIItem already in the slot, if there is one, so re-equipping a stat swaps the
        /// icon instead of stacking objects. Otherwise it creates a new item at the slot's position
        /// under EquipmentCellsRoot. It hides the slot's placeholder icon and draws the item at 1.3
        /// times its original scale. The sprite name is the enum name, so the atlas needs a sprite
        /// named after each item type.
        /// </summary>
        private void EquipmentInventoryItem(CharacterData.HeroParams heroParam, InventoryItemType itemType)
        {

            UIItem itemPrefab = CellsForItems[(int)heroParam].ItemInCell;

            if (itemPrefab == null)
            {
                GameObject itemObject = NGUITools.AddChild(EquipmentCellsRoot, InventoryItemPrefab);
                itemObject.transform.localPosition = CellsForItems[(int)heroParam].transform.localPosition;
                itemPrefab = itemObject.GetComponent<UIItem>();
            }

            CellsForItems[(int)heroParam].ItemInCell = itemPrefab;
            CellsForItems[(int)heroParam].BGIcon.enabled = false;
            itemPrefab.ItemIcon.depth = 8;
            itemPrefab.transform.localScale = m_OriginalItemScale * 1.3f;
            itemPrefab.ItemType = itemType;
            itemPrefab.ItemIcon.spriteName = itemType.ToString();
        }

        private UIItemCell[] CreateInventoryCells()
        {
            // The loop runs from 1 to capacity inclusive and stores each cell at i - 1. With
            // capacity 3 and an anchor at x = 0, cells sit at x = 0, 240 and 480.
            UIItemCell[] inventoryCells = new UIItemCell[m_HeroHome.CurrentUpgrade.CharacterEquipmentCapacity];
            Vector3 cellPosition = CellAnchorPosition.transform.localPosition;

            for (int i = 1; i < m_HeroHome.CurrentUpgrade.CharacterEquipmentCapacity + 1; i++)
            {
                GameObject cellObject = NGUITools.AddChild(EquipmentPanel.gameObject, CellPrefab);
                cellObject.transform.localPosition = cellPosition;
                UIItemCell cell = cellObject.GetComponent<UIItemCell>();

                inventoryCells[i - 1] = cell;

                cellPosition.x += m_InventoryCellXOffset;
            }

            return inventoryCells;
        }


        /// <summary>
        /// Places the item at index i on cell i, so the number of equipable items is expected not
        /// to exceed the number of cells. The cell background takes the colour of the stat the item
        /// boosts, white if no colour is set.
        /// </summary>
        private void ShowInventoryItems(UIItemCell[] cells)
        {
            List<InventoryItem> allItems = m_Player.PlayerInventory.GetInventoryItems(InventoryItemClass.Equipable);
            m_ItemInfoButtons = new InfoClickButton[allItems.Count];

            for (int i = 0; i < allItems.Count; i++)
            {
                EquipableInventoryItem item = allItems[i] as EquipableInventoryItem;
                GameObject itemObject = NGUITools.AddChild(EquipmentPanel.gameObject, InventoryItemPrefab);
                itemObject.transform.localPosition = cells[i].transform.localPosition;

                cells[i].BG.color = GetStatColor(item.BoostedStat);

                UIItem itemPrefab = itemObject.GetComponent<UIItem>();
                cells[i].ItemInCell = itemPrefab;
                cells[i].ItemBonusDescription.text = string.Format("+{0}", item.BoostedLevel);
                cells[i].ClickHandler.OnMouseDownClick += ClickOnItemHandler_OnMouseDownClick;

                itemPrefab.ItemIcon.spriteName = item.ItemType.ToString();
                itemPrefab.ItemType = item.ItemType;
                // Each info button stores its cell index in ClickButtonValue, which
                // InventoryCell_OnMouseUpClick uses to find the item. The offset places the button
                // at the cell's upper left.
                InfoClickButton btn = Instantiate<InfoClickButton>(InfoButtonPrefab);
                btn.transform.parent = EquipmentPanel.transform;
                btn.transform.localPosition = cells[i].transform.localPosition + new Vector3(-87f, 90f, 0f);
                btn.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                btn.Button.ClickButtonValue = i;
                m_ItemInfoButtons[i] = btn;
                btn.Button.OnMouseUpClick += InventoryCell_OnMouseUpClick;
            }
        }

        /// <summary>
        /// Destroys every cell, every placed item and every info button, then creates them again
        /// from the current inventory. It runs after a sale removes an item type, so indices and
        /// buttons match again.
        /// </summary>
        private void RebuildinventoryCellsItems()
        {
            for (int i = 0; i < InventoryCells.Length; i++)
            {
                if(InventoryCells[i].ItemInCell != null)
                    Destroy(InventoryCells[i].ItemInCell.gameObject);
                 
                Destroy(InventoryCells[i].gameObject);
            }

            for (int i = 0; i < m_ItemInfoButtons.Length; i++)
            {
                Destroy(m_ItemInfoButtons[i].gameObject);
            }

            InventoryCells = CreateInventoryCells();
            ShowInventoryItems(InventoryCells);
        }

        private void InventoryCell_OnMouseUpClick(System.Object sender)
        {
            UIButtonClick button = (UIButtonClick)sender;
            // Equipped items get a plain info window and cannot be sold from here; unequipped
            // items get a sell window. Both windows use the text key formed by the type name plus
            // "Description".
            m_ItemType = InventoryCells[button.ClickButtonValue].ItemInCell.ItemType;
            if (m_Player.PlayerCharacter.eqiupementItems.ContainsValue(m_ItemType))
            {
                IslandWindowsManager.Instance.ShowInfoWindowWithClose(LocalizationManager.GetText("ItemInfoTitle"), LocalizationManager.GetText((m_ItemType.ToString() + "Description")), OnInfoItemClosePress);
            }
            else
            {
                m_SellWnd = IslandWindowsManager.Instance.ShowSellWindow(LocalizationManager.GetText("ItemInfoTitle"), LocalizationManager.GetText((m_ItemType.ToString() + "Description")),
                    LocalizationManager.GetText("SellItemButton"), OnInfoItemSellButtonPress, OnInfoItemClosePress);
            }
        }

        private void OnInfoItemClosePress(System.Object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Builds the lookup from the inspector array, skipping later duplicates of a stat.
        /// </summary>
        private void InitStatColors()
        {
            m_StatColors = new Dictionary<CharacterData.HeroParams, StatColor>();
            for (int i = 0; i < StatColors.Length; i++)
            {
                if(!m_StatColors.ContainsKey(StatColors[i].StatType))
                {
                    m_StatColors.Add(StatColors[i].StatType, StatColors[i]);
                }
            }
        }

        private Color GetStatColor(CharacterData.HeroParams paramType)
        {
            if(m_StatColors.ContainsKey(paramType))
            {
                return m_StatColors[paramType].Color;
            }
            else
            {
                return Color.white;
            }
        }


        /// <summary>
        /// Replaces the info window with a count window whose count is fixed at "1" and whose
        /// arrows are hidden, so each request sells a single item. The price shown comes from the
        /// item's SellCost.
        /// </summary>
        private void OnInfoItemSellButtonPress(System.Object sender)
        {
            m_SellWnd.DisableWindow();
            EquipableInventoryItem item = (EquipableInventoryItem)GameSettings.Instance.Player.PlayerInventory.GetInventoryItem(m_ItemType);
            m_SellWnd = IslandWindowsManager.Instance.ShowSellCountWindow(LocalizationManager.GetText("SellItemTitle"),
                                                                                            string.Format(LocalizationManager.GetText("SellItemText"), item.SellCost),
                                                                                            LocalizationManager.GetText("SellItemButton"), LocalizationManager.GetText("SellCountItemTitle"),
                                                                                            null, null,
                                                                                            OkSellItemPress, CloseSellItemPress);

            SellCountWindow win = (SellCountWindow)m_SellWnd;
            win.CountText.text = "1";
            win.LeftArrowButton.gameObject.SetActive(false);
            win.RightArrowButton.gameObject.SetActive(false);

        }

        void OkSellItemPress(System.Object sender)
        {
            m_SellWnd.DisableWindow();
            // The reply is handled by SellEquipementItemReceived; m_ItemType is still the item
            // that was picked from the info button.
            GameSettings.Instance.Player.RequestSellEquipementItem(SellEquipementItemReceived, m_ItemType);
        }

        void CloseSellItemPress(System.Object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        private void SellEquipementItemReceived(SFSObject data)
        {
            // Without a "success" key nothing changes, but the top window is still hidden.
            if (data.ContainsKey("success"))
            {
                int gold = data.GetInt("gold");
                // itemCount is the number of items left after the sale; when it reaches 0, the
                // type is removed and the row is rebuilt.
                int itemCount = data.GetInt("itemCount");
                InventoryItemType itemType = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), data.GetUtfString("itemType"));
                if (itemCount == 0)
                {
                    m_Player.PlayerInventory.RemoveItem(itemType); 
                    RebuildinventoryCellsItems();
                }

                // The gold total from the server replaces the local value instead of being added
                // to it.
                GameSettings.Instance.Player.PlayerResources.Gold = gold;
                IslandUIManager.Instance.UpdateUIResources();
            }
            IslandWindowsManager.Instance.HideWindowOnTop();
        }
        
        #region PlayerPrefs shit
        /// <summary>
        /// Countdown stored in PlayerPrefs. While it is positive, each call lowers it by one and
        /// returns false, and at zero the call returns true. After ShowInfoItemsCollect sets it to
        /// 3, the next three qualifying checks store 2, 1 and 0, and the fourth check shows the
        /// hint again.
        /// </summary>
        private bool DelayShowInfoCollectionsExceeded()
        {
            int totalSeconds = PlayerPrefs.GetInt("infoHeroBounsItems", 0);
            if (totalSeconds > 0)
            {
                PlayerPrefs.SetInt("infoHeroBounsItems", PlayerPrefs.GetInt("infoHeroBounsItems") - 1);
                PlayerPrefs.Save();
                return false;
            }
            else
            {
                return true;
            }
        }

        private void ShowInfoItemsCollect()
        {
            m_ShowedInfoWnd = IslandWindowsManager.Instance.ShowTutorialInformationWindow(windows.informationWindows.RelativeDirections.Left, LocalizationManager.GetText("CollectionsInfo"), CloseInfoCollectionsWndHandler);
            PlayerPrefs.SetInt("infoHeroBounsItems", 3);
            PlayerPrefs.Save();
        }

        private void CloseInfoCollectionsWndHandler(System.Object sender)
        {
            // The null check and reset make a second close call do nothing.
            if (m_ShowedInfoWnd != null)
            {
                m_ShowedInfoWnd.Hide();
                m_ShowedInfoWnd = null;
            }
        }
        #endregion


        #region SWITCH_INPUT_CONTROLLER
        /// <summary>
        /// Turns the colliders of the equipment slots only, not the inventory cells, off when state
        /// is true and on when it is false.
        /// </summary>
        public void DisableInput(bool state)
        {
            foreach (var item in CellsForItems)
            {
                item.GetComponent<UnityEngine.Collider>().enabled = !state;
            }
        }

        public void ResetClickData()
        {
            m_ClickedItem = InventoryItemType.Max;
        }

        /// <summary>
        /// True from any item click until ResetClickData; PickedObjectIsInRange uses the same test.
        /// </summary>
        public bool ClickedObjectIsInRange()
        {
            return m_ClickedItem != InventoryItemType.Max;
        }

        /// <summary>
        /// Disables the scroll view while an item is dragged so the drag does not scroll the row;
        /// PickedObjectReleased turns it back on.
        /// </summary>
        public void PickObject()
        {
            EquipmentPanel.enabled = false;
        }

        public bool PickedObjectIsInRange()
        {
            return m_ClickedItem != InventoryItemType.Max;
        }

        public UIAtlas AssignMovingObjectAtlas()
        {
            return Atlas;
        }

        public string AssignMovingObjectSprite()
        {
            // The dragged sprite is named after the selected item, matching the sprite names used
            // for item icons.
            return m_SelectedItem.ToString();
        }

        /// <summary>
        /// A drop on any collider that has a UIItemCell sends an equip request for the clicked
        /// item. The slot that gets filled comes from the stat in the server reply, not from the
        /// cell it was dropped on.
        /// </summary>
        public void ReleasePickedObject(Collider collider)
        {
            UIItemCell cell = collider.GetComponent<UIItemCell>();
            if (cell != null)
            {
                m_Player.RequestEquipItem(EquipItemRecived, m_ClickedItem);
            }
        }

        public void PickedObjectReleased()
        {
            EquipmentPanel.enabled = true;
        }
        #endregion

    }
}
