/*
 * Runs the guild tournament countdown and a separate PvP countdown on timer components added to
 * this object, and handles the end of the tournament. On each step of the guild countdown, the
 * remaining value goes to the score guild manager and to the island tournament label. When the
 * countdown elapses, its timer is destroyed and the reward is requested from the server. The reply
 * finishes the tournament, stores the rewards, and either shows the reward window now or waits
 * until the island UI is enabled.
 */
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island
{
public class GuildTournamentTimer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one that other code reaches.
    /// </summary>
    public static GuildTournamentTimer Instance;
    private Timer m_GuildTimer;
    private Timer m_PvPTimer;
    /// <summary>
    /// Remaining guild tournament value, decremented once per step of the guild timer rather than
    /// read back from the timer.
    /// </summary>
    private long m_GuildTime;

    public long GuildLeftTime
    {
        get { return m_GuildTime; }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void StartGuildTimer(long time)
    {
        if (time <= 0)
        {
            return;
        }

        // Short durations are lengthened by ten, so 5 becomes 15; zero and negative values were
        // already rejected above.
        if (time < 10)
        {
            time += 10;
        }
        
        // Only the first call creates and starts the guild timer; later calls made while it exists
        // are ignored, time included.
        if (m_GuildTimer == null)
        {
            m_GuildTimer = gameObject.AddComponent<Timer>();
            m_GuildTime = time;
            m_GuildTimer.Init((float)time);
            m_GuildTimer.StartCountdown();
            m_GuildTimer.OnStep += m_Timer_OnStep;
            m_GuildTimer.OnTotalTimeElapsed += m_Timer_OnTotalTimeElapsed;
        }
    }

    public void StartPvPTimer(long time, Timer.TimeElapsedHandler onStep, Timer.TimeElapsedHandler onElapsed)
    {
        if (time <= 0)
        {
            return;
        }

        if (time < 10)
        {
            time += 10;
        }

        // The PvP timer component is reused: each call restarts it with the new time and calls
        // ResetEvents before attaching this call's handlers.
        if (m_PvPTimer == null)
        {
            m_PvPTimer = gameObject.AddComponent<Timer>();
        }

        m_PvPTimer.Init((float)time);
        m_PvPTimer.StartCountdown();
        m_PvPTimer.ResetEvents();
        m_PvPTimer.OnStep += onStep;
        m_PvPTimer.OnTotalTimeElapsed += onElapsed;
    }

    public void UpdateTime()
    {
        // After the elapsed handler destroys the component, Unity's null comparison treats it as
        // null, so this branch reports the finished tournament instead.
        if (m_GuildTimer != null)
        {
            if (IslandScoreGuildManager.Instance != null)
            {
                IslandScoreGuildManager.Instance.UpdateTournamentLeftTime(m_GuildTime);
            }
        }
        else
        {
            if (IslandScoreGuildManager.Instance != null)
            {
                IslandScoreGuildManager.Instance.FinishTournament();
            }
        }
    }

    private void m_Timer_OnStep(Timer sender)
    {
        --m_GuildTime;
        if (IslandScoreGuildManager.Instance != null)
        {
            IslandScoreGuildManager.Instance.UpdateTournamentLeftTime(m_GuildTime);
        }
        if(IslandUIManager.Instance != null)
        {
            IslandUIManager.Instance.TournamentLabel.text = Utils.TimeToStringDays(m_GuildTime);
        }
    }

    private void m_Timer_OnTotalTimeElapsed(Timer sender)
    {
        Destroy(m_GuildTimer);
        
                GameSettings.Instance.Player.RequestGetTournamentsReward(GetTournamentsRewardReceived);
    }

    public void GetTournamentsRewardReceived(SFSObject data)
    {
        ISFSArray rewardArray = data.GetSFSArray("reward");

        if (rewardArray != null)
        {
                TournamentData.SetTournamentReward(rewardArray);
        }

        if (IslandManager.Instance != null)
        {
            if (IslandScoreGuildManager.Instance != null)
            {
                IslandScoreGuildManager.Instance.FinishTournament();

                // Shows the reward window at once only when the guild tab is selected and
                // top-guild rewards exist; otherwise the window waits for the island UI enabled
                // event.
                if (IslandScoreManager.Instance.TabGuild.GetComponent<UIToggle>().value &&
                    TournamentData.HasRewards(TournamentData.TournamentTypes.TopGuilds))
                {
                    IslandManager.Instance.ShowTournamentRewardWnd(false);
                }
                else
                {
                    IslandUIManager.Instance.UIEnabledHandler += Instance_UIEnabledHandler;
                }
            }
            else
            {
                // With no score guild manager, an open window on top defers the reward window;
                // otherwise it appears at once if top-guild rewards exist.
                if (IslandWindowsManager.Instance.GetWindowOnTop() != null)
                {
                        IslandUIManager.Instance.UIEnabledHandler += Instance_UIEnabledHandler;
                }
                else
                {
                    if (TournamentData.HasRewards(TournamentData.TournamentTypes.TopGuilds))
                    {
                        IslandManager.Instance.ShowTournamentRewardWnd(true);

                    }
                }
            }

            IslandUIManager.Instance.TournamentParent.SetActive(false);

        }
    }

    private void Instance_UIEnabledHandler()
    {
        if (TournamentData.HasRewards(TournamentData.TournamentTypes.TopGuilds))
        {
            IslandManager.Instance.ShowTournamentRewardWnd(true);
        }
    }
}
}
