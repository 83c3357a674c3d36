/*
 * Runs the island shop window: its tabs, resource labels and slide animation. Awake publishes the
 * object in the static Instance, and Init must run before Show because it creates the window
 * controller and wires the buttons. Hide slides the window out, and when the controller reports
 * the screen gone, the bought texture is unloaded. DisableWindow then fires OnCloseWindow once and
 * clears Instance. Shop items reach this class through Instance to switch tabs or close the
 * window.
 */
using melritec.unity.analytics;
using melritec.unity.iTweens;
using static melritec.unity.pirates.playerData.CharacterData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.sound;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandShopManager : BaseWindow
    {
        /// <summary>
        /// Both events fire once: each is invoked with false and then cleared, OnStartHandler in
        /// Start and OnCloseWindow in DisableWindow.
        /// </summary>
        public delegate void ShopEventHandler(bool ob = false);
        public event ShopEventHandler OnCloseWindow;
        public event ShopEventHandler OnStartHandler;

        public static IslandShopManager Instance;

        /// <summary>
        /// Tab values are used as indices into MainPageTabs and ContentTabs by the SelectTab
        /// methods and FocusOnItem, so both arrays must follow this order.
        /// </summary>
        public enum TabTypes
        {
            Treasures = 0,
            Buildings,
            Defence,
            Decorations,
            HeroItems,
            Shields,
            Max
        }

        [Header("General")]
        public UIButtonClick Close;
        public UIButtonClick Button_Back;
        public TextMeshPro Title;

        [Header("MainPage Tabs")]
        public UIElement_Shop_MainPage_Tab[] MainPageTabs;

        [Header("Resources")]
        public GameObject ResourceObj;
        public UILabel Label_Gold;
        public UILabel Label_Rum;
        public UILabel Label_Crystals;


        [Header("Tabs")]
        public System.Collections.Generic.List<IslandShopTab> ContentTabs = new System.Collections.Generic.List<IslandShopTab>();

        [Header("Other")]
        public IslandBeginnersSetCrystalPackItem BeginnerSetItem;

        public UIScreenTools ToolsMenu;

        private UIWindowController m_Controller;
        private bool m_isShowing;

        /// <summary>
        /// Horizontal step in local units per shop item, used by FocusOnItem.
        /// </summary>
        private const int m_ItemWidth = 477;

        /// <summary>
        /// Null until Init loads it; the asset is unloaded again when the window disappears.
        /// </summary>
        private Texture m_BoughtTexture;
        private const string m_BOUGHT_TEXTURE_RPATH = "Textures/Island/UI/bought";

        public Texture BoughtTexture
        {
            get { return m_BoughtTexture; }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // The anchor follows the island UI camera.
            GetComponent<UIAnchor>().uiCamera = IslandUIManager.Instance.cam;

            if (OnStartHandler != null)
            {
                OnStartHandler(false);
                OnStartHandler = null;
            }
        }

        /// <summary>
        /// Инициализация магазина. 
        /// </summary>
        public void Init()
        {
            Title.text = LocalizationManager.GetText("ShopTitle");

            Close.AddCallback(Close_OnMouseUpClick);
            Button_Back.AddCallback(ButtonBack_PressHandler);

            UpdateResources();

            m_BoughtTexture = Resources.Load(m_BOUGHT_TEXTURE_RPATH) as Texture;
            // The controller is added to the tools menu during Init. Its disappear event ends the
            // window's life through DisableWindow, so Show and Hide need Init to have run.
            m_Controller = ToolsMenu.gameObject.AddComponent<UIWindowController>();
            m_Controller.OnScreenDisappeared += m_Contoller_OnScreenDisappeared;
            m_Controller.SetOffset(600);
            m_Controller.SetAppearOffset(275);
            m_Controller.Init(UIWindowController.WindowMoveDirection.Bottom);

            for (int i = 0; i < MainPageTabs.Length; i++)
            {
                MainPageTabs[i].Init();
            }

            foreach (IslandShopTab tab in ContentTabs)
            {
                tab.Load();
            }

            // Only presses on the treasure tab are sent to analytics.
            MainPageTabs[0].OnPressHandler += TreasureTab_PressHandler;
        }

        // Показать окно магазина
        public void Show()
        {
            m_Controller.ShowWindow(iTween.EaseType.easeOutBack);
            m_isShowing = true;
        }

        // Спрятать окно магазина
        public override void Hide()
        {
            // The guard keeps a second Hide from starting the hide animation again; only Show sets
            // m_isShowing to true.
            if (m_isShowing)
            {
                m_isShowing = false;
                m_Controller.HideWindow(UIWindowController.WindowMoveDirection.Bottom, iTween.EaseType.easeInBack);
            }
        }

        public override void DisableWindow()
        {
            if (OnCloseWindow != null)
            {
                OnCloseWindow(false);
                OnCloseWindow = null;
            }
            // Instance is cleared after the close event, so listeners can still reach the shop
            // while the event runs.
            Instance = null;
            base.DisableWindow();
        }

        // Закрыть окно магазина
        public void CloseWindow()
        {
            Hide();
        }

        /// <summary>
        /// Turns on or off the colliders of the close button and of every non-null item of the
        /// given tab; other tabs keep their state.
        /// </summary>
        public void EnableInput(bool state, IslandShopTab tab)
        {
            // Включение / отключение слушания мыши для окна и его компонентов
            Close.GetComponent<Collider>().enabled = state;
            foreach (UIButtonClick item in tab.Items)
            {
                if (item == null) continue;
                item.GetComponent<Collider>().enabled = state;
            }
        }

        public void UpdateResources()
        {
            Label_Gold.text = GameSettings.Instance.Player.PlayerResources.Gold.ToString();
            Label_Rum.text = GameSettings.Instance.Player.PlayerResources.Rum.ToString();
            Label_Crystals.text = GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString();
        }

        // Выбрать таб с сокровищами
        public void SelectTabTreasure()
        {
            // Switching tabs simulates a mouse-up on the tab's button, so the same handler as a
            // real press runs.
            MainPageTabs[(int)TabTypes.Treasures].GetComponent<UIButtonClick>().CallMouseUpEvent();
        }

        public void SelectTabShields()
        {
            MainPageTabs[(int)TabTypes.Shields].GetComponent<UIButtonClick>().CallMouseUpEvent();
        }

        public void SelectTabDefecne()
        {
            MainPageTabs[(int)TabTypes.Defence].GetComponent<UIButtonClick>().CallMouseUpEvent();
        }

        public void SelectTabBuildings()
        {
            MainPageTabs[(int)TabTypes.Buildings].GetComponent<UIButtonClick>().CallMouseUpEvent();
        }

        public void SelectTabDecorations()
        {
            MainPageTabs[(int)TabTypes.Decorations].GetComponent<UIButtonClick>().CallMouseUpEvent();
        }

        public void SelectTabHeroItems()
        {
            MainPageTabs[(int)TabTypes.HeroItems].GetComponent<UIButtonClick>().CallMouseUpEvent();
        }

        public void FocusOnItem(TabTypes tabType, int itemFocus, bool disablePanel = false)
        {
            int tabItem = (int)tabType;

            // Tab or item indices above the list sizes do nothing.
            if (tabItem < ContentTabs.Count && itemFocus < ContentTabs[tabItem].Items.Count)
            {
                ContentTabs[(int)tabType].GetComponent<UIScrollView>().enabled = !disablePanel;
                // Moves the tab's first child left by 477 units per item from its current
                // position, so repeated calls add up. For example, itemFocus 2 shifts x by -954.
                ContentTabs[tabItem].transform.GetChild(0).transform.localPosition = new Vector3(ContentTabs[tabItem].transform.GetChild(0).transform.localPosition.x - m_ItemWidth * itemFocus,
                                                                                                ContentTabs[tabItem].transform.GetChild(0).transform.localPosition.y,
                                                                                                ContentTabs[tabItem].transform.GetChild(0).transform.localPosition.z);
            }
        }

        private void TreasureTab_PressHandler()
        {
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TreasueShopFolder));
        }

        private void m_Contoller_OnScreenDisappeared(object sender)
        {
            // Runs after the hide animation has finished. It unloads the bought texture and logs a
            // treasure shop close when the first content tab is still active. Then it tears the
            // window down.
            Resources.UnloadAsset(m_BoughtTexture);

            if (ContentTabs[0].gameObject.activeSelf)
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TreasueShopClose));
            }

            DisableWindow();
        }

        private void Close_OnMouseUpClick(object sender)
        {
            Hide();
        }

        private void ButtonBack_PressHandler(object sender)
        {
            // Hides every content tab and its title, so ContentTabs must have at least as many
            // entries as MainPageTabs. It then shows the main tab row again and hides the back
            // button and resources.
            for (int i = 0; i < MainPageTabs.Length; i++)
            {
                ContentTabs[i].gameObject.SetActive(false);
                ContentTabs[i].TitleLabel.gameObject.SetActive(false);
            }

            MainPageTabs[0].transform.parent.gameObject.SetActive(true);
            Button_Back.gameObject.SetActive(false);
            ResourceObj.SetActive(false);
            Title.gameObject.SetActive(true);
        }
    }
}
