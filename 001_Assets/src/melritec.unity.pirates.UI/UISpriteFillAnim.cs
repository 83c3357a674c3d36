using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.UI
{
    // Plays queued fill animations of sprites one after another, then removes itself.
    public class UISpriteFillAnim : MonoBehaviour
    {
        public class AnimParams
        {
            public delegate void AnimEndHandler(AnimParams sender);
            public event AnimEndHandler OnAnimEnd;

            public UISprite Sprite;
            public float StartVal;
            public float DestVal;
            public float Time;

            public AnimParams(UISprite sprite, float startVal, float destVal, float time)
            {
                Sprite = sprite;
                StartVal = startVal;
                DestVal = destVal;
                Time = time;
            }

            internal void End()
            {
                if (OnAnimEnd != null)
                    OnAnimEnd(this);
            }
        }

        private Queue<AnimParams> m_Params = new Queue<AnimParams>();
        private float m_Time;

        public void AddParams(AnimParams animParams)
        {
            m_Params.Enqueue(animParams);
        }

        private void Update()
        {
            if (m_Params.Count == 0)
            {
                Destroy(this);
                return;
            }
            AnimParams anim = m_Params.Peek();
            m_Time += Time.deltaTime;
            anim.Sprite.fillAmount = Mathf.Lerp(anim.StartVal, anim.DestVal, anim.Time > 0 ? m_Time / anim.Time : 1);
            if (m_Time >= anim.Time)
            {
                m_Time = 0;
                m_Params.Dequeue();
                anim.End();
            }
        }
    }
}
