/*
 * Animated progress bar for building work. Update widens Bar from a start width to the full
 * 182-pixel width over the remaining seconds and hides it while it is narrower than
 * Utils.ProgressBarMinWidth, while TimeLabel shows the time left. Callers set the start point with
 * SetStartPosition or ResetStartPosition before a StartTimer call, since the elapsed counter
 * m_Time is cleared only by ResetStartPosition.
 */
using UnityEngine;

namespace melritec.unity.pirates.island{
    public class BuildingProgressBar : MonoBehaviour{
        public UISprite Bar;
        public UILabel TimeLabel;

        public UISprite Constructing;
        public UISprite Upgrading;
        public UISprite Reparing;
        public UISprite SkillUpgrading;

        private Vector2 m_InitBarSize = new Vector2(182 , 31);

        private int m_totalTime;
        private bool m_startScale = false;
        private float m_Time = 0;
        private float m_FilledDestTime;
        private float m_startTime;
        private float m_startSize;


        #region set/get 
        public float StartSize{
            // Any assigned value resets the start width to 0.
            set { m_startSize = 0; }
        }
        #endregion


        public void StartTimer(float totalTime){
            Bar.SetDimensions(Utils.ProgressBarMinWidth, (int)m_InitBarSize.y);
            Bar.gameObject.SetActive(false);
            TimeLabel.text = Utils.TimeToStringDays(totalTime);
            m_FilledDestTime = totalTime;
            m_startScale = true;
        }

        public void StartTimer(float leftTime, float totalTime){
            TimeLabel.text = Utils.TimeToStringDays(leftTime);
            m_FilledDestTime = leftTime;

            // Start width is the elapsed share of the full width: startTime 30 of totalTime 120
            // gives 182 * 0.25 = 45.5, drawn as 45 px. With startTime 0 the previous m_startSize
            // is kept.
            if (m_startTime != 0)
                m_startSize = ( ( m_InitBarSize.x *  ( m_startTime / totalTime ) ) );

            Bar.SetDimensions((int)m_startSize, (int)m_InitBarSize.y);
            if (m_startSize < Utils.ProgressBarMinWidth){
                Bar.gameObject.SetActive(false);
            }
            else {
                Bar.gameObject.SetActive(true);
            }

            m_startScale = true;
        }

        public void SetStartPosition(float val){
            m_startTime = val;
        }

        public void ResetStartPosition(float val){
            m_Time = 0;
            m_startScale = false;
            m_startTime = val;
            Bar.SetDimensions((int)m_InitBarSize.x, (int)m_InitBarSize.y);
        }

        public void UpdateTimer(float curTime, float totalTime){
            float fillAmount = curTime / totalTime;
            if (fillAmount > 1)
                fillAmount = 1;
            TimeLabel.text = Utils.TimeToStringDays(totalTime - curTime);
        }



        private void Update(){
            if (m_startScale == true){
                m_Time += Time.deltaTime;
                // Mathf.Lerp clamps its t to 1, so the width stops at full size even if m_Time
                // overshoots.
                float startSize = (int)Mathf.Lerp(m_startSize, m_InitBarSize.x, m_Time / m_FilledDestTime);
                Bar.SetDimensions((int)startSize, (int)m_InitBarSize.y);
                if (startSize < Utils.ProgressBarMinWidth) {
                    Bar.gameObject.SetActive(false);
                }
                else {
                    Bar.gameObject.SetActive(true);
                }

                // Stops animating once the remaining time has passed.
                if (m_Time >= m_FilledDestTime){
                    m_startScale = false;
                }
            }
        }
    }
}
