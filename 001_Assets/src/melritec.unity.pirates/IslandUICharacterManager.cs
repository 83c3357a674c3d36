/*
 * Fills a hero panel with name, level, experience bar, rank sprite, avatar sprite and Facebook
 * picture, for the player or an enemy. UpdateHeroInfo reads the PlayerData given earlier through
 * SetCharacterData. SetExp draws the bar at once, while SetExpAnim sets up an animation that
 * Update plays. Update fills the bar toward its target over m_TotalTimeExpAnim seconds. Each time
 * the bar reaches full width, Update raises the level, plays a level-up effect and starts the next
 * level's segment until the stored total is reached. Update also pins the panel's local position
 * every frame.
 */
using System;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates
{
    public class IslandUICharacterManager :
        MonoBehaviour, IFacebookIconLoader
    {
        public static IslandUICharacterManager Instance;

        public UILabel CharacterName;
        public UILabel CharacterLevel;
        public UILabel CharacterProgressState;
        public UISprite	ProgresState;
        public UISprite Grade;
        public UISprite Icon;
        public UITexture CharacterFacebookIcon;
        public GameObject LevelRoot;
        public UIButtonClick ClickHandler;

        /// <summary>
        /// Indexed by avatar ID; IDs past the end fall back to the first entry.
        /// </summary>
        private readonly string[] m_HeroAvatarNames = {"ico_cap", "ico_cap_1"};
        private readonly string[] m_EnemyHeroAvatarNames = {"pvp_hero", "ico_cap_1"};

        private melritec.unity.pirates.playerData.PlayerData m_Player;
        /// <summary>
        /// m_Time counts seconds into the current segment. m_StartExpVal and m_DestExpVal are
        /// experience within the current level. m_DestTotalExpVal keeps the cumulative target so
        /// the animation can continue after a level-up.
        /// </summary>
        private bool m_isExpValueUpdate;
        private int m_CurLevel;
        private float m_Time;
        private int m_DestTotalExpVal;
        private int m_StartExpVal;
        private int m_DestExpVal;
        private float m_CurExpVal;
        private int m_ExpToLvl;
        private float m_InitBarWidth = 265f;
        private float m_InitBarHeight = 76f;
        private float m_TotalTimeExpAnim = 2.0f;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (m_isExpValueUpdate)
            {
                m_Time += Time.deltaTime;

                // Mathf.Lerp clamps its factor to 1, so once m_TotalTimeExpAnim seconds have
                // passed the value rests at m_DestExpVal.
                m_CurExpVal = Mathf.Lerp(m_StartExpVal, m_DestExpVal, m_Time / m_TotalTimeExpAnim);
                CharacterProgressState.text = string.Format("{0}/{1}", (int)m_CurExpVal, m_ExpToLvl);

                ProgresState.SetDimensions((int)Mathf.Clamp(m_CurExpVal / m_ExpToLvl * m_InitBarWidth, 0f, m_InitBarWidth),
                    (int)m_InitBarHeight);

                if (ProgresState.localSize.x < Utils.ProgressBarMinWidth)
                {
                    ProgresState.gameObject.SetActive(false);
                }
                else
                {
                    ProgresState.gameObject.SetActive(true);
                }
                // The width reaches m_InitBarWidth only when the destination equals the whole
                // level span, so partial gains never level up. Example with thresholds 100 and 300
                // and a gain from 150 to 400: the bar runs from 50/200 to 200/200, the level
                // rises, SetExp shows 0 of the next span, and SetExpAnim(300, 400) starts the next
                // segment.
                if (ProgresState.localSize.x >= m_InitBarWidth)
                {
                    SetLevel(m_CurLevel + 1);
                    ShowLevelUpAnim(m_CurLevel);
                    m_isExpValueUpdate = false;
                    // m_Time is zeroed here, so the check below does not cancel the segment that
                    // SetExpAnim has just started.
                    m_Time = 0f;
                    ProgresState.SetDimensions(0, (int)m_InitBarHeight);
                    if (ProgresState.localSize.x < Utils.ProgressBarMinWidth)
                    {
                        ProgresState.gameObject.SetActive(false);
                    }

                    int exp = PlayerTables.GetHeroExpToLevel(m_CurLevel); 
                    SetExp(exp, m_CurLevel);
                    if (m_CurLevel < PlayerTables.MaxHeroLevel)
                        SetExpAnim(exp, m_DestTotalExpVal);
                }

                if (m_Time >= m_TotalTimeExpAnim)
                    ResetExpAnimParams();
            }
            UiCharacterManagerPos();
        }

        public void LoadFacebookIcon()
        {
            if (IslandUIManager.Instance != null)
            {
                // While the parent is inactive the load is put off: the method subscribes itself
                // to UIEnabledHandlerFBLogined and runs again when that event fires.
                if (gameObject.transform.parent.gameObject.activeSelf)
                {
                    LoadIcon(FacebookUtils.UserID(), -1);
                }
                else
                {
                    IslandUIManager.Instance.UIEnabledHandlerFBLogined += LoadFacebookIcon;
                }
            }
            else
            {
                LoadIcon(FacebookUtils.UserID(), -1);
            }
        }

        public void LoadIcon(string playerID, int index)
        {
            // The coroutine runs on this MonoBehaviour, so it stops if this object is deactivated
            // or destroyed.
            StartCoroutine(FacebookIconLoader.Instance.LoadFacebookIcon(playerID, index, LoadIconCallback, true));
        }

        public void LoadIconCallback(Texture2D texture, int index, string playerID)
        {
            // index and playerID are ignored; any texture that arrives replaces the current one.
            CharacterFacebookIcon.mainTexture = texture;
        }

        public void ClearTextures()
        {
            FacebookIconLoader.Instance.ClearTextures();
        }

        public void ClearFacebookIcon()
        {
            CharacterFacebookIcon.mainTexture = null;
        }

        public void SetCharacterData(melritec.unity.pirates.playerData.PlayerData player)
        {
            m_Player = player;
        }

        public void UpdateHeroInfo()
        {
            // m_Player is assigned only in SetCharacterData, which must come first.
            SetHeroName(m_Player.PlayerCharacter.characterName);
            SetExp(m_Player.PlayerCharacter.experience, m_Player.PlayerCharacter.level);
            SetLevel(m_Player.PlayerCharacter.level);
            SetHeroRank(m_Player.PlayerResources.Trophy);
        }

        public void SetLevel(int level)
        {
            m_CurLevel = level;
            CharacterLevel.text = level.ToString();
        }

        public void SetExp(int exp, int level)
        {
            if (level < PlayerTables.MaxHeroLevel)
            {
                // Thresholds are cumulative. Example: with thresholds 100 and 300 and exp 200,
                // expIn is 100 of 200, the width is 0.5 * 265, cast to 132, and the text reads
                // 100/200.
                int charLevel = PlayerTables.GetHeroExpToLevel(level);
                int charNextLevel = PlayerTables.GetHeroExpToLevel(level + 1);
                int expToLvl = charNextLevel - charLevel;
                int expIn = exp - charLevel;

                float val = ((float) expIn/(float)expToLvl) * m_InitBarWidth;
                ProgresState.SetDimensions((int) Mathf.Clamp(val, 0f, m_InitBarWidth), (int) m_InitBarHeight);
                CharacterProgressState.text = string.Format("{0}/{1}", expIn, expToLvl.ToString());

                // Hides the bar when it would be narrower than Utils.ProgressBarMinWidth; this
                // method never turns it back on.
                if (val < Utils.ProgressBarMinWidth)
                {
                    ProgresState.gameObject.SetActive(false);
                }
            }
            else
            {
                // At the level cap the bar is drawn full, and the localized MaxTitle replaces the
                // numbers.
                ProgresState.SetDimensions((int)m_InitBarWidth, (int)m_InitBarHeight);
                CharacterProgressState.text = LocalizationManager.GetText("MaxTitle");
            }
        }

        public void SetExpAnim(int exp, int newExp)
        {
            if (m_CurLevel >= PlayerTables.MaxHeroLevel)
            {
                return;
            }
            int charLevel = PlayerTables.GetHeroExpToLevel(m_CurLevel);
            int charNextLevel = PlayerTables.GetHeroExpToLevel(m_CurLevel + 1);
            int expToLvl = charNextLevel - charLevel;
            int expIn = exp - charLevel;
            // The target is capped at the end of the current level, so the bar stops at full width
            // and Update performs the level-up; the remainder of newExp is kept in
            // m_DestTotalExpVal.
            int expFinal = Mathf.Min(newExp - charLevel, expToLvl);

            if (expIn < expFinal)
            {
                m_DestTotalExpVal = newExp;
                m_StartExpVal = expIn;
                m_DestExpVal = expFinal;
                m_ExpToLvl = expToLvl;
                if (m_CurExpVal / m_ExpToLvl*m_InitBarWidth > Utils.ProgressBarMinWidth)
                {
                    ProgresState.gameObject.SetActive(true);
                }
                m_isExpValueUpdate = true;
            }
        }

        public void SetHeroName(string name)
        {
            CharacterName.text = name;
            // Re-layout is skipped while a UIResultScreen exists; FindObjectOfType searches the
            // scene on every call.
            if (FindObjectOfType<Battle.UI.UIResultScreen>() == null)
            {
                // Names wider than 314 units are left-anchored at x = -150. A narrower name goes
                // back to the centre at x = 0 only if an earlier call switched it to the left.
                if (CharacterName.localSize.x > 314f)
                {
                    CharacterName.pivot = UIWidget.Pivot.Left;
                    CharacterName.transform.localPosition = new Vector3(-150f, CharacterName.transform.localPosition.y, CharacterName.transform.localPosition.z);
                }
                else if (CharacterName.pivot == UIWidget.Pivot.Left)
                {
                    CharacterName.pivot = UIWidget.Pivot.Center;
                    CharacterName.transform.localPosition = new Vector3(0f, CharacterName.transform.localPosition.y, CharacterName.transform.localPosition.z);
                }
            }
        }

        public void SetHeroRank(int trophy)
        {
            Grade.spriteName = Ranks.GetRank(trophy) + "Small";
        }

        public void SetHeroIcon()
        {
            Icon.spriteName = (GameSettings.Instance.Player.PlayerCharacter.avatarID <= (m_HeroAvatarNames.Length - 1)
                ? m_HeroAvatarNames[GameSettings.Instance.Player.PlayerCharacter.avatarID]
                : m_HeroAvatarNames[0]);
        }

        public void SetEnemyHeroIcon(int avatarIndex)
        {
            // Outside multiplayer this also overwrites the enemy's character name with localized
            // text; mission types not listed change nothing.
            switch (Mission.GameType)
            {
                case Battle.MissionTypes.SinglePlayer:
                {
                    Icon.spriteName = "single_hero";
                    Mission.EnemyPlayer.PlayerCharacter.characterName = LocalizationManager.GetText("SingleMissionBossName");
                }
                    break;
                case Battle.MissionTypes.BonusMission:
                {
                    Icon.spriteName = "bonus_hero";
                        Mission.EnemyPlayer.PlayerCharacter.characterName = LocalizationManager.GetText("BonusMissionBossName");
                }
                    break;
                case Battle.MissionTypes.BossMission:
                {
                    // The integer Random.Range excludes its upper bound, so this gives 1 or 2,
                    // which selects boss1 or boss2 and the matching name key.
                    int avarIndex = UnityEngine.Random.Range(1, 3);
                    Icon.spriteName = "boss" + avarIndex;
                        Mission.EnemyPlayer.PlayerCharacter.characterName = LocalizationManager.GetText("BossMissionBossName" + avarIndex);
                }
                    break;
                case Battle.MissionTypes.MultiPlayer:
                {
                    Icon.spriteName = (avatarIndex <= (m_EnemyHeroAvatarNames.Length - 1)
                        ? m_EnemyHeroAvatarNames[avatarIndex]
                        : m_EnemyHeroAvatarNames[0]);
                }
                    break;
            }
        }

        public void SetLevelEnableState(bool state)
        {
            LevelRoot.SetActive(state);
        }

        private void ResetExpAnimParams()
        {
            // Clearing the flag stops Update animating; m_CurExpVal and m_ExpToLvl keep their last
            // values.
            m_isExpValueUpdate = false;
            m_StartExpVal = 0;
            m_DestExpVal = 0;
            m_DestTotalExpVal = 0;
            m_Time = 0f;
        }

        private void ShowLevelUpAnim(int gainedLevel)
        {
            // The level label is cloned as a sibling with the original's scale and position, so
            // the copy grows over the real label.
            GameObject charLevel = NGUITools.AddChild(CharacterLevel.transform.parent.gameObject, CharacterLevel.gameObject);
            charLevel.transform.localScale = CharacterLevel.transform.localScale;
            charLevel.transform.localPosition = CharacterLevel.transform.localPosition;
            TransformChanger charLevelChanger = charLevel.AddComponent<TransformChanger>();
            // The copy is scaled to twice its size, and EndLevelTransformChange, run on
            // completion, destroys it.
            charLevelChanger.Scale(charLevel.transform.localScale * 2f, 1f, false, EndLevelTransformChange);
        }

        private void EndLevelTransformChange(object sender)
        {
            TransformChanger charLevelChanger = (TransformChanger)sender;
            Destroy(charLevelChanger.gameObject);
        }

        private void UiCharacterManagerPos()
        {
            // Sets the panel to (0, 0, 50) in its parent every frame, overriding any other
            // placement.
            transform.localPosition = new Vector3(0f, 0f, 50f);
        }
    }
}
