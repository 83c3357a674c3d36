/*
 * Shows the post-battle result window and takes the player back to the island scene. Battle code
 * reaches it through the static Instance set in Awake and calls its public setters: win or loss,
 * stars, hero and unit panels, and rewards. The window fills labels, builds unit cards and
 * prepares the share text from these calls. Start lays out the Ok, share, like and replay-share
 * buttons from three things: Facebook login, a stored countdown and whether a replay was recorded.
 * ShowMissionWin or ShowMissionLost should run before any reward setter, because the share text
 * reads the win flag they set. LoadIslandScene starts an asynchronous asset unload, and Update
 * loads the island once it finishes.
 */
using UnityEngine;
using System;
using melritec.unity.iTweens;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.replay;
using melritec.unity.pirates.ui.inGame;
using melritec.unity.pirates.ui.inGame.uiInfo;
using melritec.unity.analytics;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui
{
    public class UIResultScreen : DropDownWindow
    {
        /// <summary>
        /// Per-unit values handed to ShowUnitInfo. Id is looked up in SceneManager to find the live
        /// Unit, and Experience is the new total used both for the card animation and for the
        /// gained-XP difference.
        /// </summary>
        public class UnitViewData
        {
            public int Id;
            public int CurrentHealth;
            public int Level;
            public int Experience;

            public UnitViewData(int id, int currentHeath, int level, int exp)
            {
                Id = id;
                CurrentHealth = currentHeath;
                Level = level;
                Experience = exp;
            }
        }

        /// <summary>
        /// Hero progress handed to SetHeroInfo. CurrentExp and NewExp decide whether the experience
        /// bar animates or is set statically.
        /// </summary>
        public class HeroViewData
        {
            public int CurrentLevel;
            public int CurrentExp;
            public int NewExp;

            public HeroViewData(int level, int curExp, int newExp)
            {
                CurrentLevel = level;
                CurrentExp = curExp;
                NewExp = newExp;
            }
        }

        /// <summary>
        /// The share title and description stay empty unless a reward setter runs while the player
        /// is logged in to Facebook; ShareButtonHandler sends whatever they hold.
        /// </summary>
        private string m_TitleShareString = string.Empty;
        private string m_DescriptionShareString = string.Empty;
        /// <summary>
        /// Filled in Start only on the branch that shows the like button; otherwise it stays empty.
        /// </summary>
        private string m_LikeURL = string.Empty;

        /// <summary>
        /// Assigned in Awake so battle code can call the setters without holding a reference.
        /// </summary>
        public static UIResultScreen Instance;
        public TMPro.TextMeshPro WindowTitle;

        public UILabel Captured;
        public UILabel TrophyCount;
        public UILabel MoneyCount;
        public UILabel RumCount;
        public UILabel ItemObtain;
        public UILabel AttackUnits;
        public UILabel DefenceUnits;
        public UILabel FacebookShareTitle;
        public UILabel BonusRewardTitle;
        public UILabel BonusGold;
        public UILabel BonusRum;
        public UILabel LikeButtonTitle;
        public UILabel ReplayShareLabel;

        public UISprite Flag;
        public UISprite SocialNetworkLikeButtonIcon;
        public UISprite ItemIcon;

        public GameObject RewardParent;
        public GameObject TrophyRoot;
        public GameObject MoneyRoot;
        public GameObject RumRoot;
        public GameObject ItemRoot;
        public GameObject CapturedObj;
        public GameObject BonusLeagueObj;
        public GameObject PlayerUnitViewParent;
        public GameObject EnemyUnitViewParent;

        public UILabel ButtonOkText;

        public UIButtonClick OkButton;
        public UIButtonClick FacebookShareButton;
        public UIButtonClick SocialNetworkLikeButton;
        public UIButtonClick ReplayShareButton;

        public IslandUICharacterManager PlayerHero;
        public IslandUICharacterManager EnemyHero;

        public UnitView UnitViewPrefab;
        
        public Animation UserUnitsAnimation;
        public Animation AIUnitsAnimation;

        public GameObject[] Stars;
        public GameObject[] StarsBackground;
        public UnitView[] UnitViews;
        public UnitView[] EnemyUnitViews;
        public UILabel[] ExperienceGained;

        /// <summary>
        /// Chosen in Start together with m_LikeURL, so the tracked event matches the page that is
        /// opened.
        /// </summary>
        private AnalyticsEvents.AnalyticsEventTypes m_CurAnalyticsEventType = 
            AnalyticsEvents.AnalyticsEventTypes.FacebookLike;

        /// <summary>
        /// Both arrays of the next two fields are indexed by the integer value of Faction: slot 0
        /// holds the player side and slot 1 the enemy side.
        /// </summary>
        private UnitView[][] m_Views;
        private GameObject[] m_ViewParents;
        private IslandUICharacterManager[] m_Heroes;

        /// <summary>
        /// Saved in Start before the Ok button is moved, so the replay-share and feed-approved
        /// handlers can put it back.
        /// </summary>
        private Vector3 m_OkInitPosition = Vector3.zero;

        /// <summary>
        /// Set once the replay is shared; LoadIslandScene then keeps the recording instead of
        /// discarding it.
        /// </summary>
        private bool m_ReplayOverview;

        private bool m_MissionWin;

        /// <summary>
        /// Update polls this operation only while m_UnloadingAssets is true, and that flag is
        /// raised after the operation is assigned.
        /// </summary>
        private AsyncOperation m_UnloadAssetsAsyncOperation;
        private bool m_UnloadingAssets;

        /// <summary>
        /// Only ShowMissionWin can set this to true; while it is true, the first Ok click records
        /// the click and clears it instead of leaving the scene.
        /// </summary>
        private bool m_CanShowInterstitle;
        private bool m_WasOkButtonClick;

        /// <summary>
        /// Start counts the stored value down from 3. It shows the share button while the value is
        /// above zero and the like button when it reaches zero, so the like button appears on every
        /// fourth result.
        /// </summary>
        private const int m_ShowLikeAfterCount = 3;
        private const string m_SHOW_LIKE_KEY = "ResultScreen_Show_Like";
        private const string m_SHOW_INTERSTITLE_KEY = "Interstitle_finish_battle";

        /// <summary>
        /// Layout of the unit cards: three columns starting at x -650, spaced 270 apart, giving x =
        /// -650, -380 and -110.
        /// </summary>
        private const float m_UnitViewScale = 1.35f;
        private const float m_UnitViewStartPosX = -650f;
        private const float m_UnitViewStartPosY = -50f;
        private const float m_UnitViewDeltaX = 270f;
        private const float m_UnitViewDeltaY = -360f;

        #region Singlton methods

        void Awake()
        {
            // The view, parent and hero arrays are built from fields assigned in the inspector, so
            // the setters can pick a side by faction index.
            Init();

            m_Views = new[] { UnitViews, EnemyUnitViews };
            m_ViewParents = new[] { PlayerUnitViewParent, EnemyUnitViewParent };
            m_Heroes = new[] { PlayerHero, EnemyHero };

            Instance = this;
            // The result window cannot be closed with Esc; leaving goes through the Ok button.
            CloseByEsc = false;
            Show();

        }

        void Start () 
        {
            Localize();

            // Ok and replay share are always wired, while the share or like handler is wired only
            // on the branch that activates that button.
            OkButton.OnMouseUpClick += OkButton_OnMouseUpClick;

            ReplayShareButton.OnMouseUpClick += ReplayShareButton_OnMouseUpClick;

            if (UnitsInfoScreen.Instance != null)
            {
                UnitsInfoScreen.Instance.Hide(); 
            }

            if (FacebookUtils.IsLoggedIn())
            {
                // The default of m_ShowLikeAfterCount means a first-time player starts in share
                // mode. Trace: 3, 2 and 1 each show share, and the value 0 shows like.
                var showLikeKey = PlayerPrefs.GetInt(m_SHOW_LIKE_KEY, m_ShowLikeAfterCount);
                if (showLikeKey > 0)
                {
                    // When a replay exists, the share button moves to x -420 so it does not
                    // overlap the replay-share button.
                    if (ReplayManager.Instance.IsRecorded())
                    {
                        FacebookShareButton.transform.localPosition = new Vector3(-420, FacebookShareButton.transform.localPosition.y, FacebookShareButton.transform.localPosition.z);
                    }

                    PlayerHero.CharacterFacebookIcon.mainTexture = UIInfoBar.Instance.PlayerHeroManager.CharacterFacebookIcon.mainTexture;
                    FacebookShareButton.OnMouseUpClick += ShareButtonHandler;
                    FacebookShareButton.gameObject.SetActive(true);
                }
                else
                {
                    // The like target depends on the interface language: the Russian language gets
                    // its own page, sprite and analytics event, and every other language gets the
                    // Facebook page.
                    if (LocalizationManager.CurrentLanguage == (int)LanguagesEnum.Russian)
                    {
                        m_LikeURL = "https://community.example/page";
                        m_CurAnalyticsEventType = AnalyticsEvents.AnalyticsEventTypes.VKLike;
                        SocialNetworkLikeButtonIcon.spriteName = "Vkontakte_y";
                    }
                    else
                    {
                        m_LikeURL = "https://fanpage.example/page";
                        m_CurAnalyticsEventType = AnalyticsEvents.AnalyticsEventTypes.FacebookLike;
                        SocialNetworkLikeButtonIcon.spriteName = "facebook";
                    }

                    if(ReplayManager.Instance.IsRecorded())
                    {
                        SocialNetworkLikeButton.transform.localPosition = new Vector3(-420, SocialNetworkLikeButton.transform.localPosition.y, SocialNetworkLikeButton.transform.localPosition.z);
                    }

                    SocialNetworkLikeButton.OnMouseUpClick += SocialNetworkLikeButtonHandler;
                    SocialNetworkLikeButton.gameObject.SetActive(true);
                }
                m_OkInitPosition = OkButton.transform.localPosition;

                // With no replay, Ok moves to x 200 to pair with the share or like button. With a
                // replay, the replay-share button is shown as well.
                if (!ReplayManager.Instance.IsRecorded())
                {

                    OkButton.transform.localPosition = new Vector3(200, OkButton.transform.localPosition.y, OkButton.transform.localPosition.z);
                }
                else
                {
                    ReplayShareButton.gameObject.SetActive(true);
                }

                // Worked cycle: a stored 0 becomes -1 and is reset to 3, so the next three results
                // show share again.
                showLikeKey--;

                if (showLikeKey < 0)
                {
                    showLikeKey = m_ShowLikeAfterCount;
                }

                PlayerPrefs.SetInt(m_SHOW_LIKE_KEY, showLikeKey);
            }
            else if(ReplayManager.Instance.IsRecorded())
            {
                m_OkInitPosition = OkButton.transform.localPosition;

                OkButton.transform.localPosition = new Vector3(-200, OkButton.transform.localPosition.y, OkButton.transform.localPosition.z);
                ReplayShareButton.transform.localPosition = new Vector3(200, ReplayShareButton.transform.localPosition.y, ReplayShareButton.transform.localPosition.z);
                ReplayShareButton.gameObject.SetActive(true);
            }

            PlayerHero.SetHeroIcon();
            EnemyHero.CharacterFacebookIcon.mainTexture = UIInfoBar.Instance.EnemyHeroManager.CharacterFacebookIcon.mainTexture;
        }

        void Update()
        {
            // Loading waits until the asynchronous unload started in LoadIslandScene reports done,
            // and the flag is cleared first so the scene load is requested only once.
            if (m_UnloadingAssets && m_UnloadAssetsAsyncOperation.isDone)
            {
                m_UnloadingAssets = false;
                Application.LoadLevel("Player_island");
            }
        }

        #region Localize

        /// <summary>
        /// Fills the static texts from the localization table; the replay-share label reuses the
        /// Facebook share text.
        /// </summary>
        private void Localize()
        {
            ButtonOkText.text = LocalizationManager.GetText("ButtonOk");
            DefenceUnits.text = LocalizationManager.GetText("DefenceUnitsTitle");
            AttackUnits.text = LocalizationManager.GetText("AttackUnitsTitle");
            FacebookShareTitle.text = LocalizationManager.GetText("FacebookShare");
            BonusRewardTitle.text = LocalizationManager.GetText("LeagueBonusReward");
            LikeButtonTitle.text = LocalizationManager.GetText("SocialNetworkLike");
            ReplayShareLabel.text = LocalizationManager.GetText("FacebookShare");
        }
        #endregion
        #endregion

        /// <summary>
        /// When an interstitial may be shown, the first click only clears the flag and sets
        /// m_WasOkButtonClick. A later click then reaches LoadIslandScene.
        /// </summary>
        private void OkButton_OnMouseUpClick(object sender)
        {
            if (!m_CanShowInterstitle)
            {
                LoadIslandScene();
            }
            else
            {
                m_CanShowInterstitle = false;
                m_WasOkButtonClick = true;
            }
        }

        /// <summary>
        /// Approval hides the share button and restores the Ok layout through FeedApprovedHandler;
        /// cancelling leaves the screen unchanged.
        /// </summary>
        private void ShareButtonHandler(object sender)
        {
            FacebookUtils.Share(m_TitleShareString, m_DescriptionShareString, FeedApprovedHandler, FeedCancelHandler);
        }

        private void SocialNetworkLikeButtonHandler(object sender)
        {
            // Tracks the like event tagged with the player's character level before leaving for
            // the external page.
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(m_CurAnalyticsEventType), GameSettings.Instance.Player.PlayerCharacter.level.ToString(),
   AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.SocialActionFromResultScreen));
            Application.OpenURL(m_LikeURL);
        }

        private void ReplayShareButton_OnMouseUpClick(object sender)
        {
            // Marks the recording as kept, hides the button and returns Ok to its saved position
            // before opening the share dialog.
            m_ReplayOverview = true;
            ReplayShareButton.gameObject.SetActive(false);
            OkButton.transform.localPosition = m_OkInitPosition;
            ReplayManager.Instance.ShowShareDialog();
        }

        private void FeedApprovedHandler()
        {
            FacebookShareButton.gameObject.SetActive(false);
            FacebookShareTitle.gameObject.SetActive(false);
            OkButton.transform.localPosition = m_OkInitPosition;
            Analytics.TrackPostingToSocialNetworkAnalytics(Analytics.SocialNetworks.Facebook, AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.SocialActionFromResultScreen));
        }

        private void FeedCancelHandler()
        {
        }

        #region Private methods
        /// <summary>
        /// Disables the window directly instead of running the base hide.
        /// </summary>
        public override void Hide()
        {
            DisableWindow();
        }

        /// <summary>
        /// Every star background is shown, then the first count stars. For count 2, Stars[0] and
        /// Stars[1] light up; count must not exceed Stars.Length.
        /// </summary>
        public void ShowStars(int count)
        {
            for (var i = 0; i < StarsBackground.Length; i++)
            {
                StarsBackground[i].SetActive(true);
            }

            for (int i = 0; i < count; i++)
            {
                Stars[i].SetActive(true);
            }
        }

        /// <summary>
        /// Builds one card per entry on the side chosen by fact. A null array skips everything,
        /// including the intro animations. m_Views for that side must have at least as many slots
        /// as unitsData.
        /// </summary>
        public void ShowUnitInfo(Faction fact, UnitViewData[] unitsData)
        {
            int curFactor = (int)fact;
            int index = 0;
            int curX = 0;
            int curY = 0;
            float curYSpace = 0;

            if (unitsData != null)
            {
                UserUnitsAnimation.Play();
                AIUnitsAnimation.Play();

                for (; index < unitsData.Length; index++)
                {
                    var unitData = unitsData[index];
                    
                    var unit = SceneManager.Instance.GetObjectById(unitData.Id) as Unit;

                    // Each card is instantiated fresh from the prefab and parented under the
                    // side's container, replacing the reference held in that slot.
                    m_Views[curFactor][index] = (UnitView)Instantiate(UnitViewPrefab);
                    m_Views[curFactor][index].transform.parent = m_ViewParents[curFactor].transform;
                    m_Views[curFactor][index].transform.localScale = new Vector3(m_UnitViewScale, m_UnitViewScale, 1);

                    m_Views[curFactor][index].transform.localPosition = new Vector3(m_UnitViewStartPosX + curX * m_UnitViewDeltaX,
                                                           m_UnitViewStartPosY + curY * curYSpace,
                                                           -75);

                    // Integer division turns this into a three-column wrap. When curX is 0 or 1,
                    // curX / 2 is 0 and the column advances; when curX is 2 the result is 1, so
                    // the row advances. The first row sits at y -50 and the second at -50 + 1 *
                    // -360 = -410.
                    if (curX / 2 == 0)
                    {
                        curX++; 
                    }
                    else
                    {
                        curX = 0;
                        curY++;
                        curYSpace += m_UnitViewDeltaY;
                    }
                    m_Views[curFactor][index].SetExpValAnim(unitData.Experience); 

                    // Gained XP is shown only for the player's own units. It is the new total
                    // minus the unit's stored experience, for example 150 - 120 gives "30XP", and
                    // ExperienceGained needs a label per index.
                    if (!unit.IsEnemy)
                    {
                        ExperienceGained[index].gameObject.transform.parent.gameObject.SetActive(true);   
                        ExperienceGained[index].text = string.Format("{0}XP", unitData.Experience - unit.experience); 
                    }

                    if(!unit.IsEnemy && unit.UnitData_.status == UnitStatus.Guild)
                    {
                        m_Views[curFactor][index].SetIsGuildUnit();
                    }
                }
            }
        }

        public void SetHeroInfo(PlayerData player,Faction fact, HeroViewData viewData)
        {
            // The AI hero's icon is copied from the in-game info bar's enemy hero, because the
            // player data alone does not supply it here.
            if (fact == Faction.AI)
            {
                m_Heroes[(int)fact].Icon.spriteName = UIInfoBar.Instance.EnemyHeroManager.Icon.spriteName;
            }
            var hero = m_Heroes[(int)fact];

            hero.SetCharacterData(player);

            // In single-player battles the hero's level display is turned off.
            if (Mission.GameType == GameTypes.SinglePlayer)
            {
                hero.SetLevelEnableState(false);
            }

            if (viewData != null)
            {
                hero.SetHeroName(player.PlayerCharacter.characterName);
                hero.SetLevel(viewData.CurrentLevel);
                hero.SetHeroRank(player.PlayerResources.Trophy);
         
                // The bar animates only when experience rose. Otherwise, for example with equal
                // values, it is set statically at the current level.
                if (viewData.CurrentExp < viewData.NewExp)
                {
                    hero.SetExpAnim(viewData.CurrentExp, viewData.NewExp);
                }
                else
                {
                    hero.SetExp(viewData.CurrentExp, viewData.CurrentLevel);
                }
            }
            else
            {
                // Without view data the hero panel refreshes from its own data instead.
                hero.UpdateHeroInfo();
            }
        }

        /// <summary>
        /// Single-player reward: only gold is shown, and trophy, rum and item rows are hidden.
        /// </summary>
        public void SetSingleReward(int gold)
        {
            RumRoot.SetActive(false);
            ItemRoot.SetActive(false);
            TrophyRoot.SetActive(false);

            MoneyCount.text = gold.ToString();
            
            if (FacebookUtils.IsLoggedIn())
            {
                // The title and description switch on m_MissionWin, so a setter called before
                // ShowMissionWin produces the lost texts.
                m_TitleShareString = m_MissionWin
                ? LocalizationManager.GetText("FeedResultBattleTitleWin")
                : LocalizationManager.GetText("FeedResultBattleTitleLost");
                var desc = m_MissionWin ? "FeedResultBattleDescriptionSingleWin" : "FeedResultBattleDescriptionLost";
                m_DescriptionShareString = string.Format(LocalizationManager.GetText(desc),
                GameSettings.Instance.Player.PlayerCharacter.characterName,
                Mission.EnemyPlayer.PlayerCharacter.characterName, gold);
            }
        }

        /// <summary>
        /// Moves the reward group to x -100 and shows an item row when itemType is non-empty. The
        /// same key is used for both the localized name and the sprite name.
        /// </summary>
        public void SetBonusReward(int gold, string itemType )
        {
            RumRoot.SetActive(false);
            TrophyRoot.SetActive(false);

            RewardParent.transform.localPosition = new Vector3(-100, RewardParent.transform.localPosition.y, RewardParent.transform.localPosition.z);

            MoneyCount.text = gold.ToString();

            if (itemType != string.Empty)
            {
               
                
                ItemObtain.text = LocalizationManager.GetText(itemType);
                ItemIcon.spriteName = (itemType).ToString();
                ItemRoot.SetActive(true);
            } else
            {
                ItemRoot.SetActive(false);
            }
            if (FacebookUtils.IsLoggedIn())
            {
                m_TitleShareString = m_MissionWin
                ? LocalizationManager.GetText("FeedResultBattleTitleWin")
                : LocalizationManager.GetText("FeedResultBattleTitleLost");
                var desc = m_MissionWin ? "FeedResultBattleDescriptionBonusWin" : "FeedResultBattleDescriptionLost";
                m_DescriptionShareString = string.Format(LocalizationManager.GetText(desc),
                GameSettings.Instance.Player.PlayerCharacter.characterName,
                Mission.EnemyPlayer.PlayerCharacter.characterName, gold, LocalizationManager.GetText(itemType));
            }
        }

        /// <summary>
        /// Boss reward: gold and trophies, with the reward group shifted to x 100.
        /// </summary>
        public void SetBossReward(int gold, int trophy)
        {
            ItemRoot.SetActive(false);
            RumRoot.SetActive(false);
            TrophyRoot.SetActive(true);

            RewardParent.transform.localPosition = new Vector3(100, RewardParent.transform.localPosition.y, RewardParent.transform.localPosition.z);

            MoneyCount.text = gold.ToString();
            TrophyCount.text = trophy.ToString();

            if (FacebookUtils.IsLoggedIn())
            {
                m_TitleShareString = m_MissionWin
                ? LocalizationManager.GetText("FeedResultBattleTitleWin")
                : LocalizationManager.GetText("FeedResultBattleTitleLost");
                var desc = m_MissionWin ? "FeedResultBattleDescriptionBossPvPWin" : "FeedResultBattleDescriptionLost";
                m_DescriptionShareString = string.Format(LocalizationManager.GetText(desc ),
                GameSettings.Instance.Player.PlayerCharacter.characterName,
                Mission.EnemyPlayer.PlayerCharacter.characterName, gold,trophy);
            }
        }

        /// <summary>
        /// PvP reward: gold, rum and trophies all visible. The share description uses gold and
        /// trophies only.
        /// </summary>
        public void SetPVPReward(int gold, int rum, int trophy)
        {
            ItemRoot.SetActive(false);
            TrophyRoot.SetActive(true);
            RumRoot.SetActive(true);

            MoneyCount.text = gold.ToString();
            RumCount.text = rum.ToString();
            TrophyCount.text = trophy.ToString();
            if (FacebookUtils.IsLoggedIn())
            {
                m_TitleShareString = m_MissionWin
                ? LocalizationManager.GetText("FeedResultBattleTitleWin")
                : LocalizationManager.GetText("FeedResultBattleTitleLost");
                var desc = m_MissionWin ? "FeedResultBattleDescriptionBossPvPWin" : "FeedResultBattleDescriptionLost";
                m_DescriptionShareString = string.Format(LocalizationManager.GetText(desc),
                GameSettings.Instance.Player.PlayerCharacter.characterName,
                Mission.EnemyPlayer.PlayerCharacter.characterName, gold, trophy);
            }
        }

        /// <summary>
        /// League bonus is shown in its own block and does not touch the main reward rows or the
        /// share text.
        /// </summary>
        public void SetPVPBonusReward(int gold, int rum)
        {
            BonusGold.text = gold.ToString();
            BonusRum.text = rum.ToString();
            BonusLeagueObj.SetActive(true);
        }

        /// <summary>
        /// Sets the win flag used by the reward setters, plays the win sound and decides whether an
        /// interstitial may follow.
        /// </summary>
        public void ShowMissionWin()
        {
            m_MissionWin = true;
            AudioManager.Instance.StopAll();
            AudioManager.Instance.Play(AudioManager.Instance.WinSound);
            WindowTitle.text = LocalizationManager.GetText("ResultScreenTitleWin");
            Captured.text = LocalizationManager.GetText("CapturedTitle");

            // Analytics and the interstitial logic are skipped while a tutorial is running.
            if (TutorialManager.Instance == null)
            {
                if (Mission.GameType == GameTypes.MultiPlayer && Mission.IsRevange)
                {
                    Analytics.TrackAnalytics(string.Format(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleWin), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypeRevege)));
                }
                else
                {
                    Analytics.TrackAnalytics(string.Format(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleWin), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE)), 
                                             Mission.GameType.ToString(), Mission.CurMissionIndex.ToString(), SelectMissionPath.RegionSelected.ToString());
                }
                // Interstitials are considered only after 15 single missions are open and only for
                // non-paying players.
                if(GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen >= 15)
                {
                    m_CanShowInterstitle = !GameSettings.Instance.Player.PlayerCharacter.IsPayment;

                    if (m_CanShowInterstitle)
                    {
                        // A stored 0 allows this win's interstitial and stores Random.Range(2, 5),
                        // which is 2, 3 or 4. Each later win with a positive value is suppressed
                        // and counts down. Example: a stored 3 suppresses three wins, and the
                        // fourth may show.
                        var showIntKeyt = PlayerPrefs.GetInt(m_SHOW_INTERSTITLE_KEY, 0);
                        if (showIntKeyt > 0)
                        {
                            m_CanShowInterstitle = false;
                            showIntKeyt--;
                        }
                        else
                        {
                            showIntKeyt = UnityEngine.Random.Range(2, 5);
                        }

                        PlayerPrefs.SetInt(m_SHOW_INTERSTITLE_KEY, showIntKeyt);
                    }
                }
                else
                {
                    m_CanShowInterstitle = false;
                }
            }
        }
        
	
        /// <summary>
        /// The loss caption is picked in order: all ships lost for faction 0, then timer expired,
        /// otherwise the player left the battle.
        /// </summary>
        public void ShowMissionLost()
        {
            m_MissionWin = false;
            AudioManager.Instance.StopAll();
            AudioManager.Instance.Play(AudioManager.Instance.LoseSound);
            if (SceneManager.Instance.factions[0].AliveUnitsCount <= 0)
            {
                Captured.text = LocalizationManager.GetText("LoseLostAllShipsTitle");
            }
            else if(UITimerInfo.TimerInfoInstance.LeftSeoconds <= 0)
            {
                Captured.text = LocalizationManager.GetText("LoseTimeIsUpTitle");
            }
            else
            {
                Captured.text = LocalizationManager.GetText("LoseLeaveTheBattle");
            }
            
            Flag.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.BlackFlag);
            WindowTitle.text = LocalizationManager.GetText("ResultScreenTitleLose");
            // No interstitial follows a loss, so Ok leaves immediately.
            m_CanShowInterstitle = false;

            if (TutorialManager.Instance == null)
            {
                if (Mission.GameType == GameTypes.MultiPlayer && Mission.IsRevange)
                {
                    Analytics.TrackAnalytics(string.Format(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleLost), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypeRevege)));
                }
                else
                {
                    Analytics.TrackAnalytics(string.Format(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleLost), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE)),
                                         Mission.GameType.ToString(), Mission.CurMissionIndex.ToString(), SelectMissionPath.RegionSelected.ToString());
                }
            }
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// The recording is discarded unless it was shared. Cached prefabs and audio are cleared
        /// before the unload so that those assets are no longer held when it runs.
        /// </summary>
        private void LoadIslandScene()
        {
            if (!m_ReplayOverview)
            {
                ReplayManager.Instance.DiscardRecordedVideo();
            }

            PrefabsLibrary.Instance.ClearLoadedAssets();
            AudioManager.Instance.StopAll();

            AudioManager.Instance.ClearLoadedAssets();

            m_UnloadAssetsAsyncOperation = Resources.UnloadUnusedAssets();

            // Raised only after the operation is stored, so Update never reads a missing
            // operation.
            m_UnloadingAssets = true;
        }
        #endregion

    }
}
