/*
 * Runs the monthly login reward tab. When the tab is selected, it creates one reward cell per day
 * listed in DataTableMonthyReward, marks days already taken, and marks the current day if a claim
 * is allowed; it destroys those cells again on unselect. Pressing the take button sends one server
 * request at a time. The reply handler groups the returned rewards by type, marks the claimed cell
 * as passed, stores the new claim time and count on the player character, and passes the groups to
 * ShowRewardWindow. ShowRewardWindow applies them to resources, inventory and experience and lists
 * them in the login reward window. m_CurrentDayIndex and m_Items, filled on select, let the reply
 * handler find the cell to mark.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

using UnityEngine;

using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.island;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.tabs.dailyLogin
{
    public class TabObjectMonthlyLogin : TabObject
    {
        public UILabel TitleLabel;
        public GameObject TabSelectObject, TabActionEffect, ContentRoot;

        [Header("Buttons")]
        public UIButtonClick Button_TakeReward;

        [Header("Texts")]
        public UILabel Text_ButtonTakeReward;

        [Header("Other")]
        public UIGrid ItemsParent;
        /// <summary>
        /// Cloned once per day under ItemsParent each time the tab is selected.
        /// </summary>
        public island.UIElement_DailyRewardItem ItemPrefab;
        public GameObject ItemInfoLightFX;
        public GameObject ButtonActiveEffect;

        /// <summary>
        /// 1-based number of the cell matching the player's MonthlyLogin count, set on select. It
        /// stays 0 when no cell matches, and then the reply handler marks no cell.
        /// </summary>
        int m_CurrentDayIndex = 0;
        /// <summary>
        /// Cells created by TabSelectHandler in day order, so index i holds day i + 1. They are
        /// destroyed and the list cleared on unselect.
        /// </summary>
        List<island.UIElement_DailyRewardItem> m_Items = new List<island.UIElement_DailyRewardItem>();

        bool m_TabIsShowing = false;
        /// <summary>
        /// Set when a reward request goes out and cleared when its reply arrives, so repeated
        /// presses in between send no second request.
        /// </summary>
        bool m_IsRequestSent;

#region GENERAL

        /// <summary>
        /// MonthlyRewardDate - date when user last time collect monthly reward
        /// </summary>
        public bool CanTakeReward()
        {
            // A claim is allowed once more than 86,400,000 ms (24 hours) separate the last claim
            // time from the server time taken at game start; JavaTimeStampToDateTime reads
            // MonthlyRewardDate as milliseconds. Right after a claim this is false, because the
            // reply handler stores that same start time as the claim date.
            return GameSettings.Instance.Player.PlayerCharacter.MonthlyRewardDate + 86400000 < IslandUIManager.Instance.StartGameServerTime;
        }

        void Awake()
        {
            TabSelectObject.SetActive(false);

            // Wired once for the component's lifetime; the handler itself blocks duplicate
            // requests.
            Button_TakeReward.AddCallback(TakeReward_PessHandler);

            TitleLabel.text = LocalizationManager.GetText("DailyRewardTitle");
            Text_ButtonTakeReward.text = LocalizationManager.GetText("TakeRewardDailyReward");

            // The header attention effect shows whether a claim is possible at load;
            // TabSelectHandler hides it again when the tab opens.
            if (CanTakeReward())
            {
                TabActionEffect.SetActive(true);
            }
            else
            {
                TabActionEffect.SetActive(false);
            }
        }

        public override void TabSelectHandler()
        {
            base.TabSelectHandler();

            // Reset so that an index left from an earlier opening cannot mark a cell when no day
            // matches this time.
            m_CurrentDayIndex = 0;

            if (CanTakeReward())
            {
                SetTakeButtonActive(true);
            }
            else
            {
                SetTakeButtonActive(false);
            }

            // When the last claim lies in an earlier month, the claim counter restarts at 0 and
            // the grid starts again from day 1. A larger year also counts, which covers month 1
            // following month 12.
            if (IsNewMonth(DateTime.Now, JavaTimeStampToDateTime(GameSettings.Instance.Player.PlayerCharacter.MonthlyRewardDate)))
            {
                GameSettings.Instance.Player.PlayerCharacter.MonthlyLogin = 0;
            }

            // Example: MonthlyLogin = 2 marks the cells for days 1 and 2 as passed and sets
            // m_CurrentDayIndex = 3. The day 3 cell is marked current only if a claim is allowed,
            // and later cells keep the state Init gives them.
            for (int i = 0; i < DataTableMonthyReward.DaysCount(); i++)
            {
                GameObject go = NGUITools.AddChild(ItemsParent.gameObject, ItemPrefab.gameObject);
                island.UIElement_DailyRewardItem _Item = go.GetComponent<island.UIElement_DailyRewardItem>();
                
                // Init receives the 1-based day number.
                _Item.Init(i + 1);

                if (GameSettings.Instance.Player.PlayerCharacter.MonthlyLogin == i)
                {

                    if (CanTakeReward())
                    {
                        _Item.SetCurrentDay();
                    }

                    // Recorded even when a claim is not yet allowed, so after a claim the reply
                    // handler knows which cell to mark.
                    m_CurrentDayIndex = i + 1;
                }
                else if (GameSettings.Instance.Player.PlayerCharacter.MonthlyLogin > i)
                {

                    _Item.SetPassedDay();
                }

                m_Items.Add(_Item);
            }

            // Lays out the freshly added children in the grid.
            ItemsParent.Reposition();

            TabActionEffect.SetActive(false);
            ContentRoot.SetActive(true);

            EnableTabEffect();

            m_TabIsShowing = true;
        }
        
        /// <summary>
        /// True when the current month number or year is larger than the last claim's; the same
        /// month and year give false.
        /// </summary>
        static bool IsNewMonth(DateTime now, DateTime lastTakeDate)
        {
            return now.Month > lastTakeDate.Month || now.Year > lastTakeDate.Year;
        }
        
        static System.DateTime JavaTimeStampToDateTime(long javaTimeStamp)
        {
            // Java timestamp is milliseconds past epoch
            System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // The epoch is in UTC, and the result is converted to local time so it can be compared
            // with DateTime.Now in the same zone.
            dtDateTime = dtDateTime.AddMilliseconds(javaTimeStamp).ToLocalTime();
            return dtDateTime;
        }
        
        public override void TabUnSelectHandler()
        {
            base.TabUnSelectHandler();

            // clear items
            for (int i = 0; i < m_Items.Count; i++)
            {
                // Cells are rebuilt on every select, so they are destroyed here to avoid
                // duplicates on the next opening.
                Destroy(m_Items[i].gameObject);
            }
            m_Items.Clear();

            m_TabIsShowing = false;
            
            ContentRoot.SetActive(false);

            DisableTabEffect();
        }

        void EnableTabEffect()
        {
            TweenAlpha tween = TabSelectObject.GetComponent<TweenAlpha>();

            // The tween is added on first use and reused afterwards.
            if (tween == null)
            {
                tween = TabSelectObject.AddComponent<TweenAlpha>();
            }

            TabSelectObject.SetActive(true);

            // Fades the selection highlight in over 0.2 seconds; DisableTabEffect plays the same
            // tween backwards.
            tween.from = 0f;
            tween.to = 1f;
            tween.duration = 0.2f;
            tween.PlayForward();
        }

        void DisableTabEffect()
        {
            TweenAlpha tween = TabSelectObject.GetComponent<TweenAlpha>();
            // Expects EnableTabEffect to have added the tween on an earlier select.
            tween.PlayReverse();
        }

        public override bool IsActionAvailable()
        {
            return CanTakeReward();
        }
        
        void SetTakeButtonActive(bool state)
        {
            ButtonActiveEffect.SetActive(state);
            // Called with the result of CanTakeReward on select, and with false after a reward
            // reply is handled.
            Button_TakeReward.enabled = state;
        }

#endregion

#region PRESS_HANDLING

        // --- Get reward packet received
        void GetMonthlyLoginReward_ReceivedHandler(ISFSObject data)
        {
            // Cleared first, so a further press can send a new request whichever branch the reply
            // takes.
            m_IsRequestSent = false;

            // A reply carrying the NextDayNotPassed key is only logged; nothing on the client
            // changes.
            if (!data.ContainsKey("NextDayNotPassed"))
            {
                ISFSArray serverRewards = data.GetSFSArray("rewards");

                Dictionary<string, List<LoginRewardData>> rewards = new Dictionary<string, List<LoginRewardData>>();
                // loop throwgh all rewards and add them to the dictionary
                // it need to call functions once by type, otherwise if will update ui few times in case of one login day give few rewards of the same type
                foreach (SFSObject reward in serverRewards)
                {
                    int ID = reward.GetInt("rewardID");
                    int amount = reward.GetInt("amount");
                    string type = reward.GetUtfString("rewardType");

                    List<LoginRewardData> rewardData = null;

                    if (rewards.ContainsKey(type))
                    {
                        rewardData = rewards[type];
                    }
                    else
                    {
                        rewardData = new List<LoginRewardData>();
                        rewards.Add(type, rewardData);
                    }

                    rewardData.Add(new LoginRewardData(ID, amount));
                }
                
                // The bounds check skips marking when no cell matched the claim count on select.
                if (m_CurrentDayIndex > 0 && m_CurrentDayIndex <= m_Items.Count)
                    m_Items[m_CurrentDayIndex - 1].SetPassedDay(); // m_CurrentDayIndex - 1 because of this is an index in the array (ex. if it was the first collect - will be claculated 1-1 = 0  )
                GameSettings.Instance.Player.PlayerCharacter.MonthlyRewardDate = (long)IslandUIManager.Instance.StartGameServerTime;
                // takeCount from the reply replaces the local counter, so the next opening of the
                // tab places the current-day marker on the following cell.
                GameSettings.Instance.Player.PlayerCharacter.MonthlyLogin = data.GetInt("takeCount");
                
                SetTakeButtonActive(false);
                
                ShowRewardWindow(rewards);
            }
            else
            {
                Debug.LogError("NextDayNotPassed");
            }
        }
        
        void ShowRewardWindow(Dictionary<string, List<LoginRewardData>> rewards)
        {
            BaseWindow window = IslandWindowsManager.Instance.ShowLoginRewardWindow();
            UILoginRewardWindow loginRewardWindow = window.GetComponent<UILoginRewardWindow>();
            
            // loop throw all rewards and add it to the data
            // we need to include items in the same type count - that's why we check if rewards with such id is exist, and increase they amount
            foreach (var key in rewards.Keys)
            {
                switch (key)
                {
                    case "Resource":

                        var resourceData = rewards[key];
                        Dictionary<int, int> resourcesDic = new Dictionary<int, int>();

                        // Example: two Resource entries with ID 5 and amounts 100 and 50 become
                        // one entry, 5 → 150. The window then lists one line, and the totals
                        // change once per ID.
                        foreach (var data in resourceData)
                        {
                            if (resourcesDic.ContainsKey(data.RewardID))
                            {
                                resourcesDic[data.RewardID] += data.Amount;
                            }
                            else
                            {
                                resourcesDic.Add(data.RewardID, data.Amount);
                            }
                        }

                        foreach (var iD in resourcesDic.Keys)
                        {
                            switch (DataTableResources.GetResourceTypeByID(iD))
                            {
                                case ResourceTypes.Gold:
                                    // Gold and Rum are capped at the player's maximum storage, and
                                    // crystals are added without a cap. Any other resource type is
                                    // still listed in the window but added to no total.
                                    GameSettings.Instance.Player.PlayerResources.Gold = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Gold + resourcesDic[iD],
                                        GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
                                    break;

                                case ResourceTypes.Rum:
                                    GameSettings.Instance.Player.PlayerResources.Rum = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Rum + resourcesDic[iD],
                                        GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum);
                                    break;

                                case ResourceTypes.Crystals:
                                    GameSettings.Instance.Player.PlayerResources.CrystalMoney += resourcesDic[iD];
                                    break;
                            }

                            loginRewardWindow.AddReward(key, iD, resourcesDic[iD]);
                            
                            // Refreshes the resource display once per resource ID, without the
                            // count-up animation.
                            IslandUIManager.Instance.UpdateUIResourcesWithoutAnimation();
                        }

                        break;

                    case "Item":
                    case "RndItem":

                        var itemData = rewards[key];
                        
                        foreach (var data in itemData)
                        {
                            // Item and random item rewards are not merged: each entry is added to
                            // the inventory and listed on its own.
                            GameSettings.Instance.Player.PlayerInventory.AddItem(data.RewardID, data.Amount);
                            
                            loginRewardWindow.AddReward(key, data.RewardID, data.Amount);                                
                        }

                        break;
                    case "Experiance":
                        var experiance = 0;
                        var expData = rewards[key];
                        
                        foreach (var data in expData)
                        {
                            experiance += data.Amount;
                            loginRewardWindow.AddReward(key, data.RewardID, data.Amount);                                
                        }

                        // All experience entries are summed, and the new total is capped at
                        // PlayerTables.MaxHeroExp. Example: 900 plus rewards of 150 and 50 gives
                        // 1100. If the table maps that to level 5 while the hero is level 3, the
                        // level becomes 5 and 2 skill points are added, one per level gained.
                        int curHeroExp = Mathf.Min((GameSettings.Instance.Player.PlayerCharacter.experience + experiance), PlayerTables.MaxHeroExp);

                        int curLevel = GameSettings.Instance.Player.PlayerCharacter.level;
                        int newLevel = PlayerTables.GetHeroLevelByExp(curHeroExp);

                        if (newLevel > curLevel)
                        {
                            GameSettings.Instance.Player.PlayerCharacter.level = newLevel;
                            GameSettings.Instance.Player.PlayerCharacter.skillPoints += (newLevel - curLevel);
                        }

                        // Started before experience is overwritten, so the animation runs from the
                        // old value to the new one.
                        IslandUICharacterManager.Instance.SetExpAnim(GameSettings.Instance.Player.PlayerCharacter.experience, curHeroExp);
                        GameSettings.Instance.Player.PlayerCharacter.experience = curHeroExp;
                        break;

                    // Other reward types are neither applied nor listed in the window.
                    default:
                        break;
                }
            }
            
            // Shown only after every reward group has been applied and added.
            loginRewardWindow.Show();
        }
        
        void TakeReward_PessHandler(object sender)
        {
            if (!m_IsRequestSent)
            {
                // The reply arrives in GetMonthlyLoginReward_ReceivedHandler.
                GameSettings.Instance.Player.RequestGetMonthlyLoginReward(GetMonthlyLoginReward_ReceivedHandler);
                m_IsRequestSent = true;
            }
        }
#endregion
    }
}
