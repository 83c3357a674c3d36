/*
 * Runs the daily-reward window: a map of numbered days joined by a drawn path, and a fortune wheel
 * the player swipes for a prize. Init fills in the localized labels and the wheel segment amounts.
 * It also marks past days visited without animation, based on the player's visit count, and then
 * shows the window. When the screen appears, today's day is animated along the path, and that
 * unlocks the wheel. A spin response handler applies the prize to resources or inventory, stores
 * what the reward animation should show in private fields, and stops the wheel;
 * WheelStoppedHandler later reads those fields to play the animation and sound, then allows
 * another free spin or offers a paid one.
 */
using Facebook.Unity;
using melritec.unity.analytics;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.wheelOgFortune;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    /// <summary>
    /// Inspector-set data for one wheel slot; Init picks the amount label text from RewardType.
    /// </summary>
    [Serializable]
    public class WheelSegment
    {
        public UILabel RewardAmount;
        public UISprite RewardIcon;
        public WheelOfFortuneController.RewardTypes RewardType;
    }

    public class DailyRewardManager : DropDownWindow
    {
        #region  Public Properties
        /// <summary>
        /// Assigned in Awake, so whichever instance awoke last is the one stored here.
        /// </summary>
        public static DailyRewardManager Instance;
        public UIButtonClick Close;
        public UIButtonClick RotateMore;
        public UILabel TitleLabel;
        public UILabel SmallTitleLabel;
        public UILabel SwipeToSpinLabel;
        public UILabel RotateMoreLabel;
        public UILabel RewardAnimationLabel;
        public UISprite RewardAnimationSprite;
        public ScrollMapDailyReward Map;
        public UIAtlas IconAtlas;
        public UIAtlas ItemsAltas;
        public GameObject RewardAnimationController;
        public WheelSegment[] WheelSegments;
        /// <summary>
        /// Indexed from zero, where the index is the visit count minus one; Init also reads indices
        /// 6, 13 and 20 for the weekly bonuses.
        /// </summary>
        public BaseDailyRewardDay[] Days;
        public DrawPath Path;
        #endregion

        #region Private Fields
        private WheelOfFortuneController m_WheelController;
        private DailyRewardAnimationController m_AnimationController;
        /// <summary>
        /// Crystal price of one extra spin, shown in the confirm prompt and compared against the
        /// balance in CanRotateMore.
        /// </summary>
        private int m_RotateMoreCrystalCost = 5;
        private CurrencyType m_CurrentCurency;
        /// <summary>
        /// Zero-based index of today in Days, equal to visitAmount minus one, so a third visit
        /// gives 2.
        /// </summary>
        private int m_TargetDay = 0;
        /// <summary>
        /// Selects the sound WheelStoppedHandler plays: 1 for gold, 2 for rum, 3 for items; any
        /// other value plays none.
        /// </summary>
        private int m_soundIndex;
        private int m_RewardAmount;
        /// <summary>
        /// This field and the four below are filled by RotateFortuneWheelHandler before the wheel
        /// is stopped, and read by WheelStoppedHandler; they carry the prize between the two calls.
        /// </summary>
        private UIAtlas m_RewardSpriteAtlas;
        private Vector2 m_RewardAnimationSpriteDimensions = Vector2.zero;
        private string m_RewardAnimationAmount;
        private string m_RewardAnimationSprite;
        private WheelOfFortuneController.RewardTypes m_RewardType;
        #endregion
        #region MonoBehaviour Callbacks
        void Awake()
        {
            Instance = this;
        }
        #endregion
        #region Initialization
        void Start()
        {
            // Both controllers must sit on this same GameObject; the wheel stop event is wired
            // once here, while button handlers are added in Init.
            m_WheelController = GetComponent<WheelOfFortuneController>();
            m_AnimationController = GetComponent<DailyRewardAnimationController>();
            m_WheelController.FortuneWheel.OnWheelStopped += WheelStoppedHandler;
        }

        public override void Init()
        {
            RotateMore.OnMouseUpClick += RotateMoreHandler;
            Close.OnMouseUpClick += Close_OnMouseUpClick;
            TitleLabel.text = LocalizationManager.GetText("DailyRewardTitle");
            SmallTitleLabel.text = LocalizationManager.GetText("DailyRewardSmallTitle");
            SwipeToSpinLabel.text = LocalizationManager.GetText("DailyRewardSwipeToSpin");
            RotateMoreLabel.text = LocalizationManager.GetText("DailyRewardOnceMoreRotate");
            // Day labels are numbered from 1 for display, while the indices stay zero-based.
            for (int i = 0; i < Days.Length; i++)
            {
                Days[i].DayLabel.text = (i + 1) + " " + LocalizationManager.GetText("DailyRewardDay");
            }
            base.Init();
            int i1 = 0;
            // Item slots show a generic localized word and crystal slots the fixed amount from
            // GetRewardAmount. Any other type, such as gold or rum, shows that amount times the
            // port level, e.g. 100 at level 3 shows 300.
            foreach (WheelSegment wheelSegment in WheelSegments)
            {
                if (wheelSegment.RewardType == WheelOfFortuneController.RewardTypes.ItemA || wheelSegment.RewardType == WheelOfFortuneController.RewardTypes.ItemB)
                {
                    wheelSegment.RewardAmount.text = LocalizationManager.GetText("DailyRewardItem");
                }
                else
                {
                    if (wheelSegment.RewardType == WheelOfFortuneController.RewardTypes.CrystalsA || wheelSegment.RewardType == WheelOfFortuneController.RewardTypes.CrystalsB)
                    {
                        wheelSegment.RewardAmount.text = WheelOfFortuneController.GetRewardAmount((int)wheelSegment.RewardType).ToString();
                    }
                    else
                    {
                        wheelSegment.RewardAmount.text = (WheelOfFortuneController.GetRewardAmount((int)wheelSegment.RewardType) * Port.Instance.CurLevel).ToString();
                    }
                }
                i1++;
            }
            // The current day is handled only once the window has finished appearing.
            m_Controller.OnScreenAppeared += m_Controller_OnScreenAppeared;

            // E.g. visitAmount 3 gives target 2; SetDaysVisited then marks days 0 and 1 without
            // animation and leaves the path on segment 1, so only today is animated later.
            m_TargetDay = GameSettings.Instance.Player.PlayerCharacter.visitAmount - 1;
            SetDaysVisited(m_TargetDay);
            // Indices 6, 13 and 20 (days 7, 14, 21) carry an extra bonus. It is shown while that
            // day is today or still ahead, and hidden once passed; e.g. target 10 hides the day 7
            // bonus but keeps days 14 and 21.
            if (m_TargetDay <= 6)
                Days[6].SetAdditionalData(WheelOfFortuneController.GetAdditionalAmount(0));
            else
                Days[6].HideAdditionalRewardAnimationController();
            if (m_TargetDay <= 13)
                Days[13].SetAdditionalData(WheelOfFortuneController.GetAdditionalAmount(1));
            else
                Days[13].HideAdditionalRewardAnimationController();
            if (m_TargetDay <= 20)
                Days[20].SetAdditionalData(WheelOfFortuneController.GetAdditionalAmount(2));
            else
                Days[20].HideAdditionalRewardAnimationController();
            Show();
        }

        private void m_Controller_OnScreenAppeared(object sender)
        {
            // From index 5 on, the map scrolls to today and this method does not mark the day
            // itself; for earlier days the day is marked at once.
            if (m_TargetDay >= 5)
                Map.SmoothFocusOnDay(Days[m_TargetDay].transform.position);
            else
                SetCurrentDayVisited();
        }

        public void SetCurrentDayVisited()
        {
            SetCurrentDayVisited(m_TargetDay);
        }

        /// <summary>
        /// Out-of-range indices do nothing. Day 0 has no preceding segment, so it is marked
        /// directly. Any other day parks the path on the segment before it and lets Path.Next
        /// advance, marking the day and unlocking the wheel in the callback passed to Path.Next.
        /// </summary>
        private void SetCurrentDayVisited(int targetDayIndex)
        {
            if (targetDayIndex < 0 || targetDayIndex > Days.Length - 1)
                return;

            if (targetDayIndex == 0)
            {
                Days[targetDayIndex].SetDayVisited();
                DayVisitedEndHandler();
                Path.Segment = targetDayIndex;
            }
            else
            {
                Path.Segment = targetDayIndex - 1;
                Path.Next(() => 
                {
                    Days[targetDayIndex].SetDayVisited();
                    DayVisitedEndHandler();
                });
            }
        }

        /// <summary>
        /// Marks every day before targetDayIndex visited without animation and parks the path on
        /// the segment ending at the previous day. For index 0 nothing is marked and Segment
        /// becomes -1; the index-1 branch marks day 0, as the loop would.
        /// </summary>
        private void SetDaysVisited(int targetDayIndex)
        {
            if (targetDayIndex < 0 || targetDayIndex > Days.Length - 1)
                return;

            if (targetDayIndex == 1)
            {
                Days[targetDayIndex - 1].SetDayVisitedWithoutAnimation();
            }
            else
            {
                for (int i = 0; i < targetDayIndex; i++)
                    Days[i].SetDayVisitedWithoutAnimation();
            }
            Path.Segment = targetDayIndex - 1;
        }

        /// <summary>
        /// Wheel dragging is unlocked only after today's day is marked, so spinning waits for the
        /// day animation.
        /// </summary>
        private void DayVisitedEndHandler()
        {
            m_WheelController.CanDrag = true;
        }

        /// <summary>
        /// Runs on the wheel's OnWheelStopped event. Drag is locked first, so the wheel stays still
        /// until one of the branches at the end re-enables it. The Close collider is switched on
        /// here, so closing becomes possible once a spin ends.
        /// </summary>
        private void WheelStoppedHandler()
        {
            m_WheelController.CanDrag = false;
            PlaySpinAnimation(false);
            Close.GetComponent<Collider>().enabled = true;
            RewardAnimationLabel.text = m_RewardAnimationAmount;
            // The atlas is swapped only when it differs: gold, rum and crystals use IconAtlas,
            // items use ItemsAltas.
            if (RewardAnimationSprite.atlas != m_RewardSpriteAtlas) RewardAnimationSprite.atlas = m_RewardSpriteAtlas;
            RewardAnimationSprite.spriteName = m_RewardAnimationSprite;
            RewardAnimationSprite.SetDimensions((int)m_RewardAnimationSpriteDimensions.x, (int)m_RewardAnimationSpriteDimensions.y);
            RewardAnimationController.GetComponent<Animation>().Play();

            switch (m_soundIndex)
            {
                case 1:
                    AudioManager.Instance.Play(AudioManager.Instance.BuildingCollectGoldSound);
                    break;
                case 2:
                    AudioManager.Instance.Play(AudioManager.Instance.BuildingCollectRumSound);
                    break;
                case 3:
                    AudioManager.Instance.Play(AudioManager.Instance.CrystallsAndItemsReceived);
                    break;
            }

            Days[m_TargetDay].PlayAdditionalRewardAnimation();

            // Free spins are re-checked with the updated counters. If any remain, the wheel
            // unlocks at once; otherwise the paid-spin button appears only when the balance covers
            // m_RotateMoreCrystalCost.
            if (CanShowDailyReward())
                CanRotate();
            else if(CanRotateMore())
                RotateMore.gameObject.SetActive(true);
        }
        #endregion

        /// <summary>
        /// Starts or stops the arrow and wheel-item animations together: true when a spin is
        /// allowed, false after a stop.
        /// </summary>
        public void PlaySpinAnimation(bool state)
        {
            m_AnimationController.PlayArrowsAnimation(state);
            m_AnimationController.PlayWheelItemsAnimation(state);
        }

        #region Event Handlers
        /// <summary>
        /// Asks the player to confirm spending m_RotateMoreCrystalCost crystals; the cost also
        /// labels the action button, whose icon is shown on the window just opened. This window's
        /// local z is then set to 250, keeping x and y.
        /// </summary>
        private void RotateMoreHandler(object sender)
        {
            IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("CrystalTitle"), string.Format(LocalizationManager.GetText("WantToBuy"), m_RotateMoreCrystalCost), m_RotateMoreCrystalCost.ToString(), ConfirmWndOk, ConfirnWndCancel);
            (IslandWindowsManager.Instance.GetWindowOnTop() as InformationWindowOkClose).ActionButtonIcon.gameObject.SetActive(true);
            transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y,250);
        }

        /// <summary>
        /// Unlocks the wheel without deducting crystals here; the balance is replaced from the
        /// "crystals" value of the next spin response. m_CurrentCurency records that this spin is
        /// paid.
        /// </summary>
        private void ConfirmWndOk(object sender)
        {
            CanRotate();
            RotateMore.gameObject.SetActive(false);
            m_CurrentCurency = CurrencyType.Crystals;
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        private void ConfirnWndCancel(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Shared by the free-spin branch after a stop and by the paid-spin confirmation.
        /// </summary>
        private void CanRotate()
        {
            m_WheelController.CanDrag = true;
            PlaySpinAnimation(true);
        }

        void Close_OnMouseUpClick(object sender)
        {
            Hide();
        }
        #endregion
        #region Server Communication
        private bool CanRotateMore()
        {
            return GameSettings.Instance.Player.PlayerResources.CrystalMoney >= m_RotateMoreCrystalCost;
        }

        /// <summary>
        /// Integer formula: visits minus rewards taken, plus one extra per full 7 visits, must be
        /// positive. E.g. visitAmount 7 with 7 taken gives 0 + 1 = 1, true; visitAmount 8 with 9
        /// taken gives -1 + 1 = 0, false. On first launch it is always false.
        /// </summary>
        public static bool CanShowDailyReward()
        {
            if (IslandManager.IsFirstLaunch) return false;
            return (GameSettings.Instance.Player.PlayerCharacter.visitAmount - GameSettings.Instance.Player.PlayerCharacter.dailyRewardTaken + (GameSettings.Instance.Player.PlayerCharacter.visitAmount / 7)) > 0; 
        }

        /// <summary>
        /// Weighted random pick among inventory types 0 to 75 whose ItemClass is None. It sums
        /// their DropChance, draws in [0, sum), then walks the same items adding chances until the
        /// running total exceeds the draw. E.g. chances 10 and 30 sum to 40; a draw of 25 skips the
        /// first and returns the second. Returns null when no candidate has a positive chance.
        /// </summary>
        private InventoryItem GetRandomInventoryItem()
        {
            int percentageSum = 0;
            for (int i = 0; i < 76; i++)
            {
                InventoryItem item = GameSettings.Instance.Player.PlayerInventory.GetInventoryItem((InventoryItemType)i);
                if (item.ItemClass == InventoryItemClass.None) percentageSum += item.DropChance;
            }
            int currentIndex = UnityEngine.Random.Range(0, percentageSum);
            int val = 0;
            for (int i = 0; i < 76; i++)
            {
                InventoryItem item = GameSettings.Instance.Player.PlayerInventory.GetInventoryItem((InventoryItemType)i);
                if (item.ItemClass == InventoryItemClass.None)
                {
                    val += item.DropChance;
                    if (currentIndex < val) return item;
                }
            }
            return null;
        }

        public void SendRoationWheelRequest()
        {
        }

        /// <summary>
        /// Handles a spin response. Without "NoResources", the prize is applied locally, the
        /// animation fields are set, and the wheel is stopped on the prize type. With it, the wheel
        /// is stopped on GoldA and no resources or animation fields change.
        /// </summary>
        private void RotateFortuneWheelHandler(SFSObject data)
        {
            if (!data.ContainsKey("NoResources"))
            {
                if (data.ContainsKey("rewardTaken"))
                    GameSettings.Instance.Player.PlayerCharacter.dailyRewardTaken = data.GetInt("rewardTaken");
                m_RewardAmount = data.GetInt("rewardAmount");
                // Enum.Parse throws ArgumentException if the received string is not a member name.
                CurrencyType rewardCurrencyType = (CurrencyType)Enum.Parse(typeof(CurrencyType), data.GetUtfString("currencyType"));
                m_RewardType = (WheelOfFortuneController.RewardTypes)Enum.Parse(typeof(WheelOfFortuneController.RewardTypes), data.GetUtfString("rewardType"));
                switch (m_RewardType)
                {
                    case WheelOfFortuneController.RewardTypes.GoldA:
                    case WheelOfFortuneController.RewardTypes.GoldB:
                        // Gold and rum are clamped to the player's maximum after adding; crystals
                        // below are added without a cap.
                        GameSettings.Instance.Player.PlayerResources.Gold += m_RewardAmount;
                        if (GameSettings.Instance.Player.PlayerResources.Gold > GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold)
                            GameSettings.Instance.Player.PlayerResources.Gold = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold;
                        if (m_RewardSpriteAtlas != IconAtlas) m_RewardSpriteAtlas = IconAtlas;
                        m_RewardAnimationSprite = Utils.GetResourceSpriteName(ResourceTypes.Gold);
                        m_RewardAnimationSpriteDimensions = new Vector2(98, 100);
                        m_RewardAnimationAmount = m_RewardAmount.ToString();
                        m_soundIndex = 1;
                        Analytics.TrackCurrencyAccrualAnalytics(m_RewardAmount, "gold", Analytics.AccuralTypes.Earned);
                        break;
                    case WheelOfFortuneController.RewardTypes.RumA:
                    case WheelOfFortuneController.RewardTypes.RumB:
                        GameSettings.Instance.Player.PlayerResources.Rum += m_RewardAmount;
                        if(GameSettings.Instance.Player.PlayerResources.Rum > GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum)
                            GameSettings.Instance.Player.PlayerResources.Rum = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;
                        if (m_RewardSpriteAtlas != IconAtlas) m_RewardSpriteAtlas = IconAtlas;
                        m_RewardAnimationSprite = Utils.GetResourceSpriteName(ResourceTypes.Rum);
                        m_RewardAnimationSpriteDimensions = new Vector2(70 , 100);
                        m_RewardAnimationAmount = m_RewardAmount.ToString();
                        m_soundIndex = 2;
                        Analytics.TrackCurrencyAccrualAnalytics(m_RewardAmount, "rum", Analytics.AccuralTypes.Earned);
                        break;
                    case WheelOfFortuneController.RewardTypes.CrystalsA:
                    case WheelOfFortuneController.RewardTypes.CrystalsB:
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney += m_RewardAmount;
                        if (m_RewardSpriteAtlas != IconAtlas) m_RewardSpriteAtlas = IconAtlas;
                        m_RewardAnimationSprite = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                        m_RewardAnimationSpriteDimensions = new Vector2(80, 100);
                        m_RewardAnimationAmount = m_RewardAmount.ToString();
                        Analytics.TrackCurrencyAccrualAnalytics(m_RewardAmount, "crystals", Analytics.AccuralTypes.Earned);
                        break;
                    case WheelOfFortuneController.RewardTypes.ItemA:
                    case WheelOfFortuneController.RewardTypes.ItemB:
                        // Items take their type from "resType"; the type name serves as both
                        // sprite name and localization key, and the amount label shows the
                        // localized item name instead of a number.
                        InventoryItemType type = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), data.GetUtfString("resType"));
                        GameSettings.Instance.Player.PlayerInventory.AddItem(type);
                        if (m_RewardSpriteAtlas != ItemsAltas) m_RewardSpriteAtlas = ItemsAltas;
                        m_RewardAnimationSpriteDimensions = new Vector2(100, 100);
                        m_RewardAnimationSprite = type.ToString();
                        m_soundIndex = 3;
                        m_RewardAnimationAmount = LocalizationManager.GetText(type.ToString());
                        break;
                }
                // When present, the received crystal balance overrides the local one, after any
                // crystal prize was added above. startCrystals is the local balance minus the
                // received one, e.g. 20 local and 15 received gives 5. For crystal-paid spins,
                // both values go to the UseCrystals event.
                if (data.ContainsKey("crystals"))
                {
                    int startCrystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney - data.GetInt("crystals");
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                    if(rewardCurrencyType == CurrencyType.Free)
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.DailyBonusSpinFree));

                    if (rewardCurrencyType == CurrencyType.Crystals)
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.SpinAgainDailyReward), startCrystals.ToString(), GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                }
                // The resource UI is refreshed before the wheel is told to stop; the stored
                // animation fields are read later by WheelStoppedHandler.
                IslandUIManager.Instance.UpdateUIResources();
                m_WheelController.StopRotating(m_RewardType);
            }
            else
            {
                m_WheelController.StopRotating(WheelOfFortuneController.RewardTypes.GoldA);
            }
        }

        #endregion
    }
}
