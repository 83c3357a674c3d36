using melritec.unity.pirates.island;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.windows
{
    public class WindowsManager : BaseWindowsManager
    {
        public const int SECONDS_IN_MINUTES = 60;

        public static WindowsManager Instance = null;

        public InformationWindowOkClose InformationWindowOkClosePrefab;
        public InformationWindowOkCancelClose InformationWindowOkCancelClosePrefab;
        public IslandAskGiftsManager AskGiftWindowPrefab;

        private StringShow m_MessageStringController;

        public StringShow MessageStringController
        {
            get
            {
                if (m_MessageStringController == null)
                {
                    m_MessageStringController = GetComponent<StringShow>();
                }
                return m_MessageStringController;
            }
        }

        protected override void Awake()
        {
            Instance = this;
        }

        protected override void ButtonEscPress()
        {
            if (OnEscBtnPress != null)
            {
                OnEscBtnPress();
            }
            base.ButtonEscPress();
        }

        public void ShowMessageString(StringShow.StringsType type)
        {
            ShowMessageString(type, string.Empty);
        }

        public void ShowMessageString(StringShow.StringsType type, string data)
        {
            MessageStringController.ShowString(type, data, InstantiateRoot, false);
        }

        public InformationWindowOkClose ShowInfoWindowWithOkClose(string title, string text, string buttonOkText,
                                            UIButtonClick.MouseUpClickHeadler okPressHandler, UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            var wnd = CreateWindow(InformationWindowOkClosePrefab.gameObject) as InformationWindowOkClose;
            wnd.Show(title, text, buttonOkText, okPressHandler, closePressHandler);
            return wnd;
        }

        public void ShowInfoWindowWithOkCancelClose(string title, string text, string buttonOkText, string buttonCancelText,
                                            UIButtonClick.MouseUpClickHeadler okPressHandler,
                                            UIButtonClick.MouseUpClickHeadler cancelPressHandler,
                                            UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            var wnd = CreateWindow(InformationWindowOkCancelClosePrefab.gameObject) as InformationWindowOkCancelClose;
            wnd.Show(title, text, buttonOkText, buttonCancelText, okPressHandler, cancelPressHandler, closePressHandler);
        }

        public BaseWindow ShowInfoWindowWithClose(string title, string text, UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            InformationWindowOkClose wnd = ShowInfoWindowWithOkClose(title, text, string.Empty, null, closePressHandler);
            wnd.ButtonOkHandler.gameObject.SetActive(false);
            return wnd;
        }

        public BaseWindow ShowWindowCurrencyButton(string title, string text, string cost,
                                            UIButtonClick.MouseUpClickHeadler okPressHandler, UIButtonClick.MouseUpClickHeadler closePressHandler,
                                            ResourceTypes currency)
        {
            return ShowCurrencyWindow(title, text, cost, currency, okPressHandler, closePressHandler);
        }

        public BaseWindow ShowBuyRumForCrystalsWindow(string title, string text, string askFriendsText, string crystalCost,
                                            UIButtonClick.MouseUpClickHeadler askPressHandler,
                                            UIButtonClick.MouseUpClickHeadler buyPressHandler,
                                            UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            var wnd = CreateWindow(InformationWindowOkCancelClosePrefab.gameObject) as InformationWindowOkCancelClose;
            wnd.Show(title, text, askFriendsText, crystalCost, askPressHandler, buyPressHandler, closePressHandler);
            return wnd;
        }

        public BaseWindow ShowAskGiftWindow()
        {
            return ShowScreen(AskGiftWindowPrefab);
        }

        protected InformationWindowOkClose ShowCurrencyWindow(string title, string text, string cost, ResourceTypes currency,
                                            UIButtonClick.MouseUpClickHeadler okPressHandler, UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            InformationWindowOkClose wnd = ShowInfoWindowWithOkClose(title, text, cost, okPressHandler, closePressHandler);
            wnd.ActionButtonIcon.spriteName = Utils.GetResourceSpriteName(currency);
            wnd.ActionButtonIcon.gameObject.SetActive(true);
            return wnd;
        }

        protected BaseWindow ShowScreen(BaseWindow prefab)
        {
            if (prefab is DropDownWindow)
            {
                return CreateDropDownWindow(prefab.gameObject);
            }
            return CreateWindow(prefab.gameObject);
        }
    }
}
