/*
 * Shows one defence report row: ShowReport fills in the attacker, the loot, the rank, win or
 * defeat with stars, and the attacker's units, and stores the attacker id, the report id and the
 * revenge and replay flags. The menu button opens a player info popup with Visit, Replay (only
 * when a battle log exists) and Revenge (only if this report was not already revenged). Revenge
 * sends a request whose refusals appear as messages; a shielded player is offered to drop the
 * shield and retry, and a success marks every report from that attacker as revenged and loads the
 * Enemy_island scene. Replay loads the Enemy_Island_replay scene.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.island;
using melritec.unity.localnotifications;
using melritec.unity.analytics;
using melritec.unity.pirates.Battle.Mission;

namespace melritec.unity.pirates.island
{
    public class IslandReportItem : MonoBehaviour
    {
        public UILabel Status;

        public UILabel UserName;
        public UILabel UserState;
        public UILabel AttackerBtn;
        public UILabel TrophyCount;

        public UILabel Gold;
        public UILabel Rum;
        public UILabel Trophy;

        public UILabel Title;
        public UILabel AttackTime;
        public UISprite TitleIcon;

        public UISprite RankIcon;

        /// <summary>
        /// Stars are taken by index: defeat activates the first report.Stars entries, so Stars must
        /// not exceed the list count, or an ArgumentOutOfRangeException follows.
        /// </summary>
        public List<UISprite> StarsList = new List<UISprite>();

        public IslandReportItemUnitCount UnitObj;
        public UnitView NewUnit;

        public float ShipsOffsetX = 200f;
        public float ShipsPositionY = -75f;

        public UIButtonClick MenuButton;
        public GameObject MenuParent;
        public UnitView ShipsParent;

        /// <summary>
        /// Guards the revenge request; refusal replies and closing the shield window clear it,
        /// while success and the shield-cancel path leave it set.
        /// </summary>
        private bool m_Click = false;
        private int m_attackerID;
        private int m_ReportID;
        /// <summary>
        /// Copied from the report in ShowReport and read only by MenuButtonHandler; a revenge
        /// started here updates the ReportData entries, not this field.
        /// </summary>
        private bool m_WasRevanged = false;
        public bool WasRevanged
        {
            get { return m_WasRevanged; }
        }
        /// <summary>
        /// From report.LogAvailable; decides whether the menu gets a Replay callback.
        /// </summary>
        private bool m_Replay;

        public void ShowReport(ReportData report)
        {
            UserName.text = report.AttackerName;
            TrophyCount.text = report.AttackerTrophyState.ToString();

            Trophy.text = report.TakenTrophy.ToString();
            Gold.text = report.TakenGold.ToString();
            Rum.text = report.TakenRum.ToString();
            m_attackerID = report.AttackerID;
            m_ReportID = report.ReportID;

            AttackerBtn.text = LocalizationManager.GetText("AttackerButton");

            // The rank name is used both as the localization key and as the sprite name.
            string rankName = Ranks.GetRank(report.AttackerTrophyState);
            UserState.text = LocalizationManager.GetText(rankName);
            RankIcon.spriteName = rankName;
            RankIcon.SetDimensions(140, 174);

            if (report.DefenceWinState)
            {
                Status.text = LocalizationManager.GetText("ReportStatusWin");
                TitleIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GreenColorReportItem);
                // The win branch hides every star.
                foreach (var star in StarsList)
                {
                    star.gameObject.SetActive(false);
                }
            }
            else
            {
                Status.text = LocalizationManager.GetText("ReportStatusDefet");
                TitleIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);

                // The defeat branch only activates stars and does not hide the others. For
                // example, Stars = 2 activates StarsList[0] and StarsList[1].
                for (int i = 0; i < report.Stars; i++)
                {
                    StarsList[i].gameObject.SetActive(true);
                }
            }
            // Unit i fills child i of ShipsParent, so there must be at least as many children as
            // units, or GetChild throws; children beyond the unit count are left as they are.
            for (int i = 0; i < report.UnitTypesInReportList.Count; i++)
            {
                UnitView newUnit = ShipsParent.transform.GetChild(i).GetComponent<UnitView>();
                newUnit.gameObject.SetActive(true);
                // The collider is disabled so these unit cards take no touch input.
                newUnit.GetComponent<Collider>().enabled = false;
                // The raw int is cast to ShipTypes, and its name is used as both the sprite name
                // and the localization key.
                ShipTypes unitShipType = (ShipTypes)report.UnitTypesInReportList[i].ShipType;
                newUnit.CurShipType = unitShipType;
                newUnit.UnitIcon.spriteName = unitShipType.ToString();
                newUnit.UnitName.text = LocalizationManager.GetText(unitShipType.ToString());
                newUnit.UnitLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("Level"), report.UnitTypesInReportList[i].Level.ToString());
                newUnit.SetExpVal(report.UnitTypesInReportList[i].UnitExperience, report.UnitTypesInReportList[i].Level);
                newUnit.SetHealthVal(report.UnitTypesInReportList[i].UnitCurrentHealth, report.UnitTypesInReportList[i].UnitMaxhealth);
            }

            Title.text = LocalizationManager.GetText("ReportShips");

            MenuButton.AddCallback(MenuButtonHandler);

            m_WasRevanged = report.WasRevanged;
            m_Replay = report.LogAvailable;
        }

        private void OnRevenge(object sender)
        {
            if (m_Click == true)
            {
                return;
            }

            m_Click = true;

            GameSettings.Instance.Player.RequestStartPvPRevangeBattle(PVPRevangeReceived, m_attackerID);
        }

        /// <summary>
        /// Each refusal shows its message and clears m_Click. "playerOnShield" opens a confirmation
        /// window and keeps m_Click set. Any other reply counts as success.
        /// </summary>
        private void PVPRevangeReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            Debug.Log(data.GetDump());

            if (data.ContainsKey("enemyOnShield"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RevangeEnemyOnShield);
                m_Click = false;

            } else if (data.ContainsKey("enemyIsConnected"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RevangeEnemyIsOnline);
                m_Click = false;

            }
            else if (data.ContainsKey("enemyOnAttack"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RevangeEnemyIsUnderAttack);
                m_Click = false;

            }
            else if (data.ContainsKey("enemyOnObserv"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RevangeEnemyIsObserve);
                m_Click = false;

            }
            else if (data.ContainsKey("NotEnoughShips"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RequestShips);
                m_Click = false;
            }
            else if (data.ContainsKey("playerOnShield"))
            {
                // OK leads to cancelling the shield and retrying; close hides the window and
                // clears m_Click.
                InformationWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("CancelShieldTitle"),
                    LocalizationManager.GetText("CancellShieldDescription"),
                    LocalizationManager.GetText("ButtonOk"),
                    OnRevangeShieldCancell,
                    OnCancelShieldScreen);
            }
            else
            {
                // Every report from the same attacker is marked, so rows rebuilt from this list
                // later offer no revenge against them.
                foreach (var report in GameSettings.Instance.Player.PlayerReportData)
                {
                    if (report.AttackerID == m_attackerID)
                    {
                        report.WasRevanged = true;
                    }
                }

                LoadRevangeData(data);
            }
        }

        private void LoadRevangeData(Sfs2X.Entities.Data.SFSObject data)
        {
            // With an "Error" key the reply is dropped without any message.
            if (!data.ContainsKey("Error"))
            {
                Analytics.TrackAnalytics(string.Format(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypeRevege)));

                // BattleData is set before LoadLevel replaces the scene.
                melritec.unity.pirates.Battle.MissionCreateObjects.BattleData = data;
                Application.LoadLevel("Enemy_island");
            }
        }

        private void OnRevangeShieldCancell(object sender)
        {
            GameSettings.Instance.Player.RequestShieldCancel(ShieldCancelReceived);
        }

        private void OnCancelShieldScreen(object sender)
        {
            InformationWindowsManager.Instance.HideWindowOnTop();
            m_Click = false;
        }

        /// <summary>
        /// The shield-cancel reply updates the local shield flag, the shield timer and the
        /// scheduled shield notification, marks the attacker's reports, and then resends the
        /// revenge request, so its reply goes through PVPRevangeReceived again.
        /// </summary>
        private void ShieldCancelReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            GameSettings.Instance.Player.PlayerCharacter.IsShield = data.GetBool("isShield");
            IslandUIManager.Instance.UpdateShieldInfo(data.GetInt("shieldLeftSeconds"));
            LocalNotificationManager.Instance.CancelNotification(NotificationTypes.ShieldFinished);

            // These reports are marked before the repeated revenge request has been answered.
            foreach (var report in GameSettings.Instance.Player.PlayerReportData)
            {
                if (report.AttackerID == m_attackerID)
                {
                    report.WasRevanged = true;
                }
            }

            GameSettings.Instance.Player.RequestStartPvPRevangeBattle(PVPRevangeReceived, m_attackerID);
        }

        private void OnVisit(object sender)
        {
            // The island reply is handled by ObjectInfoController, not by this row.
            GameSettings.Instance.Player.RequestShowPlayerIsland(ObjectInfoController.Instance.ShowPlayerIslandReceived, m_attackerID);
        }

        private void OnReplay(object sender)
        {
            // The report id is stored in a static before the request, so it is still available
            // after the replay scene loads.
            PvPMissionReplay.REPLAY_ID = m_ReportID;
            GameSettings.Instance.Player.RequestBattleReplay(BattleReplayRecived, m_ReportID);
        }

        private void BattleReplayRecived(Sfs2X.Entities.Data.SFSObject data)
        {
            melritec.unity.pirates.Battle.MissionCreateObjects.BattleData = data;
            Application.LoadLevel("Enemy_Island_replay");
        }

        private void MenuButtonHandler(object sender)
        {
            // When replay or revenge is not available, null is passed in place of that callback.
            UIButtonClick.MouseUpClickHeadler replayCallback = OnReplay;

            if(m_Replay == false)
            {
                replayCallback = null;
            }

            UIButtonClick.MouseUpClickHeadler revengeCallback = OnRevenge;

            if(m_WasRevanged == true)
            {
                revengeCallback = null;
            }

            ObjectInfoController.Instance.ShowPlayerInfo(MenuParent, IslandReportManager.Instance.ParentBottom, IslandReportManager.Instance.ParentTop, OnVisit, replayCallback, revengeCallback);

            // Expects child 1 of MenuParent to be the ObjectInfoWindow after ShowPlayerInfo; its
            // paging arrows are hidden for this popup.
            var objectWindow = MenuParent.transform.GetChild(1).GetComponent<ObjectInfoWindow>();

            UISprite leftArrow = objectWindow.ArrowLeft;
            UISprite rightArrow = objectWindow.ArrowRight;

            leftArrow.gameObject.SetActive(false);
            rightArrow.gameObject.SetActive(false);
        }
    }
}
