using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.island
{
    public class IslandInboxManager : MonoBehaviour
    {
        public static IslandInboxManager Instance;

        public IslandNotification InboxNotification;
        public GameObject ItemParent;
        public float ItemYOffset = 420f;

        public IslandInboxWithOkItem OkItem;
        public IslandInboxWithOkGuildItem GuildItem;
        public InboxItemWithOkGuildDonation GuildDonationItem;
        public IslandInboxWithOkAndCancellPvPRequest PvPRequestItem;
        public IslandInboxWithOkAndCancell OkAndCancelItem;

        private List<IslandInboxItem> m_Items = new List<IslandInboxItem>();

        private void Awake()
        {
            Instance = this;
        }

        public void Init()
        {
            foreach (IslandInboxItem item in m_Items)
            {
                Destroy(item.gameObject);
            }
            m_Items.Clear();

            if (GameSettings.Instance.Player.PlayerInboxData == null)
            {
                return;
            }

            foreach (InboxData data in GameSettings.Instance.Player.PlayerInboxData)
            {
                IslandInboxItem prefab = GetItemPrefab(data);
                if (prefab == null)
                {
                    continue;
                }
                IslandInboxItem item = Instantiate(prefab) as IslandInboxItem;
                item.transform.parent = ItemParent.transform;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = new Vector3(0f, ItemYOffset * -m_Items.Count, 0f);
                item.Load(m_Items.Count, data);
                m_Items.Add(item);
            }
        }

        private IslandInboxItem GetItemPrefab(InboxData data)
        {
            if (data is InboxDataPvPInvite)
                return PvPRequestItem;
            if (data is InboxDataWithOKAndCancell)
                return OkAndCancelItem;
            if (data is InboxDataGuildItem)
                return GuildItem;
            if (data is InboxDataWithOKGuildDonations)
                return GuildDonationItem;
            if (data is InboxDataWithOK)
                return OkItem;
            return null;
        }

        public void ShowInboxNotification()
        {
            int count = GameSettings.Instance.Player.PlayerInboxData == null ? 0 : GameSettings.Instance.Player.PlayerInboxData.Count;
            InboxNotification.gameObject.SetActive(count > 0);
            InboxNotification.Text.text = count.ToString();
            IslandUIManager.Instance.ShowReportsNotification(ReportData.IsUnvisitedReports + count);
        }
    }
}
