/*
 * Header of the top players screen that shows the PvP tournament title and the time left. Awake
 * computes the remaining time from the island's server start time and shows it. If that time is
 * positive, Awake adds a Timer component whose step events refresh the label. The info button
 * forwards to the parent stored by Init, so Init must run before the button is pressed.
 */
using UnityEngine;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.island
{
    public class UIElement_Score_TopPlayers_Header : MonoBehaviour
    {

        [Header("Labels")]
        public UILabel Label_Title;
        public UILabel Label_TournamentTimeInfo;
        public UILabel Label_ButtonTournamentInfoDesc;

        [Header("Buttons")]
        public UIButtonClick Button_TournamentInfo;

        [Header("Textures")]
        public UITexture Image_TournamentIcon;

        private UIElement_Score_TopPlayers m_Parent;

        private void Awake()
        {
            Label_Title.text = LocalizationManager.GetText("PVPTournamentTitle");
            Label_ButtonTournamentInfoDesc.text = LocalizationManager.GetText("GuildTopInfo");

            long time = TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.PvP, IslandUIManager.Instance.StartGameServerTime);

            this.UpdateTime(time);

            // When no time is left no timer is added, and the label keeps the finished text.
            if (time > 0)
            {

                Timer t = gameObject.AddComponent<Timer>();
                t.Init(time);
                t.OnStep += this.OnStep;

                t.StartCountdown();
            }

            Button_TournamentInfo.AddCallback(ButtonTournamentInfo_PressHandler);
        }

        public void Init(UIElement_Score_TopPlayers parent)
        {
            this.m_Parent = parent;
        }

        private void OnStep(Timer sender)
        {
            // CurTime is cast to long, so any fractional part is dropped before formatting.
            this.UpdateTime((long)sender.CurTime);
        }

        private void UpdateTime(long time)
        {
            // The remaining time is formatted in days and inserted into the localized template,
            // and zero or negative time shows the finished text instead.
            Label_TournamentTimeInfo.text = time > 0 ? string.Format(LocalizationManager.GetText("GuildMainDesc"), Utils.TimeToStringDays(time))
                                                     : LocalizationManager.GetText("TournamentFinished");
        }

        private void ButtonTournamentInfo_PressHandler(object sender)
        {
            this.m_Parent.ShowPvPTournament();
        }
    }
}
