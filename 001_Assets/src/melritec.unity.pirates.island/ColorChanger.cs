using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ColorChanger : MonoBehaviour
    {
        private Material[] m_Materials;
        private Color[] m_StartColors;
        private Color m_Color;
        private float m_Time;
        private float m_CurTime;
        private bool m_Once;
        private bool m_PingPong;
        private bool m_Changing;

        public void Change(Color color, float time, bool once, bool pingPong)
        {
            if (!m_Changing)
            {
                m_Materials = GetComponent<Renderer>().materials;
                m_StartColors = new Color[m_Materials.Length];
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    m_StartColors[i] = m_Materials[i].color;
                }
            }

            m_Color = color;
            m_Time = time;
            m_Once = once;
            m_PingPong = pingPong;
            m_CurTime = 0f;
            m_Changing = true;
        }

        public void StopChange()
        {
            if (!m_Changing)
            {
                return;
            }

            m_Changing = false;
            SetColors(0f);
        }

        private void Update()
        {
            if (!m_Changing)
            {
                return;
            }

            m_CurTime += Time.deltaTime;
            float t = m_CurTime / m_Time;
            float period = m_PingPong ? 2f : 1f;

            if (t >= period)
            {
                if (m_Once)
                {
                    m_Changing = false;
                    SetColors(m_PingPong ? 0f : 1f);
                    return;
                }

                m_CurTime -= period * m_Time;
                t -= period;
            }

            SetColors(t <= 1f ? t : 2f - t);
        }

        private void SetColors(float t)
        {
            for (int i = 0; i < m_Materials.Length; i++)
            {
                m_Materials[i].color = Color.Lerp(m_StartColors[i], m_Color, t);
            }
        }
    }
}
