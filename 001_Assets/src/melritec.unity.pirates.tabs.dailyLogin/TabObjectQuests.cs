/*
 * Runs the quests tab. On select it asks the player's quest controller for up to three quests and
 * stacks a UIQuestItem row for each; on unselect it destroys the rows. Claiming a row's reward
 * calls the controller with RewardReceived as the callback, which fetches the next quest, plays a
 * reward pop-up and starts the removal. Update then drives two phases of m_TOTAL_TIME each. First
 * the claimed row slides right, the next quest's row is appended and the claimed row is destroyed;
 * then every row below the freed slot slides up one row height. Row input stays off from the claim
 * press until the slide-up ends, and m_Atlas is set by ItemRewardSpriteData before each row is
 * displayed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using melritec.unity.pirates.ui.island;
using static melritec.unity.pirates.quests.QuestsData;
using melritec.unity.pirates.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.tabs.dailyLogin
{
    public class TabObjectQuests : TabObject
    {
        /// <summary>
        /// Length in seconds of each of the two animation phases.
        /// </summary>
        const float m_TOTAL_TIME = 0.5f;
        /// <summary>
        /// Vertical spacing between rows: row n is created at y = -n * 310, and the slide-up phase
        /// moves rows by this amount.
        /// </summary>
        const float m_ITEM_HEIGHT = 310;
        /// <summary>
        /// Distance the claimed row travels to the right before it is destroyed.
        /// </summary>
        const float m_ITEM_WIDTH = 1600;

        /// <summary>
        /// Quest fetched by RewardReceived to fill the freed slot. When it is null, no new row is
        /// added.
        /// </summary>
        iQuestIem m_NextItem = null;

        /// <summary>
        /// Never both true: the removal phase hands over to the replacing phase in Update.
        /// </summary>
        bool m_IsRemoving = false;
        bool m_IsReplacing = false;

        float m_CurTime = 0f;
        /// <summary>
        /// Index in m_ItemList of the row being removed. During the replacing phase it is also the
        /// first index whose row moves up.
        /// </summary>
        int m_RemovingItemIndex = -1;
        /// <summary>
        /// Counter over RewardPositions, advanced by each reward animation.
        /// </summary>
        int m_CurRewardPosIndex = 0;

        /// <summary>
        /// Atlas for the row about to be displayed, set by ItemRewardSpriteData: ResourceAtlas for
        /// resources and experience, ItemAtlas for items.
        /// </summary>
        UIAtlas m_Atlas;

        Vector3 m_StartPos = Vector3.zero;
        /// <summary>
        /// End of the slide-out: the start position shifted right by m_ITEM_WIDTH.
        /// </summary>
        Vector3 m_DestPort = Vector3.zero;

        /// <summary>
        /// Row whose claim is in progress; read when the controller's callback arrives and when
        /// placing the reward animation.
        /// </summary>
        UIQuestItem m_CurUIQuestItem;

        /// <summary>
        /// Rows from top to bottom; a row's index at creation fixes its y position.
        /// </summary>
        List<UIQuestItem> m_ItemList = new List<UIQuestItem>();
        
        public GameObject TabSelectObject, TabActionEffect, ContentRoot;
        
        public UILabel TitleLabel;
        public UIQuestItem ItemPrefab;

        public GameObject Parent;

        public UIScrollView ScrollPanel;

        public UIAtlas ResourceAtlas;
        public UIAtlas ItemAtlas;

        public AchivementItemRewardAnimationController RewardAnimation;
        public Transform[] RewardPositions;

        // --- Replace anim
        Vector3[] m_ReplacingStartPos;
        /// <summary>
        /// Per-row positions for the slide-up phase: entry z belongs to list index
        /// m_RemovingItemIndex + z.
        /// </summary>
        Vector3[] m_ReplacingDestPos;
#region GENERAL

        void Awake()
        {
            TitleLabel.text = LocalizationManager.GetText("QuestTitle");
            
            TabSelectObject.SetActive(false);
            
            // The header attention effect shows while the quest controller counts at least one
            // completed quest.
            if (IsClaimRewardAvailable())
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

            m_IsRemoving = false;
            m_IsReplacing = false;

            m_CurTime = 0f;
            m_CurRewardPosIndex = 0;
            m_RemovingItemIndex = -1;

            // show first 3 items
            GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.ResetIndex();

            // FindNext(true) is called three times after ResetIndex. Each null result leaves that
            // slot out, so fewer rows appear when fewer quests are returned.
            for (int i = 0; i < 3; i++)
            {
                iQuestIem item = GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.FindNext(true);

                if (item != null)
                {
                    // Must run before Display, because it sets m_Atlas, which Display takes as its
                    // last argument.
                    var rewardSpriteData = ItemRewardSpriteData(item.RClass, item.RType);

                    var questItem = CreateItem();

                    questItem.Display(item.ID,
                                      item.QuestDescription(),
                                      item.RewardAmount,
                                      rewardSpriteData.Key, rewardSpriteData.Value,
                                      item.QuestProgress(),
                                      item.IsComplete, m_Atlas);

                    // Unfinished quests that also implement iProgressWithTime get an extra
                    // progress update from their GetTimeProgress pair.
                    if (!item.IsComplete)
                    {
                        if(item as iProgressWithTime != null)
                        {
                            iProgressWithTime itemWithProg = item as iProgressWithTime;

                            KeyValuePair<int, int> timeProgress = itemWithProg.GetTimeProgress();

                            questItem.UpdateDynamicProgress(timeProgress.Key, timeProgress.Value);
                        }
                    }
                }
            }

            TabActionEffect.SetActive(false);
            ContentRoot.SetActive(true);

            EnableTabEffect();
        }

        public override void TabUnSelectHandler()
        {
            base.TabUnSelectHandler();

            ContentRoot.SetActive(false);

            // Rows are rebuilt on every select, so all of them are destroyed here.
            for (int i = 0; i < m_ItemList.Count; i++)
            {
                Destroy(m_ItemList[i].gameObject);
            }

            m_ItemList.Clear();

            DisableTabEffect();
        }

        void EnableTabEffect()
        {
            TweenAlpha tween = TabSelectObject.GetComponent<TweenAlpha>();

            if (tween == null)
            {
                tween = TabSelectObject.AddComponent<TweenAlpha>();
            }

            TabSelectObject.SetActive(true);

            tween.from = 0f;
            tween.to = 1f;
            tween.duration = 0.2f;
            tween.PlayForward();
        }

        void DisableTabEffect()
        {
            TweenAlpha tween = TabSelectObject.GetComponent<TweenAlpha>();
            tween.PlayReverse();
        }

        // check if any quest has been completed
        bool IsClaimRewardAvailable()
        {
            return GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.NotifyCompleteQuestsCount > 0;
        }

        public override bool IsActionAvailable()
        {
            return IsClaimRewardAvailable();
        }
#endregion

        void RewardReceived()
        {
            // Fetched before the removal starts, so Update can append its row once the slide-out
            // ends.
            m_NextItem = GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.FindNext(false);

            // The claimed row stays alive until the slide-out finishes, so its reward data and
            // sprite position are still available to ShowRewardAnimation below.
            RemoveItem(m_ItemList.IndexOf(m_CurUIQuestItem));

            ShowRewardAnimation(m_CurUIQuestItem.RewardAmount, m_CurUIQuestItem.RewardSpriteName, m_CurUIQuestItem.Atlas);
        }

        void RemoveItem(int index)
        {
            // Input on all rows stays off until the slide-up phase ends in Update.
            DisableInput(true);

            m_RemovingItemIndex = index;

            m_StartPos = m_ItemList[m_RemovingItemIndex].transform.localPosition;
            m_DestPort = m_StartPos;
            m_DestPort.x += m_ITEM_WIDTH;

            m_CurTime = 0f;
            m_IsRemoving = true;
        }

        void Update()
        {
            if (m_IsRemoving)
            {
                m_CurTime += Time.deltaTime;

                if (m_RemovingItemIndex >= 0)
                {
                    // Vector3.Lerp clamps its factor to 1, so the row stops exactly at m_DestPort
                    // even when the last frame overshoots m_TOTAL_TIME.
                    m_ItemList[m_RemovingItemIndex].transform.localPosition = Vector3.Lerp(m_StartPos, m_DestPort, m_CurTime / m_TOTAL_TIME);
                }

                if (m_CurTime >= m_TOTAL_TIME)
                {
                    m_IsRemoving = false;

                    // Add nextItem
                    try
                    {
                        // If m_NextItem is null, this first access throws before CreateItem runs.
                        // No empty row is added, and the empty catch moves straight on to the
                        // removal.
                        var rewardSpriteData = ItemRewardSpriteData(m_NextItem.RClass, m_NextItem.RType);
                        CreateItem().Display(m_NextItem.ID,
                          m_NextItem.QuestDescription(),
                          m_NextItem.RewardAmount,
                          rewardSpriteData.Key, rewardSpriteData.Value,
                          m_NextItem.QuestProgress(),
                          m_NextItem.IsComplete, m_Atlas);

                        //increase amount of completed quests if it has completed in just now
                        if (m_NextItem.IsComplete)
                        {
                            GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.NotifyIncreaseAndShow();
                        }
                    }
                    catch (NullReferenceException)
                    {
                    }
                    // Remove object
                    try
                    {
                        // The new row was created while the claimed row was still in the list, so
                        // it sits one slot too low and slides up with the rest. Example: rows are
                        // at y 0, -310 and -620. Claiming index 1 appends the next row at -930;
                        // removing index 1 leaves 0, -620 and -930, and the last two slide to -310
                        // and -620.
                        Destroy(m_ItemList[m_RemovingItemIndex].gameObject);
                        m_ItemList.RemoveAt(m_RemovingItemIndex);
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        Debug.LogError(e.Message);
                    }

                    // Every row from the removed index to the end moves. If the last row was
                    // removed and no next quest was added, the count is 0 and the slide-up phase
                    // only waits out its time.
                    int totalMovingItems = m_ItemList.Count - m_RemovingItemIndex;

                    m_ReplacingStartPos = new Vector3[totalMovingItems];
                    m_ReplacingDestPos = new Vector3[totalMovingItems];

                    int k = m_RemovingItemIndex;

                    for (int i = 0; i < m_ReplacingStartPos.Length; i++)
                    {
                        m_ReplacingStartPos[i] = m_ItemList[k ++ ].transform.localPosition;
                        m_ReplacingDestPos[i] = m_ReplacingStartPos[i];
                        m_ReplacingDestPos[i].y += m_ITEM_HEIGHT;
                    }

                    m_CurTime = 0f;
                    m_IsReplacing = true;
                }
            }
            else if (m_IsReplacing)
            {
                m_CurTime += Time.deltaTime;

                int k = m_RemovingItemIndex;
                int z = 0;

                while (k < m_ItemList.Count)
                {
                    // Moves each row from its saved start toward a point m_ITEM_HEIGHT higher.
                    m_ItemList[k].transform.localPosition = Vector3.Lerp(m_ReplacingStartPos[z], m_ReplacingDestPos[z], m_CurTime / m_TOTAL_TIME);

                    k++;
                    z++;
                }

                if (m_CurTime >= m_TOTAL_TIME)
                {
                    m_IsReplacing = false;

                    DisableInput(false);

                    // When no rows remain, a tip window is shown, and its close handler hides the
                    // top window.
                    if (m_ItemList.Count == 0)
                    {
                        IslandWindowsManager.Instance.ShowTutorialInformationWindow(RelativeDirections.Right, LocalizationManager.GetText("QuestFinishedTip"), UpgradeCharacterToolTip_CloseHandler);
                    }
                }
            }
        }

        void UpgradeCharacterToolTip_CloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        UIQuestItem CreateItem()
        {
            UIQuestItem item = UIQuestItem.Instantiate(ItemPrefab) as UIQuestItem;

            item.transform.parent = Parent.transform;
            item.transform.localScale = Vector3.one;
            // Placed directly below the existing rows; for example, a fourth row (Count 3) goes to
            // y = -930.
            item.transform.localPosition = new Vector3(0f, -m_ItemList.Count * m_ITEM_HEIGHT, 0f); 

            // The row reports claim and tooltip presses back to this tab.
            item.OnClaimReward = ClaimRewardHandler;
            item.OnShowMeToolTip = ShowToolTipHandler;

            m_ItemList.Add(item);

            return item;
        }

#region Event Handlers

        void ClaimRewardHandler(int id, UIQuestItem item)
        {
            // Remembered so RewardReceived can find the row when ClaimReward invokes it.
            m_CurUIQuestItem = item;

            // Disabled before the request, so a second claim cannot start while this one is
            // pending.
            DisableInput(true);

            GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.ClaimReward(id, RewardReceived);
        }

        void ShowToolTipHandler(int id, UIQuestItem item)
        {
            GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.ShowQuestToolTip(id);

            // disable other windows
            foreach (var wnd in IslandWindowsManager.Instance.GetWnidows())
            {
                wnd.DisableWindow();
            }
        }

        void DisableInput(bool state)
        {
            foreach (var itm in m_ItemList)
            {
                itm.DisableInput(state);
            }
        }

#endregion

        void ShowRewardAnimation( int rewardAmount, string spriteName, UIAtlas atlas)
        {
            AchivementItemRewardAnimationController anim = AchivementItemRewardAnimationController.Instantiate(RewardAnimation) as AchivementItemRewardAnimationController;

            // Parented one level above the row container, placed at the claimed row's reward
            // sprite, then given a local z of 150.
            anim.transform.parent = Parent.transform.parent.transform;
            anim.transform.localScale = Vector3.one;

            anim.transform.position = m_CurUIQuestItem.RewardSprite.transform.position;
            anim.transform.localPosition = new Vector3(anim.transform.localPosition.x, anim.transform.localPosition.y, 150);

            // Advances and wraps around: with three positions it runs 0, 1, 2, 0.
            m_CurRewardPosIndex = (m_CurRewardPosIndex == RewardPositions.Length -1) ? 0 : m_CurRewardPosIndex + 1;

            anim.Amount.text = rewardAmount.ToString();
            anim.Icon.spriteName = spriteName;
            anim.Icon.atlas = atlas;
            // Sizes the icon to its sprite after the atlas and sprite name are set.
            anim.Icon.MakePixelPerfect();

            anim.GetComponent<Animation>().Play();

            AudioManager.Instance.Play(AudioManager.Instance.CrystallsAndItemsReceived);
        }

        KeyValuePair<string, KeyValuePair<int, int>> ItemRewardSpriteData(RewardClass rClass, RewardType rType)
        {
            // Returns the sprite name with an int pair; crystals, for example, give crystall and
            // (120, 150). An unmatched resource type, or an experience type other than
            // HeroExperience, gives an empty name and (0, 0). A class outside the three cases also
            // leaves m_Atlas unchanged.
            KeyValuePair<int, int> iconParams = new KeyValuePair<int, int>();
            string spriteName = String.Empty;

            switch (rClass)
            {
                case RewardClass.Resources:

                    switch (rType)
                    {
                        case RewardType.Gold:
                            spriteName = "coin2";
                            iconParams = new KeyValuePair<int, int>(150, 150);
                            break;

                        case RewardType.Rum:
                            spriteName = "bottle_2";
                            iconParams = new KeyValuePair<int, int>(180, 180);
                            break;

                        case RewardType.Crystals:
                            spriteName = "crystall";
                            iconParams = new KeyValuePair<int, int>(120, 150);
                            break;
                    }

                    m_Atlas = ResourceAtlas;

                    break;
                case RewardClass.Experience:

                    if (rType == RewardType.HeroExperience)
                    {
                        spriteName = "xp_star";
                        iconParams = new KeyValuePair<int, int>(140, 144);
                    }

                    m_Atlas = ResourceAtlas;

                    break;
                case RewardClass.Item:
                    // Item sprites are named after the RewardType enum member itself.
                    spriteName = rType.ToString();
                    iconParams = new KeyValuePair<int, int>(130, 130);

                    m_Atlas = ItemAtlas;

                    break;
            }

            return new KeyValuePair<string, KeyValuePair<int, int>>(spriteName, iconParams);
        }
    }
}
