using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    // Sinks the ship it is added to; raises OnTimeElapsed when the given time is over, unless stopped.
    public class ShipDestroy : MonoBehaviour
    {
        public delegate void TimeElapsedHandler(ShipDestroy sender);
        public event TimeElapsedHandler OnTimeElapsed;

        public float SinkSpeed = 3f;

        public Vector3 StartPosition { get; private set; }

        private float m_TimeLeft;
        private bool m_Stopped = true;

        public void Init(float time)
        {
            StartPosition = transform.position;
            m_TimeLeft = time;
            m_Stopped = false;
        }

        public void Stop()
        {
            m_Stopped = true;
        }

        private void Update()
        {
            if (m_Stopped)
                return;
            transform.position += Vector3.down * SinkSpeed * Time.deltaTime;
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft <= 0)
            {
                m_Stopped = true;
                if (OnTimeElapsed != null)
                    OnTimeElapsed(this);
            }
        }
    }
}
