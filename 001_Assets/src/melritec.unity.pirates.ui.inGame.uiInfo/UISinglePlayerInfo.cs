/*
 * Single-player mission panel. It sets the title and the remaining-time label, and it replaces the
 * objective text with the localized objectives of the selected mission, one per line. It ends the
 * mission when the timer's total time elapses.
 */
using System;
using System.Text;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using UnityEngine;

namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    /// <summary>
    /// The Script contains all data about the singlePlayer  info
    /// </summary>
    public class UISinglePlayerInfo : UITimerInfo
    {
        #region Methods
        protected override void ShowInfo()
        {
            base.ShowInfo();

            this.TitleText.text = LocalizationManager.GetText("SinglePlayerTitle");
            this.TimerLabel.text = new TimeSpan(GetMissionTime() * TimeSpan.TicksPerSecond).ToString().Remove(0, 3);

            int index = 0;

            this.ObjectiveText.text = string.Empty;
            StringBuilder objectivesStr = new StringBuilder(100);

            foreach (MissionObjectiveTypes item in RegionData.SingleMissionsData[Mission.MissionSelected].MissionObjectives)
            {
                objectivesStr.Append(LocalizationManager.GetText(item.ToString() + "Objective"));
                // A newline follows every objective except the last, so two objectives give two
                // lines with no trailing break. An empty objective list leaves the text empty.
                // Each key is the objective's enum name followed by "Objective".
                if (index < RegionData.SingleMissionsData[Mission.MissionSelected].MissionObjectives.Length - 1)
                {
                    objectivesStr.Append('\n');
                }
                index++;
            }
            this.ObjectiveText.text = objectivesStr.ToString();
        }

        protected override void m_Timer_OnTotalTimeElapsed(Timer sender)
        {
            base.m_Timer_OnTotalTimeElapsed(sender);

            Mission.Instance.MissionEnd();
        }
        #endregion
    }
}
