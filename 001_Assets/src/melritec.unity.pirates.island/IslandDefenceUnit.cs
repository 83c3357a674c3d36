/*
 * Tracks a defence unit's repair. ShowProgressBar creates or reuses a progress bar child and a
 * Timer component on the same object, counts down the remaining repair seconds and refreshes the
 * bar on each timer step. FinishRepairing clears the repairing flag, destroys the bar and the
 * timer, and plays a completion effect and highlight when the unit sits below height 5.
 * ShowRepairAnimation attaches a single repair animation child, which the next ShowProgressBar
 * call destroys. Each call to UpdateProgressBarPos turns the bar about the vertical axis to face
 * the camera.
 */
using melritec.unity.pirates.timer;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandDefenceUnit : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Invoked at most once when the countdown ends, then reset to null.
        /// </summary>
        private System.Action m_OnTotalTimeElapsedHandlder = null;

        private GameObject m_RepairAnimation = null;

        private BuildingProgressBar m_ProgressBar = null;

        private Timer m_Timer;
        /// <summary>
        /// The full repair duration, combined with the timer's current time on each step to compute
        /// elapsed progress.
        /// </summary>
        private int m_TotalTime;

        private bool m_IsRepairing;

        #endregion

        #region Properties

        public bool IsReparing{ get { return m_IsRepairing; } }

        #endregion

        #region Methods

        public void ShowProgressBar(int repairLeftTime, int totalTime)
        {
            if (m_RepairAnimation != null)
            {
                Destroy(m_RepairAnimation);
            }

            m_TotalTime = totalTime;
            m_IsRepairing = true;

            // x is the elapsed repair time; for example, totalTime 60 and repairLeftTime 45 give x
            // = 15.
            int x = totalTime - repairLeftTime;

            if (m_ProgressBar == null)
            {                
                m_ProgressBar = Instantiate(DefenceUnitPlacer.Instance.ProgressBarPrefab);
                m_ProgressBar.transform.parent = transform;
                // The bar becomes a child of the unit, placed 3.5 units above it and scaled to
                // 0.0025.
                m_ProgressBar.transform.localPosition = new Vector3(0, 3.5f, -0);              
                m_ProgressBar.transform.localScale = new Vector3(0.0025f, 0.0025f, 0.0025f);                
            }

            // On the first call a Timer component is added. On later calls the existing timer is
            // reset, its events are cleared and x is set to 0, so the bar is started with only the
            // remaining time.
            if (m_Timer == null)
            {
                m_Timer = gameObject.AddComponent<Timer>();
            }
            else
            {
                m_Timer.ResetCountdown();
                m_Timer.ResetEvents();
                x = 0;
            }

            m_Timer.Init(repairLeftTime);
            
            m_Timer.StartCountdown();
            m_Timer.OnStep += OnSecondElapsed;
            m_Timer.OnTotalTimeElapsed += OnTotalTimeElapsed;

            m_ProgressBar.SetStartPosition(x);
            // A nonzero x, which only the first call can produce, passes both times so the bar can
            // show partial progress; otherwise only the remaining time is passed.
            if (x != 0)
            {
                m_ProgressBar.StartTimer(repairLeftTime, totalTime);
            }
            else
            {
                m_ProgressBar.StartTimer(repairLeftTime);
            }
        }

        private void OnTotalTimeElapsed(Timer sender)
        {
            if (m_OnTotalTimeElapsedHandlder != null)
            {
                m_OnTotalTimeElapsedHandlder();
                m_OnTotalTimeElapsedHandlder = null;
            }
        }

        public void FinishRepairing()
        {
            m_IsRepairing = false;

            if (m_ProgressBar != null)
            {
                Destroy(m_ProgressBar.gameObject);
            }

            if (m_Timer != null)
            {
                Destroy(m_Timer);               
            }
            // Completion effects appear only when the unit's world y is below 5.
            if (transform.position.y < 5)
            {
                ShowFireWork();
                ShowHightLight();
            }
        }

        public void UpdateProgressBarPos()
        {
            if (m_ProgressBar != null)
            {
                // Both directions are flattened onto the horizontal plane, so the bar only turns
                // about the vertical axis. The sign of the cross product's y picks the direction
                // of the turn, and the unsigned angle between the two directions gives its size.
                Vector3 cameraDir = Camera.main.transform.forward;
                Vector3 forwardDir = m_ProgressBar.transform.forward;
                cameraDir.y = 0;
                forwardDir.y = 0;
                float angle = Vector3.Angle(forwardDir, cameraDir);

                Vector3 cross = Vector3.Cross(forwardDir, cameraDir);

                Vector3 rotDir = Vector3.up;
                if (cross.y < 0)
                {
                    rotDir *= -1f;
                }

                m_ProgressBar.transform.RotateAround(m_ProgressBar.transform.position, rotDir, angle);
            }
        }

        private void OnSecondElapsed(Timer sender)
        {
            // Sends the elapsed time; for example, m_TotalTime 60 and CurTime 45 send 15 out of
            // 60.
            m_ProgressBar.UpdateTimer(m_TotalTime - m_Timer.CurTime, m_TotalTime);
        }

        private void ShowFireWork()
        {
            Instantiate(PrefabsLibrary.Instance.ConstructionCompleteEffect, transform.position, Quaternion.identity);
        }

        private void ShowHightLight()
        {
            Instantiate(DefenceUnitPlacer.Instance.ShipConstructionCompleteHightlightPrefab, transform.position, Quaternion.identity);
        }

        /// <summary>
        /// Returns early if an animation already exists, so only one is ever attached; it sits 3
        /// units above the unit, turned 180 degrees about y.
        /// </summary>
        public void ShowRepairAnimation()
        {
            if (m_RepairAnimation != null)
            {
                return;
            }

            m_RepairAnimation = Instantiate(PrefabsLibrary.Instance.BuildingRepairingAnimationPrefab);
            m_RepairAnimation.transform.parent        = transform;
            m_RepairAnimation.transform.localPosition = new Vector3(0, 3f, -0);
            m_RepairAnimation.transform.localScale    = Vector3.one;
            m_RepairAnimation.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
        #endregion
    }
}
