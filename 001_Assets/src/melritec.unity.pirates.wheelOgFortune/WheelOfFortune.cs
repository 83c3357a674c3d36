/*
 * Spins a wheel clockwise at a per-frame speed, then brakes it at a computed constant rate so it
 * comes to rest near a requested angle. Rotate sets the speed and StopRotatig picks the braking
 * rate. Update applies both each frame and raises OnWheelStopped when the speed reaches zero.
 */
using UnityEngine;

namespace melritec.unity.pirates.wheelOgFortune
{
    public class WheelOfFortune : MonoBehaviour
    {
        private float m_RotateSpeed;
        private float m_Deacceleration;
        private bool m_Stoping;
        private bool m_Rotating;

        public float BaseDeacceleration = 0.05f;

        public WheelOfFortune() { }

        public bool IsRotating { get { return m_Rotating; } }

        void Update()
        {
            if (m_Rotating)
            {
                transform.Rotate(0, 0, -m_RotateSpeed);
                if (m_Stoping)
                {
                    m_RotateSpeed -= m_Deacceleration;
                    if (m_RotateSpeed <= 0)
                    {
                        m_Rotating = false;
                        m_Stoping = false;

                        if (OnWheelStopped != null)
                            OnWheelStopped();
                    }
                }
            }
        }

        public void Rotate(float power)
        {
            if (m_Stoping)
                return;
            m_RotateSpeed = power;
            m_Rotating = true;
        }

        public void StopRotatig(float angle)
        {
            if (!m_Rotating)
                return;

            // This is the distance covered when braking at BaseDeacceleration: average speed times
            // frame count. Speed 20 gives 20.05 / 2 * 400 = 4010 degrees.
            var decelerationPath = ((m_RotateSpeed + BaseDeacceleration) / 2 * (m_RotateSpeed / BaseDeacceleration));

            float rndAngle = 0;

            // A target shorter than that path is pushed out by whole turns. For example, 100
            // becomes ceil(4010 / 360) * 360 + 100 = 12 * 360 + 100 = 4420.
            if (angle < decelerationPath)
                rndAngle = (Mathf.CeilToInt(decelerationPath / 360) * 360 + angle);
            else
                rndAngle = angle;
            // Adding the current z lets the wheel, which turns by negative steps, end roughly at z
            // = -angle (mod 360).
            m_Deacceleration = GetDumpingFromAngle(m_RotateSpeed, rndAngle + transform.localEulerAngles.z);
            m_Stoping = true;
        }

        /// <summary>
        /// Frames needed at average speed speed / 2 are time = angle / (speed / 2), and the result
        /// simplifies to speed / (time - 1). Speed 20 and angle 4420 give time 442 and about 0.045
        /// per frame.
        /// </summary>
        private float GetDumpingFromAngle(float speed, float angle)
        {
            float time = angle / (speed / 2f);
            return angle / time * 2 / (time - 1);
        }

        public delegate void WheelStopedHandler();
        public event WheelStopedHandler OnWheelStopped;
    }
}
