/*
 * Drives one selectable character tile. A click, or an outside call to Select, marks it selected,
 * notifies the shared rename-and-select screen and starts a 0.15-second tween that Update advances
 * each frame. Select and Unselect only record start and end values for scale, light alpha and
 * shadow alpha and reset the timer, and Update interpolates until the timer passes the duration.
 * The m_IsSelected flag turns repeated Select or Unselect calls into no-ops.
 */
using melritec.unity.pirates.ui.island;
using UnityEngine;

namespace melritec.unity.pirates.island.tutorial
{
    public class SelectCharacterItem : MonoBehaviour
    {
        private const float m_SelectedColorLight = 1f;
        private const float m_UnselectedColorLight = 0f;

        private const float m_SelectedColorShadow = 0f;
        private const float m_UnselectedColorShadow = 0.5f;

        public CharacterTypes CharacterType;

        public UISprite ShadowSprite;
        public UISprite LightSprite;

        public UITexture Text;

        public UITexture CharacterAvatarBg;
        public const string m_PLAYER_TEXTURE_AVATAR_BG = "Textures/Island/UI/CharacterAvatarBg";

        private bool m_IsSelected;
        private bool m_PlayingAnimation;
        /// <summary>
        /// Tween duration in seconds, shared by the scale and both alpha tweens.
        /// </summary>
        private float m_TotalTime = 0.15f;
        private float m_CurTime;

        private float m_LightInitColor;
        private float m_LightDestColor = 1f;

        private float m_ShadowInitColor = 1f;
        private float m_ShadowDestColor;

        private Vector3 m_UnselectedScale = Vector3.one;
        private Vector3 m_SelectedScale = new Vector3(1.12f, 1.12f, 1.12f);

        private Vector3 m_InitScale = Vector3.one;
        private Vector3 m_DestScale = new Vector3(1.12f, 1.12f, 1.12f);

        private void Start()
        {
            // Clicks go through Select, so clicking a tile that is already selected does nothing.
            GetComponent<UIButtonClick>().AddCallback(ClickHandler);
            CharacterAvatarBg.mainTexture = Resources.Load(m_PLAYER_TEXTURE_AVATAR_BG) as Texture;
        }

        public void Select()
        {
            if (m_IsSelected)
                return;

            // Notifies the shared screen with this tile before the flag is set; the early return
            // above skips this call when the tile is already selected.
            UIRenameHeroAndSelectCharacter.Instance.SelectItemHandler(this);

            m_IsSelected = true;

            // Scale starts from the current scale, so an interrupted tween carries on from where
            // it stands, while the alphas restart from fixed values.
            m_InitScale = transform.localScale;
            m_DestScale = m_SelectedScale;

            m_ShadowInitColor = m_UnselectedColorShadow;
            m_ShadowDestColor = m_SelectedColorShadow;

            m_LightInitColor = m_UnselectedColorLight;
            m_LightDestColor = m_SelectedColorLight;

            m_CurTime = 0;

            m_PlayingAnimation = true;
        }

        public void SelectWithoutAnimation()
        {
            // Unlike Select, this neither checks the flag nor notifies the screen, and it changes
            // only alpha, keeping each sprite's RGB.
            m_IsSelected = true;

            transform.localScale = m_SelectedScale;
            ShadowSprite.color = new Color(ShadowSprite.color.r, ShadowSprite.color.g, ShadowSprite.color.b, m_SelectedColorShadow);
            LightSprite.color = new Color(LightSprite.color.r, LightSprite.color.g, LightSprite.color.b, m_SelectedColorLight);
        }

        public void Unselect()
        {
            if (!m_IsSelected)
                return;

            m_IsSelected = false;

            m_InitScale = transform.localScale;
            m_DestScale = m_UnselectedScale;

            m_ShadowInitColor = m_SelectedColorShadow;
            m_ShadowDestColor = m_UnselectedColorShadow;

            m_LightInitColor = m_SelectedColorLight;
            m_LightDestColor = m_UnselectedColorLight;

            m_CurTime = 0;

            m_PlayingAnimation = true;
        }

        private void Update()
        {
            if (m_PlayingAnimation)
            {
                m_CurTime += Time.deltaTime;
                // Both Lerp methods clamp t to 1, so overshoot lands exactly on the target: with
                // 0.1-second frames, t is 0.67 and then 1.33, which is clamped to 1, and the tween
                // stops after the second frame.
                transform.localScale = Vector3.Lerp(m_InitScale, m_DestScale, m_CurTime / m_TotalTime);
                ShadowSprite.color = new Color(ShadowSprite.color.r, ShadowSprite.color.g, ShadowSprite.color.b, Mathf.Lerp(m_ShadowInitColor, m_ShadowDestColor, m_CurTime / m_TotalTime));
                LightSprite.color = new Color(LightSprite.color.r, LightSprite.color.g, LightSprite.color.b, Mathf.Lerp(m_LightInitColor, m_LightDestColor, m_CurTime / m_TotalTime));

                if (m_CurTime >= m_TotalTime)
                    m_PlayingAnimation = false;
            }
        }

        private void ClickHandler(object sender)
        {
            Select();
        }

        public override string ToString()
        {
            return string.Format("Character type: {0}", CharacterType);
        }
    }
}
