using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
    public class FacebookIconLoader : MonoBehaviour
    {
        public delegate void IconLoadedHandler(Texture2D texture, int index, string playerID);

        private const string m_PICTURE_URL = "https://graph.facebook.com/{0}/picture?type=square";

        private static FacebookIconLoader m_Instance;

        // Pictures loaded with keepTexture; the other callers own (and destroy) theirs.
        private Dictionary<string, Texture2D> m_Textures = new Dictionary<string, Texture2D>();

        public static FacebookIconLoader Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject obj = new GameObject("FacebookIconLoader");
                    DontDestroyOnLoad(obj);
                    m_Instance = obj.AddComponent<FacebookIconLoader>();
                }
                return m_Instance;
            }
        }

        public IEnumerator LoadFacebookIcon(string playerID, int index, IconLoadedHandler onLoaded, bool keepTexture = false)
        {
            Texture2D texture;
            if (!m_Textures.TryGetValue(playerID, out texture))
            {
                // Pictures come with the Facebook session.
                if (!FacebookUtils.IsLoggedIn())
                    yield break;

                WWW www = new WWW(string.Format(m_PICTURE_URL, playerID));
                yield return www;
                if (www.error != null)
                    yield break;

                texture = www.texture;
                if (keepTexture)
                    m_Textures[playerID] = texture;
            }
            onLoaded(texture, index, playerID);
        }

        public void StartLoadingCoroutine(string playerID, int index, IconLoadedHandler onLoaded)
        {
            StartCoroutine(LoadFacebookIcon(playerID, index, onLoaded));
        }

        public void ClearTextures()
        {
            foreach (Texture2D texture in m_Textures.Values)
            {
                Destroy(texture);
            }
            m_Textures.Clear();
        }
    }
}
