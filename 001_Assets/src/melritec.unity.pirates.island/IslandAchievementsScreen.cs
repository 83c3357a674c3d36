using System.Collections.Generic;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    // ItemPrefab: a row with children "Title" (UILabel), "Progress" (UILabel) and "Collect" (UIButtonClick).
    public class IslandAchievementsScreen : DropDownWindow
    {
        public static IslandAchievementsScreen Instance;

        public UIButtonClick CloseButton;
        public UIGrid ItemsGrid;
        public GameObject ItemPrefab;

        private List<GameObject> m_Items = new List<GameObject>();

        void Awake()
        {
            Instance = this;
        }

        public override void Init()
        {
            base.Init();
            CloseButton.AddCallback(CloseHandler);
        }

        public override void Show()
        {
            base.Show();
            FillItems();
        }

        public void AchivementCollectRewardHandler()
        {
            FillItems();
        }

        private void FillItems()
        {
            foreach (GameObject item in m_Items)
            {
                item.transform.parent = null;
                Destroy(item);
            }
            m_Items.Clear();

            foreach (AchivementData achivement in GameSettings.Instance.Player.PlayerAchivements)
            {
                AchivementData data = achivement;
                GameObject item = NGUITools.AddChild(ItemsGrid.gameObject, ItemPrefab);
                item.transform.Find("Title").GetComponent<UILabel>().text = LocalizationManager.GetText(data.AchivementType.ToString());
                item.transform.Find("Progress").GetComponent<UILabel>().text = string.Format("{0}/{1}", data.CurAchivementProgress, data.GetAchivementLevelValue());
                UIButtonClick collect = item.transform.Find("Collect").GetComponent<UIButtonClick>();
                collect.gameObject.SetActive(data.ClaimReward > 0);
                collect.AddCallback(sender => data.CollectReward());
                m_Items.Add(item);
            }
            ItemsGrid.Reposition();
        }

        private void CloseHandler(object sender)
        {
            Hide();
        }
    }
}
