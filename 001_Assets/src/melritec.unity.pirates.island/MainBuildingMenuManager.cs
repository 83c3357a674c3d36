/*
 * Slides the menu along the y axis. ShowMenu snaps it to StartPosition and eases it to EndPosition
 * over TotalTime seconds, while HideMenu moves it from wherever it is back to StartPosition in
 * half that time. Update advances the move each frame and, when the move ends, calls OnUnselect
 * once and then clears it.
 */
using System;
using melritec.unity;
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class MainBuildingMenuManager : MonoBehaviour
    {
        public float TotalTime = 0.5f;
        public float StartPosition = -0.5f;
        public float EndPosition = 0.15f;
        public static MainBuildingMenuManager Instance;
        public Action OnUnselect;

        private Vector3 m_StartPos = Vector3.zero;
        private Vector3 m_EndPos = Vector3.zero;
        private float m_TotalTime = 0.5f;
        private float m_Time = 0.0f;
        private bool m_CanMove = false;

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            if (m_CanMove)
            {
                m_Time += Time.deltaTime;

                // Lerp clamps the fraction to 1, so the last frame lands exactly on m_EndPos even
                // when m_Time overshoots; with TotalTime 0.5, a show takes 0.5 s and a hide 0.25
                // s.
                transform.localPosition = Vector3.Lerp(m_StartPos, m_EndPos, m_Time / m_TotalTime);

                if (m_Time > m_TotalTime)
                {
                    m_CanMove = false;
                    m_Time = 0.0f;

                    if (OnUnselect != null)
                    {
                        OnUnselect();
                        OnUnselect = null;
                    }
                }
            }
        }

        public void ShowMenu()
        {
            transform.localPosition = new Vector3(transform.localPosition.x, StartPosition, transform.localPosition.z);
            m_StartPos = transform.localPosition;
            m_EndPos = new Vector3(m_StartPos.x, EndPosition, m_StartPos.z);
            m_TotalTime = TotalTime;
            m_Time = 0.0f;
            m_CanMove = true;
        }

        public void HideMenu()
        {
            m_StartPos = transform.localPosition;
            m_EndPos = new Vector3(m_StartPos.x, StartPosition, m_StartPos.z);
            m_TotalTime = TotalTime / 2f;
            m_Time = 0.0f;
            m_CanMove = true;
        }

        /// <summary>
        /// True only while a show or hide move is running, not while the menu merely stays on
        /// screen.
        /// </summary>
        public bool IsActive
        {
            get { return m_CanMove; }
        }
    }
}
