using UnityEngine;

namespace melritec.unity.pirates.timer
{
    public class Timer : MonoBehaviour
    {
        public delegate void TimeElapsedHandler(Timer sender);

        public event TimeElapsedHandler OnStep;
        public event TimeElapsedHandler OnTotalTimeElapsed;

        private float m_TotalTime;
        private float m_Step = 1f;
        private float m_StepTime;
        private bool m_Loop;
        private bool m_IsRunning;

        public float CurTime { get; private set; }

        public void Init(float totalTime, float step = 1f)
        {
            m_TotalTime = totalTime;
            m_Step = step;
            m_Loop = false;
            ResetCountdown();
        }

        public void Init(float totalTime, bool loop)
        {
            Init(totalTime);
            m_Loop = loop;
        }

        public void StartCountdown()
        {
            m_IsRunning = true;
        }

        public void StopCountdown()
        {
            m_IsRunning = false;
        }

        public void ResetCountdown()
        {
            CurTime = m_TotalTime;
            m_StepTime = 0f;
        }

        public void ResetEvents()
        {
            OnStep = null;
            OnTotalTimeElapsed = null;
        }

        private void Update()
        {
            if (!m_IsRunning)
                return;

            CurTime -= Time.deltaTime;
            m_StepTime += Time.deltaTime;
            while (m_IsRunning && m_Step > 0f && m_StepTime >= m_Step)
            {
                m_StepTime -= m_Step;
                if (OnStep != null)
                    OnStep(this);
            }

            if (m_IsRunning && CurTime <= 0f)
            {
                if (m_Loop)
                    ResetCountdown();
                else
                {
                    CurTime = 0f;
                    m_IsRunning = false;
                }
                if (OnTotalTimeElapsed != null)
                    OnTotalTimeElapsed(this);
            }
        }
    }
}
