/*
 * Runs a drop-down window on the island screen with three tabs: defence reports, inbox and news.
 * Init localizes the titles, wires the tab and close callbacks, initializes the UINewsController
 * on the same object and asks the server for its time. The report list is built only when that
 * time reply arrives, with up to five items, each showing how long ago the attack happened. If any
 * shown report is unvisited, the server is told they were viewed, and its reply clears the
 * unvisited counter and the reports notification.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using UnityEngine;
using melritec.unity.pirates.ui.island;
using melritec.unity.analytics;

namespace melritec.unity.pirates.island
{
    public class IslandReportManager : DropDownWindow
    {
        /// <summary>
        /// Assigned in Awake, so other code can switch tabs without holding a reference to the
        /// window.
        /// </summary>
        public static IslandReportManager Instance;

        [Header("General")]
        public TextMeshPro Title;
        public UIButtonClick Close;
        public GameObject ParentTop;
        public GameObject ParentBottom;

        [Header("Reports")]
        public UILabel ReportsTitle;
        public UIButtonClick TabReports;

        [Header("Inbox")]
        public UILabel InboxTitle;
        public UIButtonClick TabInbox;

        [Header("News")]
        public UILabel NewsTitle;
        public UIButtonClick TabNews;

        [Header("Items")]
        public IslandReportItem Item;
        public GameObject ItemParent;

        /// <summary>
        /// Vertical gap between report items. Item i is placed at y = -i * ReportYOffset, so with
        /// 420 the third item (i = 2) sits at -840.
        /// </summary>
        public float ReportYOffset = 420f;
        /// <summary>
        /// Stays false until FillReportList has run, which happens only after the server time
        /// reply.
        /// </summary>
        private bool m_IsLoaded = false;
        public bool IsLoaded
        {
            get
            {
                return m_IsLoaded;
            }
        }

        /// <summary>
        /// Set once any displayed report has WasVisit false. Nothing in this class resets it.
        /// </summary>
        private bool m_IsUnvisited = false;
        private List<IslandReportItem> m_ReportList;
        public List<IslandReportItem> ReportList
        {
            get
            {
                return m_ReportList;
            }
        }

        /// <summary>
        /// Server clock in milliseconds. Report ages are measured against it, not against the
        /// device clock.
        /// </summary>
        private long m_ServerTime;
        private UINewsController m_NewsController;

        private void Awake()
        {
            Instance = this;
        }

        public override void Init()
        {
            Title.text = LocalizationManager.GetText("ReportsTitle");
            ReportsTitle.text = LocalizationManager.GetText("DefenceReportsTitle");
            InboxTitle.text = LocalizationManager.GetText("InboxReportsTitle");
            NewsTitle.text = LocalizationManager.GetText("NewsTabTxt");

            IslandInboxManager.Instance.ShowInboxNotification();

            TabReports.AddCallback(OnReportTab);
            TabInbox.AddCallback(OnInboxTab);
            TabNews.AddCallback(OnNewsTab);

            Close.AddCallback(Close_OnMouseUpClick);

            m_NewsController = GetComponent<UINewsController>();
            m_NewsController.Init();

            // FillReportList is called from this reply. Filling earlier would measure ages against
            // an m_ServerTime of zero.
            GameSettings.Instance.Player.RequestServerTime(ServerTimeReceived);

            base.Init();
        }

        public void AddSwitchToInboxTabAppear()
        {
            // Each call adds one more subscription. The inbox tab is selected when the controller
            // reports the screen has appeared.
            m_Controller.OnScreenAppeared += m_Controller_OnScreenAppeared;
        }

        public void AddSwitchToNewsTabAppear()
        {
            m_Controller.OnScreenAppeared += SwitchToNewsTab;
            // News IDs are saved right away, while the toggle itself is switched only when the
            // screen appears.
            OnNewsTab(null);
        }

        public void SwitchToInboxTab()
        {
            TabInbox.GetComponent<UIToggle>().value = true;
            IslandInboxManager.Instance.Init();
        }

        public void SwitchToNewsTab(object sender)
        {
            TabNews.GetComponent<UIToggle>().value = true;
        }

        public bool InboxTabIsActive()
        {
            return TabInbox.GetComponent<UIToggle>().value;
        }

        private void FillReportList()
        {
            m_ReportList = new List<IslandReportItem>();

            // Caps the list at five entries. For example, 8 stored reports give 5 items and 3 give
            // 3.
            int count = GameSettings.Instance.Player.PlayerReportData.Count < 5 ? GameSettings.Instance.Player.PlayerReportData.Count : 5;

            float timeAgo = 0;

            for (int i = 0; i < count; i++)
            {
                IslandReportItem newItem = Instantiate(Item) as IslandReportItem;
                newItem.transform.parent = ItemParent.transform;

                // Scale and position are reset after parenting so the copy lines up under
                // ItemParent.
                newItem.transform.localScale = Vector3.one;
                newItem.transform.localPosition = new Vector3(0f, ReportYOffset * -i, 0f);
                newItem.ShowReport(GameSettings.Instance.Player.PlayerReportData[i]);

                if (GameSettings.Instance.Player.PlayerReportData[i].WasVisit == false)
                {
                    m_IsUnvisited = true;
                }

                // Both values are in milliseconds and are divided as longs, so fractions of a
                // second are dropped. For example, a 90,500 ms difference yields 90 seconds.
                timeAgo = (m_ServerTime - GameSettings.Instance.Player.PlayerReportData[i].AttackDate) / 1000L;
                newItem.AttackTime.text = LocalizationManager.GetText("ReportTime") + " " + Utils.TimeToStringDays(timeAgo) + " " + LocalizationManager.GetText("ReportAgo");
                m_ReportList.Add(newItem);
            }

            if (m_IsUnvisited == true)
            {
                // Only the first five reports are checked. Unvisited reports beyond them do not
                // trigger this request.
                GameSettings.Instance.Player.RequestSetViewedDefenceReports(SetViewedDefenceReportsReceived);
            }

            m_IsLoaded = true;
        }

        private void SetViewedDefenceReportsReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            // The static counter and the notification are cleared only after the server
            // acknowledges the request.
            ReportData.IsUnvisitedReports = 0;

            IslandUIManager.Instance.DestroyReportsNotification();
        }

        private void ServerTimeReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            m_ServerTime = data.GetLong("timeMillis");

            FillReportList();
        }

        private void OnReportTab(object sender)
        {
        }

        private void OnInboxTab(object sender)
        {
            IslandInboxManager.Instance.Init();
        }

        private void OnNewsTab(object sender)
        {
            NewData.SaveIDs();
        }

        private void Close_OnMouseUpClick(object sender)
        {
            Hide();
        }

        void m_Controller_OnScreenAppeared(object sender)
        {
            SwitchToInboxTab();
        }
    }
}
