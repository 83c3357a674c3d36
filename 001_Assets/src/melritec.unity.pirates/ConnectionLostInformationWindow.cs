/*
 * Fades a UISprite's alpha in on Show and out on Hide over one second, driven by Update. Once a
 * fade-out completes, it destroys its GameObject.
 */
using UnityEngine;

namespace melritec.unity.pirates {
    public class ConnectionLostInformationWindow : MonoBehaviour
    {
        private bool m_Hide;

        private bool m_Animation;
        private bool ShowAnimation
        {
            get { return m_Animation; }
            set
            {
                // Starting an animation resets its clock, so each fade takes the full second.
                if(value)
                {
                    m_CurTime = 0.0f;
                }
                m_Animation = value;
            }
        }

        private float m_CurTime;
        private const float m_TOTAL_TIME = 1.0f;

        private float m_CurValue;
        private float m_DestValue;

        private UISprite m_Sprite;

        private void Update()
        {
            if(m_Animation)
            {
                m_CurTime += Time.deltaTime;
                // Mathf.Lerp clamps t to 0..1. Half a second into a fade-in, alpha is 0.5, and the
                // last frame lands exactly on the target even if time overshoots.
                m_Sprite.alpha = Mathf.Lerp(m_CurValue, m_DestValue, m_CurTime / m_TOTAL_TIME);
                if(m_CurTime>=m_TOTAL_TIME)
                {
                    ShowAnimation = false;
                    if (m_Hide)
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }

        public void Show()
        {
            if(m_Sprite == null)
            {
                m_Sprite = GetComponent<UISprite>();
            }
            m_CurValue = 0.0f;
            m_DestValue = 1.0f;
            ShowAnimation = true;
        }

        public void Hide()
        {
            if (m_Sprite == null)
            {
                m_Sprite = GetComponent<UISprite>();
            }
            // Fading out from the current alpha avoids a jump: Hide at alpha 0.4 fades from 0.4 to
            // 0 over one second.
            m_CurValue = m_Sprite.alpha;
            m_DestValue = 0.0f;
            m_Hide = true;
            ShowAnimation = true;
        }
    }
}
