/*
 * Builds the news list. Init loads the shared background texture and creates one UINewsItem per
 * news entry under ItemRoot, unread first, stacked downward and in alternating colors. When the
 * report window is disabled, the background texture and every item's icon are unloaded.
 */
using System.Collections.Generic;
using melritec.unity.pirates.dll;
using melritec.unity.pirates.localisation;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using UnityEngine;
using System.Linq;

namespace melritec.unity.pirates.island
{
    public class UINewsController : MonoBehaviour
    {
        public GameObject ItemRoot;
        public UINewsItem ItemPrefab;
        public int YOffset = 400;

        [Header("Colors")]
        public Color BGColor1;
        public Color BGColor2;
        public Color IconColor1;
        public Color IconColor2;

        private const string m_BG_TEXTURE_PATH = "Textures/Island/UI/News/NewsFlag";
        private Texture m_BGTexture;

        private List<UINewsItem> m_Items;

        public void Init()
        {
            // Unloading is tied to the report window's disable event rather than to this object.
            IslandReportManager.Instance.OnWindowDisabled += WindowDisabledHandler;

            m_BGTexture = Resources.Load(m_BG_TEXTURE_PATH) as Texture;
            if (GameSettings.Instance.Player.PlayerNews != null)
            {
                m_Items = new List<UINewsItem>();
                // OrderBy on a bool puts false (unread) before true; the ordering is stable, so
                // the original order is kept within each group.
                List<NewData> data = GameSettings.Instance.Player.PlayerNews.OrderBy(o => o.IsRead).ToList();
                for (int i = 0; i < data.Count; i++)
                {
                    UINewsItem item = Instantiate(ItemPrefab);
                    item.transform.parent = ItemRoot.transform;
                    item.transform.localScale = Vector3.one;
                    // Each row sits YOffset lower than the one before it; with 400, row 2 sits at
                    // y = -800.
                    item.transform.localPosition = new Vector3(0f, YOffset * -i, 0f);
                    // Even rows get BGColor1 and IconColor1, odd rows get the second pair.
                    item.Init(data[i].Title, data[i].Text, data[i].URL, data[i].IconName, data[i].IsRead, m_BGTexture, i % 2 == 0 ? BGColor1 : BGColor2, i % 2 == 0 ? IconColor1 : IconColor2);
                    m_Items.Add(item);
                }
            }
        }

        private void WindowDisabledHandler(BaseWindow sender)
        {
            Resources.UnloadAsset(m_BGTexture);

            // m_Items stays null when PlayerNews was null at Init.
            if (m_Items != null)
            {
                for (int i = 0; i < m_Items.Count; i++)
                {
                    m_Items[i].UnloadIconTexture();
                }
            }
        }
    }
}
