/*
 * Runs the player's inventory drop-down window, which switches between an items tab and a
 * collections tab and can be put into a send mode for giving an item to another player. Start
 * publishes the window through the static Instance, localizes labels, wires the three buttons and
 * opens the items tab. Every tab change goes through SelectView, which hides the current view and
 * builds a new one under the matching anchor. The send flag and the recipient live in one
 * SendModeData value, which item widgets read through Instance. A tutorial can ask for the
 * collections tab to open once the window's controller reports that the screen has appeared, with
 * focus on one item type.
 */
using Facebook.MiniJSON;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.windows.playerInventory;
using Sfs2X.Entities.Data;
using System.Linq;
using UnityEngine;

namespace melritec.unity.pirates.ui.island.playerInventory
{
    public class UIPlayerInventory : DropDownWindow
    {
        private enum ViewType
        {
            Items, Collections
        }
        /// <summary>
        /// Holds the send flag and the recipient ID together. Because m_SendModeData is a field and
        /// not a property, the SendMode and RecepientID setters change it in place rather than
        /// changing a copy.
        /// </summary>
        private struct SendModeData
        {
            public bool SendMode;
            public int ID;
            public SendModeData(bool sendMode, int id)
            {
                SendMode = sendMode;
                ID = id;
            }
        }

        /// <summary>
        /// Set in Start, so it stays null until Start has run. UISelledInventoryItem reads SendMode
        /// and RecepientID through it.
        /// </summary>
        public static UIPlayerInventory Instance;

        public TMPro.TextMeshPro MainTitle;
        public UILabel Description;
        public UILabel SendModeTip;
        public GameObject SendModeObj;

        public UISprite ItemsButtonSprite;
        public UISprite CollectionsButtonSprite;
        public UIButtonClick ItemsButton;
        public UIButtonClick CollectionsButton;
        public UIButtonClick CloseWindowButton;

        public GameObject CollectionsRoot;
        public GameObject ItemsRoot;

        public UILabel CollectionsTitleText;
        public UILabel ItemsTitleText;

        public GameObject CollectionsInstantiateAnchor;
        public GameObject ItemsInstantiateAnchor;
        public GameObject ItemPrefab;
        public GameObject CollectionPrefab;

        private IUInventoryView m_SelectedView;
        private InventoryItemType m_ItemTypeToFocus;
        private BaseWindow m_ShowenInfoWnd;
        /// <summary>
        /// Starts outside send mode, with -1 as the recipient until SwitchToSendMode stores a real
        /// ID.
        /// </summary>
        private SendModeData m_SendModeData = new SendModeData(false, -1);

        public IUInventoryView SelectedView { get { return m_SelectedView; } }

        public bool SendMode
        {
            get { return m_SendModeData.SendMode; }
            private set { m_SendModeData.SendMode = value; }
        }

        public int RecepientID
        {
            get { return m_SendModeData.ID; }
            set { m_SendModeData.ID = value; }
        }

        void Start()
        {
            Instance = this;
            Localize();
            SetupButtonHandlers();

            SelectView(ViewType.Items);

            // The collect-items hint is considered only while the player has fewer than 5
            // inventory items and BonusMissionOpen is below 5. ShowInfoItemsCollect then decides
            // whether it actually appears.
            if (GameSettings.Instance.Player.PlayerInventory.GetInventoryItems().Count < 5 && GameSettings.Instance.Player.PlayerMissionsData.BonusMissionOpen < 5)
            {
                ShowInfoItemsCollect();
            }
        }

        private void Localize()
        {
            // Skipped in send mode, so a send description already written by SwitchToSendMode is
            // not replaced.
            if (!SendMode)
                Description.text = LocalizationManager.GetText("YourItemsText");
            MainTitle.text = LocalizationManager.GetText("InventoryTitle");
            ItemsTitleText.text = LocalizationManager.GetText("ItemsTitleText");
            CollectionsTitleText.text = LocalizationManager.GetText("CollectionsTitleText");
        }

        private void SetupButtonHandlers()
        {
            ItemsButton.OnMouseUpClick += InventoryItemsButton_OnMouseUpClick;
            CollectionsButton.OnMouseUpClick += CollectionsButton_OnMouseUpClick;
            CloseWindowButton.OnMouseUpClick += CloseWindowButton_OnMouseUpClick;
        }

        private void CloseInfoBonusItems_OnMouseUpClick(object sender)
        {
            if (m_ShowenInfoWnd != null)
            {
                m_ShowenInfoWnd.Hide();
            }
        }

        private void CloseWindowButton_OnMouseUpClick(object sender)
        {
            this.Hide();
        }

        private void InventoryItemsButton_OnMouseUpClick(object sender)
        {
            SelectView(ViewType.Items);
        }

        private void CollectionsButton_OnMouseUpClick(object sender)
        {
            SelectView(ViewType.Collections);
        }

        private void SelectView(ViewType viewType)
        {
            // Views are never reused: the old one is hidden and each switch constructs and shows a
            // fresh one.
            if (m_SelectedView != null)
                m_SelectedView.Hide();

            switch (viewType)
            {
                case ViewType.Items:
                    {
                        m_SelectedView = new UIInventoryItemsView();
                        // The selected tab's sprite is hidden and the other tab's sprite is shown,
                        // and only the matching root stays active.
                        ItemsButtonSprite.gameObject.SetActive(false);
                        CollectionsButtonSprite.gameObject.SetActive(true);
                        CollectionsRoot.SetActive(false);
                        ItemsRoot.SetActive(true);
                        m_SelectedView.Show(ItemPrefab, ItemsInstantiateAnchor.transform);
                        break;
                    }
                case ViewType.Collections:
                    {
                        m_SelectedView = new UIInventoryCollectionsView();
                        CollectionsButtonSprite.gameObject.SetActive(false);
                        ItemsButtonSprite.gameObject.SetActive(true);
                        ItemsRoot.SetActive(false);
                        CollectionsRoot.SetActive(true);
                        m_SelectedView.Show(CollectionPrefab, CollectionsInstantiateAnchor.transform);
                        break;
                    }
            }

        }

        private void ShowInfoItemsCollect()
        {
            // The "infoBounsItems" preference counts down the qualifying opens that remain before
            // the hint shows again. A missing key reads as 0, so the first qualifying open shows
            // the hint.
            int showInfo = PlayerPrefs.GetInt("infoBounsItems", 0);

            if (showInfo <= 0)
            {
                m_ShowenInfoWnd = IslandWindowsManager.Instance.ShowTutorialInformationWindow(RelativeDirections.Left,
                   LocalizationManager.GetText("CollectItemsInfo"), CloseInfoBonusItems_OnMouseUpClick);
                // The int overload of Random.Range excludes its upper bound, so this stores 3 or
                // 4. With 3, the next three calls step it 3, 2, 1, 0, and the fourth call shows
                // the hint again.
                PlayerPrefs.SetInt("infoBounsItems", UnityEngine.Random.Range(3, 5));
            }
            else
            {
                PlayerPrefs.SetInt("infoBounsItems", PlayerPrefs.GetInt("infoBounsItems") - 1);
            }

            PlayerPrefs.Save();
        }

        /// <summary>
        /// When state is true, the colliders of the close and items buttons are disabled and the
        /// current view is told to block its own input; when false, they are enabled again.
        /// </summary>
        public void DisableInput(bool state)
        {
            CloseWindowButton.GetComponent<Collider>().enabled = !state;
            ItemsButton.GetComponent<Collider>().enabled = !state;

            if (m_SelectedView is UIInventoryItemsView)
            {
                ((UIInventoryItemsView)m_SelectedView).DisableInput(state);
            }

            if (m_SelectedView is UIInventoryCollectionsView)
            {
                ((UIInventoryCollectionsView)m_SelectedView).DisableInput(state);
            }
        }

        public override void Hide()
        {
            // Resets to the items tab before hiding, but only when the collections button's object
            // is inactive.
            if (!CollectionsButton.gameObject.activeSelf)
            {
                SelectView(ViewType.Items);
            }
            base.Hide();
        }

        public void SwitchToSendMode(int recepientID)
        {
            Description.text = LocalizationManager.GetText("InventorySendTitle");
            SendModeTip.text = LocalizationManager.GetText("InventorySendDesc");
            SendModeTip.gameObject.SetActive(true);
            // Both tab colliders are turned off, so the player stays on the current tab while
            // choosing an item to send.
            ItemsButton.GetComponent<Collider>().enabled = false;
            CollectionsButton.GetComponent<Collider>().enabled = false;
            // Moves SendModeObj to y = -35 while keeping x and z, and gives its UIPanel a new clip
            // range for the send-mode layout.
            SendModeObj.transform.localPosition = new Vector3(SendModeObj.transform.localPosition.x, -35, SendModeObj.transform.localPosition.z);
            SendModeObj.GetComponent<UIPanel>().clipRange = new Vector4(0,-40,554,450);
            SendMode = true;
            RecepientID = recepientID;
        }

        //For Tutorial
        public void SelectCollectionTabOnWndAppear(InventoryItemType itemType)
        {
            // The item type is stored for m_Controller_OnScreenAppeared, which runs only when the
            // controller raises OnScreenAppeared, so the tab switch waits until the window is on
            // screen.
            m_ItemTypeToFocus = itemType;
            m_Controller.OnScreenAppeared += m_Controller_OnScreenAppeared;
        }

        void m_Controller_OnScreenAppeared(object sender)
        {
            // SelectView creates a UIInventoryCollectionsView here, so the type check passes and
            // the stored item type gets focus.
            SelectView(ViewType.Collections);
            if(m_SelectedView is UIInventoryCollectionsView)
                ((UIInventoryCollectionsView)m_SelectedView).FocusOnItem(m_ItemTypeToFocus);
        }
    }
}
