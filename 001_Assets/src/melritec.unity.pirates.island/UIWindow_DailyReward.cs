/*
 * Shows a drop-down window listing the monthly login reward days and lets the player claim today's
 * reward from the server. Init builds one grid element per reward day and marks each as current or
 * passed from the player's MonthlyLogin counter, then shows the window. The claim button sends a
 * request whose callback applies each returned reward to the local player data. A successful claim
 * shows the reward info panel, and Update closes everything on the next left mouse release. The
 * static CanShowDailyReward check reads the same MonthlyRewardDate that a successful claim
 * overwrites.
 */
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class UIWindow_DailyReward : DropDownWindow
    {
        //-----Static area begin------
        public static UIWindow_DailyReward Instance;

        /// <summary>
        /// Returns false on the first launch; otherwise compares the last claim time with the
        /// server time recorded at game start.
        /// </summary>
        public static bool CanShowDailyReward()
        {
            if (IslandManager.IsFirstLaunch)
                return false;
            // A reward is offered only when StartGameServerTime exceeds the stored date by more
            // than 86400000; after a claim the two are equal, so this returns false.
            return GameSettings.Instance.Player.PlayerCharacter.MonthlyRewardDate + 86400000L < IslandUIManager.Instance.StartGameServerTime;
        }
        //------Static area end------

        [Header("Buttons")]
        public UIButtonClick Button_Close;
        public UIButtonClick Button_TakeReward;

        private TweenScale InfoScaceDown;

        [Header("Texts")]
        public TMPro.TextMeshPro Text_Title;
        public UILabel Text_ButtonTakeReward;

        [Header("Other")]
        public UIGrid ItemsParent;
        public UIElement_DailyRewardItem ItemPrefab;

        public UIElement_DailyRewardItemTakeInfo TakeItemInfo;
        public GameObject ItemInfoBackgroundShadow;
        public GameObject ItemInfoLightFX;

        public override void Init()
        {
            Text_Title.text = LocalizationManager.GetText("DailyRewardTitle");
            Text_ButtonTakeReward.text = LocalizationManager.GetText("TakeRewardDailyReward");
            Button_Close.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(Close_OnMouseUpClick);
            Button_TakeReward.AddCallback(TakeReward_PessHandler);


            base.Init();
            m_Controller.OnScreenAppeared += m_Controller_OnScreenAppeared;

            // Day elements are numbered from 1, while MonthlyLogin is compared as a zero-based
            // index.
            for (int i = 0; i < DataTableMonthyReward.DaysCount(); i++)
            {
                var item = NGUITools.AddChild(ItemsParent.gameObject, ItemPrefab.gameObject);
                var uielement = item.GetComponent<UIElement_DailyRewardItem>();
                uielement.Init(i + 1);

                // With MonthlyLogin 2, days 1 and 2 are marked passed, day 3 is current and later
                // days keep the prefab's default look. If MonthlyLogin is at least DaysCount, no
                // day is current and m_CurrentDayIndex stays 0.
                if (GameSettings.Instance.Player.PlayerCharacter.MonthlyLogin == i) //if this is current day in monthly rewars
                {
                    uielement.SetCurrentDay();
                    m_CurrentDayIndex = i + 1;
                }
                else if (GameSettings.Instance.Player.PlayerCharacter.MonthlyLogin > i)
                {
                    uielement.SetPassedDay();
                }
            }

            Show();
        }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Set only after a successful claim; while true, the next left mouse release closes the
        /// reward display.
        /// </summary>
        private bool m_EffectShowed = false;
        private int m_CurrentDayIndex;
        void Update()
        {
            if (m_EffectShowed)
            {
                // Clears the flag first so the close sequence runs once per claim.
                if (Input.GetMouseButtonUp(0))
                {
                    m_EffectShowed = false;

                    ItemInfoLightFX.transform.gameObject.SetActive(false);
                    ItemInfoBackgroundShadow.transform.gameObject.SetActive(false);

                    TakeItemInfo.transform.parent.gameObject.GetComponent<TweenScale>().enabled = true;


                    Hide();
                }
            }
        }

        void Start()
        {
            // Keeps the reward info panel hidden until a claim succeeds.
            TakeItemInfo.transform.parent.gameObject.SetActive(false);

            InfoScaceDown = GetComponent<TweenScale>();
        }

        private void m_Controller_OnScreenAppeared(System.Object sender)
        {
        }

        void Close_OnMouseUpClick(object sender)
        {
            Hide();
        }

        void TakeReward_PessHandler(object sender)
        {
            // The result arrives asynchronously in GetMonthlyLoginReward_ReceivedHandler.
            GameSettings.Instance.Player.RequestGetMonthlyLoginReward(GetMonthlyLoginReward_ReceivedHandler);
        }

        void GetMonthlyLoginReward_ReceivedHandler(ISFSObject data)
        {
            // A response without the NextDayNotPassed key counts as success; with it, nothing is
            // applied and only an error is logged.
            if (!data.ContainsKey("NextDayNotPassed"))
            {
                ISFSArray sfsRewards = data.GetSFSArray("rewards");
                foreach (SFSObject sfsReward in sfsRewards)
                {
                    var rewardData = new DataTableMonthyReward.RewardData(sfsReward);

                    switch (rewardData.RType)
                    {
                        case DataTableMonthyReward.RewardTypes.Experiance:
                            // Levels up while the total experience after the reward reaches the
                            // next level's threshold, granting one skill point per level and
                            // stopping at MaxHeroLevel. If the hero is level 3 with 90 experience,
                            // receives 50, and GetHeroExpToLevel returns 120 for level 4 and 200
                            // for level 5, the hero reaches level 4 and ends with 140 experience.
                            while (GameSettings.Instance.Player.PlayerCharacter.level < PlayerTables.MaxHeroLevel &&
                                   GameSettings.Instance.Player.PlayerCharacter.experience + rewardData.Amount >= PlayerTables.GetHeroExpToLevel(GameSettings.Instance.Player.PlayerCharacter.level + 1)) //level up
                            {
                                GameSettings.Instance.Player.PlayerCharacter.level++;
                                GameSettings.Instance.Player.PlayerCharacter.skillPoints++;
                            }

                            GameSettings.Instance.Player.PlayerCharacter.experience += rewardData.Amount;
                            // Animates the bar from the value before the reward to the new total.
                            IslandUICharacterManager.Instance.SetExpAnim(GameSettings.Instance.Player.PlayerCharacter.experience - rewardData.Amount,
                                GameSettings.Instance.Player.PlayerCharacter.experience);
                            break;
                        case DataTableMonthyReward.RewardTypes.Item:
                            GameSettings.Instance.Player.PlayerInventory.AddItem((InventoryItemType)rewardData.RewardID);
                            break;
                        case DataTableMonthyReward.RewardTypes.Resource:
                            var resourceType = DataTableResources.GetResourceTypeByID(rewardData.RewardID);

                            // Resource types other than gold, rum and crystals add nothing, though
                            // the resource display is still refreshed.
                            switch (resourceType)
                            {
                                case ResourceTypes.Gold:
                                    GameSettings.Instance.Player.PlayerResources.Gold += rewardData.Amount;
                                    break;
                                case ResourceTypes.Rum:
                                    GameSettings.Instance.Player.PlayerResources.Rum += rewardData.Amount;
                                    break;
                                case ResourceTypes.Crystals:
                                    GameSettings.Instance.Player.PlayerResources.CrystalMoney += rewardData.Amount;
                                    break;
                            }
                            IslandUIManager.Instance.UpdateUIResourcesWithoutAnimation();
                            break;
                    }
                    // Called once for each reward, so the last call uses the last reward in the
                    // array.
                    TakeItemInfo.Init(rewardData.RType, rewardData.RewardID, rewardData.Amount);
                }

                TakeItemInfo.transform.parent.gameObject.SetActive(true);
                m_EffectShowed = true;
                // Storing the server start time locally makes CanShowDailyReward return false for
                // the rest of this session without another request.
                GameSettings.Instance.Player.PlayerCharacter.MonthlyRewardDate = IslandUIManager.Instance.StartGameServerTime;
            }
            else
            {
                Debug.LogError("NextDayNotPassed");
            }
        }
    }
}
