/*
 * Shows mission objective results as a row of star slots next to the inherited timer, and ends the
 * mission when the timer's total time runs out. Awake publishes the instance through a static
 * field, and Start hides every marker before the base start runs. Each ObtainStar call then fills
 * the next slot with an obtained, lost or unobtained marker. The slot counter is shared by all
 * three marker arrays, so slot n is the same position whichever kind of marker it shows.
 */
using UnityEngine;
using melritec.unity.pirates.timer;

namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    public abstract class UITimerAndStarsInfo : UITimerInfo
    {
        public enum ObtainStarsTypes
        {
            ObtainStar,
            LostStar,
            Unobtain,
        }
        /// <summary>
        /// Set in Awake, so it holds whichever instance awoke last.
        /// </summary>
        public static UITimerAndStarsInfo TimerStarsInstance;

        /// <summary>
        /// Stars, LostStars and UnobtainedStars are indexed by the same counter, and each needs at
        /// least as many entries as ObtainStar calls made in a mission.
        /// </summary>
        public GameObject[] Stars;
        public UILabel[] StarLabels;

        public GameObject[] LostStars;
        public UILabel[] LostStarLabels;

        public GameObject[] UnobtainedStars;

        /// <summary>
        /// Slots used so far. It starts at 0 and is only ever increased.
        /// </summary>
        private int m_ObtainedStars;

        protected override void Awake()
        {
            base.Awake();
            TimerStarsInstance = this;
        }

        protected override void Start()
        {
            // Every slot starts empty, and only ObtainStar turns markers back on.
            DisableStars();
            base.Start();
        }

        protected override void m_Timer_OnTotalTimeElapsed(Timer sender)
        {
            base.m_Timer_OnTotalTimeElapsed(sender);
            // After the base class handles the elapsed time, running out of time ends the whole
            // mission.
            Mission.Instance.MissionEnd();
        }

        /// <summary>
        /// disable all stars
        /// </summary>
        protected void DisableStars()
        {
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].SetActive(false);
            }

            for (int i = 0; i < LostStars.Length; i++)
            {
                LostStars[i].SetActive(false);
            }

            for (int i = 0; i < UnobtainedStars.Length; i++)
            {
                UnobtainedStars[i].SetActive(false);
            }
        }

        /// <summary>
        /// Obtains star after evety mission's objective
        /// </summary>
        /// <param name="obtainType"></param>
        /// <param name="objectiveType"></param>
        public void ObtainStar(ObtainStarsTypes obtainType, MissionObjectiveTypes objectiveType)
        {
            // Each case indexes its own array with the shared counter.
            switch (obtainType)
            {
                case ObtainStarsTypes.ObtainStar:
                    {
                        // The localization key is the objective enum name followed by "Objective".
                        StarLabels[m_ObtainedStars].text = LocalizationManager.GetText(string.Format("{0}Objective", objectiveType));
                        Stars[m_ObtainedStars].SetActive(true);
                        break;
                    }
                case ObtainStarsTypes.LostStar:
                    {
                        LostStarLabels[m_ObtainedStars].text = LocalizationManager.GetText(string.Format("{0}Objective", objectiveType));
                        LostStars[m_ObtainedStars].SetActive(true);
                        break;
                    }
                case ObtainStarsTypes.Unobtain:
                    {
                        // Unobtained markers have no label to fill.
                        UnobtainedStars[m_ObtainedStars].SetActive(true);
                        break;
                    }
			default :
				break;
            }

            // The counter advances on every call, default included. For example, calls with
            // ObtainStar, LostStar and Unobtain light Stars[0], LostStars[1] and
            // UnobtainedStars[2]. A fourth call needs arrays of length four or more, otherwise it
            // throws IndexOutOfRangeException.
            m_ObtainedStars++;
        }
    }
}
