/*
 * Shows the player's quest list as a window of stacked rows, one row per quest, taking up to three
 * quests from the quest controller when the window opens. When a row's claim button is pressed,
 * ClaimRewardHandler records that row and blocks input, and RewardReceived then starts a two-phase
 * animation driven by Update. In the first phase the row slides right; in the second the next
 * quest is appended, the claimed row is destroyed, and the rows below it slide up into the gap.
 * Input is unblocked only when the second phase ends. If no rows remain, the window hides and a
 * tip window is shown after it has disappeared.
 */
using melritec.unity.pirates.quests;
using static melritec.unity.pirates.quests.QuestsData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandQuestsWindowManager : DropDownWindow
    {
        /// <summary>
        /// Static handle to the most recently awakened instance, set in Awake.
        /// </summary>
        public static IslandQuestsWindowManager Instance;

        public UIButtonClick Close;

        public TextMeshPro Title;

        public UIQuestItem ItemPrefab;

        public GameObject Parent;

        public UIScrollView ScrollPanel;

        public UIAtlas ResourceAtlas;

        public UIAtlas ItemAtlas;

        public AchivementItemRewardAnimationController RewardAnimation;

        public Transform[] RewardPositions;

        /// <summary>
        /// Index in m_ItemList of the row being animated out; -1 means no removal has started.
        /// </summary>
        private int m_RemovingItemIndex = -1;

        /// <summary>
        /// Quest that fills the freed slot once the slide-out finishes; null means no row is added.
        /// </summary>
        private iQuestIem m_NextItem;

        /// <summary>
        /// Removal and replacement are sequential phases; Update checks them in an if/else-if, so
        /// only one advances per frame.
        /// </summary>
        private bool m_IsRemoving = false;

        private bool m_IsReplacing = false;

        private float m_CurTime = 0f;

        /// <summary>
        /// Duration in seconds of each animation phase.
        /// </summary>
        private const float m_TOTAL_TIME = 0.5f;

        /// <summary>
        /// Vertical spacing between rows, also the distance the remaining rows move up.
        /// </summary>
        private const float m_ITEM_HEIGHT = 310f;

        /// <summary>
        /// Distance a claimed row slides to the right before it is destroyed.
        /// </summary>
        private const float m_ITEM_WIDTH = 1600f;

        private Vector3 m_StartPos = Vector3.zero;

        private Vector3 m_DestPort = Vector3.zero;

        private List<UIQuestItem> m_ItemList = new List<UIQuestItem>();

        /// <summary>
        /// Atlas picked by the latest ItemRewardSpriteData call and passed to the next Display
        /// call.
        /// </summary>
        private UIAtlas m_Atlas;

        /// <summary>
        /// Row whose claim button was pressed last; RewardReceived reads it for both the removal
        /// and the reward animation.
        /// </summary>
        private UIQuestItem m_CurUIQuestItem;

        private int m_CurRewardPosIndex = 0;

        /// <summary>
        /// Start positions for the rows from the removed index to the end of the list, in the same
        /// order as those rows; m_ReplacingDestPos holds the matching targets one row height
        /// higher.
        /// </summary>
        private Vector3[] m_ReplacingStartPos;

        private Vector3[] m_ReplacingDestPos;

        void Awake()
        {
            Instance = this;
        }

        public override void Init()
        {
            base.Init();
            Title.text = LocalizationManager.GetText("QuestTitle");
            Close.AddCallback(this.CloseHandler);

            // A selected building is unselected before the quest list opens.
            if (IslandManager.Instance.SelectedBuilding != null)
            {
                IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            }

            // Up to three rows are built; a null result from FindNext adds no row, so the window
            // can show fewer.
            for (int i = 0; i < 3; i++)
            {
                iQuestIem temp_Item = GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.FindNext(true);
                if (temp_Item != null)
                {
                    // This must run before Display because it sets m_Atlas, which is passed as
                    // Display's last argument.
                    KeyValuePair<string, KeyValuePair<int, int>> rewardSpriteData = ItemRewardSpriteData(temp_Item.RClass, temp_Item.RType);

                    UIQuestItem temp_UIItem = CreateItem();
                    temp_UIItem.Display(
                        temp_Item.ID,
                        temp_Item.QuestDescription(),
                        temp_Item.RewardAmount,
                        rewardSpriteData.Key,
                        rewardSpriteData.Value,
                        temp_Item.QuestProgress(),
                        temp_Item.IsComplete,
                        m_Atlas);

                    // Only incomplete quests that report timed progress get a dynamic progress
                    // update from their time pair.
                    if (temp_Item.IsComplete == false && (temp_Item is iProgressWithTime))
                    {
                        KeyValuePair<int, int> temp_Progress = (temp_Item as iProgressWithTime).GetTimeProgress();
                        temp_UIItem.UpdateDynamicProgress(temp_Progress.Key, temp_Progress.Value);
                    }
                }
            }

            Show();
        }

        public void RewardReceived()
        {
            // The next quest is fetched before the slide-out starts, so it is ready when Update
            // appends it.
            m_NextItem = GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.FindNext(false);
            RemoveItem(m_ItemList.IndexOf(m_CurUIQuestItem));
            ShowRewardAnimation(m_CurUIQuestItem.RewardAmount, m_CurUIQuestItem.RewardSpriteName, m_CurUIQuestItem.Atlas);
        }

        private void RemoveItem(int index)
        {
            // Input stays blocked across both animation phases and is unblocked only at the end of
            // the replacement phase.
            DisableInput(true);
            m_RemovingItemIndex = index;
            m_StartPos = m_ItemList[m_RemovingItemIndex].transform.localPosition;
            m_DestPort = m_StartPos;
            m_DestPort.x += m_ITEM_WIDTH;
            m_CurTime = 0f;
            m_IsRemoving = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (m_IsRemoving)
            {
                m_CurTime += Time.deltaTime;
                if (m_RemovingItemIndex >= 0)
                {
                    // Vector3.Lerp clamps t to 1, so a frame that overshoots 0.5 s still ends
                    // exactly one row width to the right.
                    m_ItemList[m_RemovingItemIndex].transform.localPosition = Vector3.Lerp(m_StartPos, m_DestPort, m_CurTime / m_TOTAL_TIME);
                }

                if (m_CurTime >= m_TOTAL_TIME)
                {
                    m_IsRemoving = false;

                    // A null m_NextItem is caught here, so no row is appended and the list shrinks
                    // by one.
                    try
                    {
                        KeyValuePair<string, KeyValuePair<int, int>> rewardSpriteData = ItemRewardSpriteData(m_NextItem.RClass, m_NextItem.RType);

                        // The new row is created while the claimed row is still in the list, so
                        // CreateItem places it one row below the current last row. With rows at y
                        // 0, -310 and -620, it is placed at -930.
                        CreateItem().Display(
                            m_NextItem.ID,
                            m_NextItem.QuestDescription(),
                            m_NextItem.RewardAmount,
                            rewardSpriteData.Key,
                            rewardSpriteData.Value,
                            m_NextItem.QuestProgress(),
                            m_NextItem.IsComplete,
                            m_Atlas);

                        if (m_NextItem.IsComplete)
                        {
                            GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.NotifyIncreaseAndShow();
                        }
                    }
                    catch (NullReferenceException) { }

                    try
                    {
                        // An out-of-range removal index is logged rather than thrown, and the
                        // replacement phase still starts.
                        Destroy(m_ItemList[m_RemovingItemIndex].gameObject);
                        m_ItemList.RemoveAt(m_RemovingItemIndex);
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        Debug.LogError(ex.Message);
                    }

                    // Counts the rows at or below the removed slot that must move up. In the
                    // example, removing index 0 from four rows leaves 3, so the rows at -310, -620
                    // and -930 slide to 0, -310 and -620.
                    int pos = m_ItemList.Count - m_RemovingItemIndex;

                    m_ReplacingStartPos = new Vector3[pos];
                    m_ReplacingDestPos = new Vector3[pos];
                    int index = m_RemovingItemIndex;
                    for(int i = 0; i < m_ReplacingStartPos.Length; i++)
                    {
                        m_ReplacingStartPos[i] = m_ItemList[index++].transform.localPosition;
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

                int index = m_RemovingItemIndex;
                // index walks the list rows while i walks the position arrays, which were filled
                // in the same order.
                for(int i = 0; index < m_ItemList.Count; index++, i++)
                {
                    m_ItemList[index].transform.localPosition = Vector3.Lerp(m_ReplacingStartPos[i], m_ReplacingDestPos[i], m_CurTime / m_TOTAL_TIME);
                }

                if (m_CurTime >= m_TOTAL_TIME)
                {
                    m_IsReplacing = false;
                    DisableInput(false);
                    if(m_ItemList.Count == 0)
                    {
                        // The handler is subscribed before Hide so that it fires once the
                        // now-empty window has disappeared.
                        m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
                        base.Hide();
                    }
                }
            }
        }

        private void m_Controller_OnScreenDisappeared(object sender)
        {
            // The tip opens on the right, and its close handler removes the top window.
            IslandWindowsManager.Instance.ShowTutorialInformationWindow(RelativeDirections.Right, 
                                                                        LocalizationManager.GetText("QuestFinishedTip"), 
                                                                        this.UpgradeCharacterToolTip_CloseHandler);
        }

        private void UpgradeCharacterToolTip_CloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Rows stack downward from y 0 by m_ITEM_HEIGHT in list order, and each row's claim and
        /// tooltip callbacks are wired to this window.
        /// </summary>
        private UIQuestItem CreateItem()
        {
            UIQuestItem temp_Item = UnityEngine.Object.Instantiate(ItemPrefab) as UIQuestItem;
            temp_Item.transform.parent = this.Parent.transform;
            temp_Item.transform.localScale = Vector3.one;
            temp_Item.transform.localPosition = new Vector3(0, -m_ItemList.Count * m_ITEM_HEIGHT, 0);
            temp_Item.OnClaimReward = this.ClaimRewardHandler;
            temp_Item.OnShowMeToolTip = this.ShowToolTipHandler;
            m_ItemList.Add(temp_Item);
            return temp_Item;
        }

        private void ClaimRewardHandler(int id, UIQuestItem item)
        {
            m_CurUIQuestItem = item;
            // Input is blocked as soon as a claim is pressed; RewardReceived keeps it blocked
            // through the animation.
            DisableInput(true);
        }

        private void ShowToolTipHandler(int id, UIQuestItem item)
        {
            GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.ShowQuestToolTip(id);
            // The tooltip request goes to the quest controller by quest id, and this window is
            // then disabled.
            DisableWindow();
        }

        /// <summary>
        /// true blocks the close button's collider, closing with Escape and every row's input;
        /// false restores them.
        /// </summary>
        private void DisableInput(bool state)
        {
            Close.gameObject.GetComponent<Collider>().enabled = !state;
            this.CloseByEsc = !state;
            foreach (UIQuestItem temp_Item in m_ItemList)
            {
                temp_Item.DisableInput(state);
            }
        }

        private void CloseHandler(object sender)
        {
            base.Hide();
        }

        private void ShowRewardAnimation(int rewardAmount, string spriteName, UIAtlas atlas)
        {
            AchivementItemRewardAnimationController temp_Item = UnityEngine.Object.Instantiate(RewardAnimation) as AchivementItemRewardAnimationController;
            // The reward effect is parented one level above the row container.
            temp_Item.transform.parent = Parent.transform.parent.transform;
            temp_Item.transform.localScale = Vector3.one;
            // The effect is moved to the claimed row's reward sprite in world space, and its local
            // z is then set to 150 while x and y are kept.
            temp_Item.transform.position = m_CurUIQuestItem.RewardSprite.transform.position;
            temp_Item.transform.localPosition = new Vector3(temp_Item.transform.localPosition.x, temp_Item.transform.localPosition.y, 150);

            // Cycles through the RewardPositions indices; with three entries it goes 1, 2, 0, 1.
            m_CurRewardPosIndex = m_CurRewardPosIndex == (RewardPositions.Length - 1) ? 0 : m_CurRewardPosIndex + 1;

            temp_Item.Amount.text = rewardAmount.ToString();
            temp_Item.Icon.spriteName = spriteName;
            temp_Item.Icon.atlas = atlas;

            temp_Item.Icon.MakePixelPerfect();

            temp_Item.GetComponent<Animation>().Play();

            AudioManager.Instance.Play(AudioManager.Instance.CrystallsAndItemsReceived);
        }

        /// <summary>
        /// Returns the sprite name and a size pair for a reward, and as a side effect sets m_Atlas.
        /// Resource and experience rewards use ResourceAtlas. Item rewards use ItemAtlas with the
        /// RewardType name as the sprite name. A type not listed for its class keeps the default
        /// name and size, but its class's atlas is still selected.
        /// </summary>
        private KeyValuePair<string, KeyValuePair<int, int>> ItemRewardSpriteData(RewardClass rClass, RewardType rType)
        {
            KeyValuePair<int, int> temp_UVSize = new KeyValuePair<int, int>();

            string spriteName = string.Empty;

            switch (rClass)
            {
                case RewardClass.Resources:

                    switch (rType)
                    {
                        case RewardType.Gold:
                            spriteName = "coin2";
                            temp_UVSize = new KeyValuePair<int, int>(150, 150);
                            break;
                        case RewardType.Rum:
                            spriteName = "bottle_2";
                            temp_UVSize = new KeyValuePair<int, int>(180, 180);
                            break;
                        case RewardType.Crystals:
                            spriteName = "crystall";
                            temp_UVSize = new KeyValuePair<int, int>(120, 150);
                            break;
                    }

                    m_Atlas = ResourceAtlas;

                    break;
                case RewardClass.Experience:

                    switch (rType)
                    {
                        case RewardType.HeroExperience:
                            spriteName = "xp_star";
                            temp_UVSize = new KeyValuePair<int, int>(140, 144);
                            break;
                    }

                    m_Atlas = ResourceAtlas;

                    break;
                case RewardClass.Item:

                    spriteName = rType.ToString();

                    temp_UVSize = new KeyValuePair<int, int>(130, 130);

                    m_Atlas = ItemAtlas;

                    break;
            }

            return new KeyValuePair<string, KeyValuePair<int, int>>(spriteName, temp_UVSize);
        }
    }
}
