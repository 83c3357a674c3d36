/*
 * Creates and shows the game's information popups from prefabs, and runs the disconnect flows. A
 * static Instance, set in Awake, is the entry point for callers. Each Show method creates a fresh
 * window through CreateWindow and casts it to the expected window type. It then passes the
 * caller's texts and callbacks to that window's Show. The reload overloads all lead into the
 * four-argument ShowReloadWindow, which shows an OK window and records a battle-disconnect
 * analytics event when a battle was entered. The chosen handler then either reloads from the first
 * scene or re-initialises the player's receiver.
 */
using System;
using UnityEngine;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.analytics;

namespace melritec.unity.pirates.windows
{
    //##############################################################################################################################################################
    //##############################################################################################################################################################
    public class InformationWindowsManager : BaseWindowsManager
    {
        /// <summary>
        /// Awake overwrites this field, so when several managers run Awake the last one wins.
        /// </summary>
        public static InformationWindowsManager Instance = null;

        //==========================================================================================================================================================
        public InformationWindow InformationWindowPrefab;
        public InformationWindowOk InformationWindowOkPrefab;
        public InformationWindowOkClose InformationWindowOkClosePrefab;
        public InformationWindowOkCancelClose InformationWindowOkCancelClosePrefab;
        public InformationWindowLink InformationWindowLinkPrefab;
        public InformationWindowTimer InformationWindowTimerPrefab;

        /// <summary>
        /// These prefabs are passed straight to CreateWindow. The chosen object must resolve to a
        /// TutorialInformation; otherwise the as cast gives null and the following Show call
        /// throws.
        /// </summary>
        public GameObject InfoTutorialPrefabLeft;
        public GameObject InfoTutorialPrefabRight;
        public GameObject InfoTutorialPrefabRightSpecialBottom;
		public static bool IsShowingExternal = false;

        //==========================================================================================================================================================
        private ConnectionLostInformationWindow m_ConnectionLostWnd;
        /// <summary>
        /// Filled lazily from a StringShow component on this same GameObject, either by the
        /// property below or by ShowMessageString.
        /// </summary>
        private StringShow m_MessageStringController;

        //==========================================================================================================================================================
        public StringShow MessageStringController
        {
            get
            {
                // GetComponent runs only while the field is null. If no component exists, the
                // field stays null and the lookup repeats on the next access.
                if (m_MessageStringController == null)
                {
                    m_MessageStringController = GetComponent<StringShow>();
                }
                return m_MessageStringController;
            }
        }

        //==========================================================================================================================================================
        protected override void Awake()
        {
            Instance = this;
        }

        //==========================================================================================================================================================
        public void ShowInfoWindow(string title, string text)
        {
            // Each call creates a new window instance; this method neither reuses nor closes an
            // earlier one.
            var wnd = CreateWindow(InformationWindowPrefab.gameObject) as InformationWindow;
            wnd.Show(title, text);
        }

        //==========================================================================================================================================================
        public BaseWindow ShowInfoWindowWithOk(string title, string text, string buttonOkText, UIButtonClick.MouseUpClickHeadler okPressHandler)
        {
            var wnd = CreateWindow(InformationWindowOkPrefab.gameObject) as InformationWindowOk;
            wnd.Show(title, text, buttonOkText, okPressHandler);
            return wnd;
        }

        //==========================================================================================================================================================
        public BaseWindow ShowInfoWindowWithOkClose(string title, string text, string buttonOkText, UIButtonClick.MouseUpClickHeadler okPressHandler,
                                            UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            var wnd = CreateWindow(InformationWindowOkClosePrefab.gameObject) as InformationWindowOkClose;
            wnd.Show(title, text, buttonOkText, okPressHandler, closePressHandler);
            return wnd;
        }

        //==========================================================================================================================================================
        public void ShowInfoWindowWithOkCancelClose(string title, string text, string buttonOkText, string buttonCancelText,
                                            UIButtonClick.MouseUpClickHeadler okPressHandler,
                                            UIButtonClick.MouseUpClickHeadler cancelPressHandler,
                                            UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            var wnd = CreateWindow(InformationWindowOkCancelClosePrefab.gameObject) as InformationWindowOkCancelClose;
            wnd.Show(title, text, buttonOkText, buttonCancelText, okPressHandler, cancelPressHandler, closePressHandler);
        }

        //==========================================================================================================================================================
        public BaseWindow ShowInfoWindowWithLink(string title, string text, string buttonOkText, string link)
        {
            var wnd = CreateWindow(InformationWindowLinkPrefab.gameObject) as InformationWindowLink;
            wnd.Show(title, text, buttonOkText, link);
            return wnd;
        }

        //==========================================================================================================================================================
        public void ShowInfoWindowWithTimer(string title, string text, Int32 seconds, 
                                            InformationWindowTimer.TimerElapsedHandler secondElapsedHandler,
                                            InformationWindowTimer.TimerElapsedHandler totalElapsedHandler)
        {
            var wnd = CreateWindow(InformationWindowTimerPrefab.gameObject) as InformationWindowTimer;
            wnd.Show(title, text, seconds, secondElapsedHandler, totalElapsedHandler);
            
        }

        //==========================================================================================================================================================
        public void ShowReloadWindow(string title, string descr, string buttonText, UIButtonClick.MouseUpClickHeadler mouseDownHandler)
        {
            // The call goes through the static Instance rather than this object, so the window
            // comes from whichever manager set Instance last.
            Instance.ShowInfoWindowWithOk(title, descr, buttonText, mouseDownHandler);

             // The popup is shown first, and the analytics event is sent only when
             // Mission.EnterToBattle is true.
             if(Mission.EnterToBattle)
             {
                 Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleDisconnect));       
             }
        }

        //==========================================================================================================================================================
        public TutorialInformation ShowTutorialInformationWindow(RelativeDirections screenAnchor, string text, UIButtonClick.MouseDownClickHeadler CloseHandler)
        {
            // Only Left picks the left prefab; every other direction uses the right prefab.
            var wnd = CreateWindow(screenAnchor == RelativeDirections.Left ? InfoTutorialPrefabLeft : InfoTutorialPrefabRight) as TutorialInformation;
            wnd.Show(text, CloseHandler);
            return wnd;
        }

        //==========================================================================================================================================================
        public TutorialInformation ShowTutorialInformationWindow_Right_SpecialBottom(string text, UIButtonClick.MouseDownClickHeadler CloseHandler)
        {
            var wnd = CreateWindow(InfoTutorialPrefabRightSpecialBottom) as TutorialInformation;
            wnd.Show(text, CloseHandler);
            return wnd;
        }

        //==========================================================================================================================================================
        public void ShowReloadWindow(string title, string descr, string buttonText)
        {
            // Same route as the parameterless overload, but with texts the caller supplies and
            // ReloadHandler as the OK action.
            ShowReloadWindow(title, descr, buttonText, ReloadHandler);
        }

        //==========================================================================================================================================================
        public void ShowReloadWindow(UIButtonClick.MouseUpClickHeadler mouseDownHandler)
        {
            // The localized disconnect texts are fetched here, so every overload without explicit
            // texts shows the same message.
            ShowReloadWindow(LocalizationManager.GetText("DisconnectTitle"), LocalizationManager.GetText("DisconnectDescription"),
                LocalizationManager.GetText("DisconnectButtonText"), mouseDownHandler);
        }

        //==========================================================================================================================================================
        public void ShowReloadWindow()
        {
            // This and ShowReconnectWindow show the same disconnect popup; only the OK action
            // differs, a full reload versus a reconnect.
            ShowReloadWindow(ReloadHandler);
        }

        //==========================================================================================================================================================
        public void ShowReconnectWindow()
        {
            ShowReloadWindow(ReconnectHandler);
        }

        //==========================================================================================================================================================
        public void ShowConnectionLostWindow()
        {
            // AddChild instantiates the prefab under InstantiateRoot. Each call creates another
            // window and overwrites the field, so HideConnectionLostWindow hides only the newest
            // one.
            m_ConnectionLostWnd = NGUITools.AddChild(InstantiateRoot, PrefabsLibrary.Instance.ConnectionLostWnd).GetComponent<ConnectionLostInformationWindow>();
            // Vector3.forward * 200 gives the local position (0, 0, 200).
            m_ConnectionLostWnd.transform.localPosition = Vector3.forward * 200f;
            m_ConnectionLostWnd.Show();
        }

        //==========================================================================================================================================================
        public void HideConnectionLostWindow()
        {
            // An earlier ShowConnectionLostWindow call is required; otherwise the field is null
            // and this line throws.
            m_ConnectionLostWnd.Hide();
        }

        //==========================================================================================================================================================
        public void ShowMessageString(StringShow.StringsType type)
        {
            // An empty string is passed as the data when the caller has none.
            ShowMessageString(type, string.Empty);
        }

        //==========================================================================================================================================================
        public void ShowMessageString(StringShow.StringsType type, string data)
        {
            if (m_MessageStringController == null)
            {
                m_MessageStringController = GetComponent<StringShow>();
            }
            // A missing StringShow shows up as a NullReferenceException and is logged instead of
            // thrown. Any NullReferenceException raised inside ShowString is logged with the same
            // message.
            try
            {
                m_MessageStringController.ShowString(type, data, InstantiateRoot, false);
            }
            catch (NullReferenceException)
            {
                Debug.LogError("There is no MessageStringController on " + gameObject.name);
            }
        }

        //==========================================================================================================================================================
        private void ReconnectHandler(object sender)
        {
            // Open windows are removed before the player's receiver is initialised again.
            DisableAllWindows();
            GameSettings.Instance.Player.Reciver.Init();
        }

        //==========================================================================================================================================================
        private void ReloadHandler(object sender)
        {
            // Static singletons are cleared first; LoadLevel(0) then loads the first scene in the
            // build settings.
            Utils.clearSingletons();

            Application.LoadLevel(0);
        }
    }
}
