/*
 * Drives a character panel: labels for name, level and experience, a rank sprite, and an
 * experience bar whose width is the share of the current level's experience times 265 pixels.
 * SetExp sets the bar at once, while SetExpAnim arms Update to tween it over two seconds. When the
 * bar fills, Update raises the level, plays a level-up effect on the level label and restarts the
 * tween from the new level's base toward the stored total, so one large gain can roll over several
 * levels. Call SetLevel or Init before SetExpAnim, since the tween reads m_CurLevel.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.challenges;
using melritec.unity.pirates.UI.Character.Params;

namespace melritec.unity.pirates.UI.Character
{
    public class UICharacter : MonoBehaviour
    {
        public UILabel CharacterName;
        public UILabel CharacterLevel;
        public UILabel CharacterProgressState;
        public UISprite ProgresState;
        public UISprite Grade;
        public UISprite Icon;
        public UITexture Texture;

        public UIButtonClick ClickHandler;

        public UISprite DisconectIcon;
        public UISprite DisconectIconBG;

        private bool m_isExpValueUpdate = false;
        private float m_Time = 0.0f;
        /// <summary>
        /// Full bar size in pixels; every width computed below is clamped to 0..m_InitBarWidth.
        /// </summary>
        private float m_InitBarWidth = 265;
        private float m_InitBarHeight = 76;
        private float m_TotalTimeExpAnim = 2f;

        /// <summary>
        /// Target total experience, kept across a level-up so the tween can continue into the next
        /// level.
        /// </summary>
        private int m_DestTotalExpVal;
        private int m_StartExpVal;
        private int m_DestExpVal;
        private float m_CurExpVal;
        private int m_ExpToLvl;
        private int m_CurLevel;
        /// <summary>
        /// Set by PlayTurnActiveAnimation and never cleared here, so the inactive animation stays
        /// allowed after the first active one.
        /// </summary>
        private bool m_ActiveAnimPlayed;

        public void Init(string heroName, int level, int exp, int trophy)
        {
            SetHeroName(heroName);
            SetLevel(level);
            SetExp(exp, level);
            SetHeroRank(trophy);
        }

        protected virtual void Update()
        {
            if (m_isExpValueUpdate)
            {
                m_Time += Time.deltaTime;

                // Mathf.Lerp clamps t to 1, so after two seconds the value stays at m_DestExpVal.
                m_CurExpVal = Mathf.Lerp(m_StartExpVal, m_DestExpVal, m_Time / m_TotalTimeExpAnim);
                CharacterProgressState.text = string.Format("{0}/{1}", (int)m_CurExpVal, (m_ExpToLvl));
                ProgresState.SetDimensions((int)Mathf.Clamp((m_CurExpVal / m_ExpToLvl) * m_InitBarWidth, 0f, m_InitBarWidth), (int)m_InitBarHeight);
                // Bars narrower than Utils.ProgressBarMinWidth are hidden rather than drawn tiny.
                if (ProgresState.localSize.x < Utils.ProgressBarMinWidth)
                {
                    ProgresState.gameObject.SetActive(false);
                }
                else if (!ProgresState.gameObject.activeSelf)
                {
                    ProgresState.gameObject.SetActive(true);
                }
                
                // The width reaches 265 only when m_DestExpVal equals m_ExpToLvl, which SetExpAnim
                // allows only when the target total reaches the next level's threshold.
                if (ProgresState.localSize.x >= m_InitBarWidth)
                {
                    SetLevel(m_CurLevel + 1);
                    ShowLevelUpAnim(m_CurLevel);

                    m_isExpValueUpdate = false;

                    m_Time = 0f;

                    ProgresState.SetDimensions(0, (int)m_InitBarHeight);
                    if(ProgresState.localSize.x < Utils.ProgressBarMinWidth)
                    {
                        ProgresState.gameObject.SetActive(false);
                    }

                    // Restart the bar at the new level's base, then tween again toward the same
                    // total. For example, with thresholds 100, 300 and 600, a total of 400
                    // starting from 150 first fills the bar, then tweens from 0 to 100 of 300 at
                    // the new level.
                    int curLevelExp = PlayerTables.GetHeroExpToLevel(m_CurLevel);
                    SetExp(curLevelExp, m_CurLevel);

                    if (m_CurLevel < PlayerTables.MaxHeroLevel)
                    {
                        SetExpAnim(curLevelExp, m_DestTotalExpVal);
                    }
                }

                // Ends the tween after the full duration when no level-up happened; m_CurExpVal
                // keeps its last value.
                if (m_Time >= m_TotalTimeExpAnim)
                {
                    ResetExpAnimParams();
                }
            }
        }

        public void SetLevel(int level)
        {
            m_CurLevel = level;
            CharacterLevel.text = level.ToString();
        }

        public void SetExp(int exp, int level)
        {
            // At max level the bar is shown full, with a localized max caption instead of numbers.
            if (level < PlayerTables.MaxHeroLevel)
            {
                var lowLevelExp = PlayerTables.GetHeroExpToLevel(level);
                var highLevelExp = PlayerTables.GetHeroExpToLevel(level + 1);
                var expToLevel = highLevelExp - lowLevelExp;
                var exptState = exp - lowLevelExp;
                // Example: thresholds 100 for this level and 300 for the next, with exp 150, give
                // 50 of 200. The ratio is 0.25*265 = 66.25, so the bar is 66 pixels wide and reads
                // "50/200".
                var ratio = ((float)exptState / (float)expToLevel) * m_InitBarWidth;
                ProgresState.SetDimensions((int)Mathf.Clamp(ratio, 0f, m_InitBarWidth), (int)m_InitBarHeight);
                CharacterProgressState.text = string.Format("{0}/{1}", exptState, expToLevel.ToString());

                // This only hides the bar; SetExpAnim or Update shows it again once it grows wide
                // enough.
                if (ratio < Utils.ProgressBarMinWidth)
                {
                    ProgresState.gameObject.SetActive(false);
                }
            }
            else
            {
                ProgresState.SetDimensions((int)m_InitBarWidth, (int)m_InitBarHeight);
                CharacterProgressState.text = LocalizationManager.GetText("MaxTitle");
            }
        }

        public void SetExpAnim(int exp, int newExp)
        {
            // No tween starts at max level, nor below when the new value is not above the current
            // one.
            if (m_CurLevel >= PlayerTables.MaxHeroLevel) return;
            
            var lowLevelExp = PlayerTables.GetHeroExpToLevel(m_CurLevel);
            var highLevelExp = PlayerTables.GetHeroExpToLevel(m_CurLevel + 1);
            var expToLevel = highLevelExp - lowLevelExp;
            var exptState = exp - lowLevelExp;
            // Clamped to the level's span so one tween never passes the bar's end; any remainder
            // is played after the level-up in Update.
            var newExptState = Mathf.Min(newExp - lowLevelExp, expToLevel);

            if (exptState < newExptState)
            {

                m_DestTotalExpVal = newExp;
                m_StartExpVal = exptState;
                m_DestExpVal = newExptState;
                m_ExpToLvl = expToLevel;

                // Uses m_CurExpVal left from the previous tween to decide whether to show the bar
                // now; Update shows it again once the width passes the minimum.
                if ((m_CurExpVal / m_ExpToLvl) * m_InitBarWidth > Utils.ProgressBarMinWidth)
                {
                    ProgresState.gameObject.SetActive(true);
                }

                m_isExpValueUpdate = true;
            }
        }

        public void SetHeroName(string name)
        {
            CharacterName.text = name;
        }

        public void SetHeroRank(int trophy)
        {
            // The sprite name is the rank from Ranks.GetRank plus the suffix "Small".
            Grade.spriteName = Ranks.GetRank(trophy) + "Small";
        }

        public void SetHeroTexture(Texture texture)
        {
            // A null texture is ignored, so the current one stays.
            if (texture != null)
            {
                Texture.mainTexture = texture;
            }
        }

        private void ResetExpAnimParams()
        {
            m_isExpValueUpdate = false;

            m_StartExpVal = 0;
            m_DestExpVal = 0;
            m_DestTotalExpVal = 0;
            m_Time = 0;
        }

        public void PlayTurnActiveAnimation()
        {
            // Needs an Animation component with a clip of this name on the same GameObject.
            this.GetComponent<Animation>().Play("PlayerTurnActive");
            m_ActiveAnimPlayed = true;
        }

        public void PlayTurnInactiveAnimation()
        {
            if (m_ActiveAnimPlayed)
            {
                this.GetComponent<Animation>().Play("PlayerTurnInactive");
            }
        }

        public void ShowPlayerDisconnected(bool state)
        {
            DisconectIcon.gameObject.SetActive(state);
            DisconectIconBG.gameObject.SetActive(state);
        }

        private void ShowLevelUpAnim(int gainedLevel)
        {
            // Clones the level label as a sibling at the same scale and position, and
            // TransformChanger scales the clone to twice its size. EndLevelTransformChange
            // destroys the clone when the change ends.
            GameObject animLevelObj = NGUITools.AddChild(CharacterLevel.transform.parent.gameObject, CharacterLevel.gameObject);
            animLevelObj.transform.localScale = CharacterLevel.transform.localScale;
            animLevelObj.transform.localPosition = CharacterLevel.transform.localPosition;

            TransformChanger changer = animLevelObj.AddComponent<TransformChanger>();
            changer.Scale(animLevelObj.transform.localScale * 2, 1, false, EndLevelTransformChange);

        }

        private void EndLevelTransformChange(object sender)
        {
            TransformChanger changer = (TransformChanger)sender;
            Destroy(changer.gameObject);
        }
    }
}
