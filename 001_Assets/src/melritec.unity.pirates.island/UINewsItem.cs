/*
 * Shows one news row. Init stores the title key, text key and URL, shows the "new" marker for
 * unread news, applies the shared background texture and colors, and loads the icon from the news
 * Resources folder, falling back to defaultIcon. A click opens the news info window with the
 * stored values. UnloadIconTexture releases the icon asset.
 */
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class UINewsItem : MonoBehaviour
    {
        [Header("Labels")]
        public TextMeshPro LabelTitle;

        [Header("Textures")]
        public UITexture TextureBG;
        public UITexture TextureShadow;
        public UITexture TextureIcon;
        public UISprite[] IconBG;

        [Header("Objects")]
        public GameObject ObjectIsNew;

        public UIButtonClick NewsInfoBtn;

        private const string m_DEFAULT_ICON_TEXTURE_PATH = "Textures/Island/UI/News/";
        private const string m_DEFAULT_ICON_TEXTURE_NAME = "defaultIcon";

        private string m_Title;
        private string m_Key;
        private string m_URL;

        public void Init(string titleKey, string textKey, string url, string iconTextureName, bool isRead, Texture bgTexture, Color bgColor, Color iconBGColor)
        {
            m_Title = titleKey;
            m_Key = textKey;
            m_URL = url;

            // The title text is shown exactly as passed.
            LabelTitle.text = titleKey;

            // The marker is first hidden and then shown only for unread news.
            ObjectIsNew.SetActive(false);
            if (!isRead) 
                ObjectIsNew.SetActive(true);

            TextureBG.mainTexture = bgTexture;
            // The shadow uses the same texture as the background but keeps its own color.
            TextureShadow.mainTexture = bgTexture;

            TextureBG.color = bgColor;
            for (int i = 0; i < IconBG.Length; i++)
            {
                IconBG[i].color = iconBGColor;
            }

            // An empty or unknown iconTextureName loads nothing, which leads to the defaultIcon
            // fallback.
            Texture iconTexture = Resources.Load(m_DEFAULT_ICON_TEXTURE_PATH + iconTextureName) as Texture;

            if (iconTexture == null)
                TextureIcon.mainTexture = Resources.Load(m_DEFAULT_ICON_TEXTURE_PATH + m_DEFAULT_ICON_TEXTURE_NAME) as Texture;
            else
                TextureIcon.mainTexture = iconTexture;

            // Each Init call adds one more handler, so calling Init twice would open the window
            // twice per click.
            NewsInfoBtn.OnMouseUpClick += NewsInfoBtn_OnMouseUpClick;
        }

        public void UnloadIconTexture()
        {
            // This also unloads the defaultIcon when it is the texture in use.
            Resources.UnloadAsset(TextureIcon.mainTexture);
        }

        void NewsInfoBtn_OnMouseUpClick(object sender)
        {
            // The cast throws if the window returned is not a NewsInformation.
            NewsInformation wnd = (NewsInformation)IslandWindowsManager.Instance.ShowNewsInfoWindow();
            wnd.Init(m_Title, m_Key, m_URL);
        }
    }
}
