using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity
{
    // Texts come from Resources/Localization/<language>.txt, one "key=value" a line ("\n" in a value is a line break).
    public static class LocalizationManager
    {
        public enum Languages
        {
            none = -1,
            english,
            russian,
            max
        }

        private static Languages m_Language = Languages.none;
        private static Dictionary<string, string> m_Texts;

        public static Languages language
        {
            get
            {
                if (m_Language == Languages.none)
                    m_Language = Application.systemLanguage == SystemLanguage.Russian ? Languages.russian : Languages.english;
                return m_Language;
            }
        }

        public static int CurrentLanguage
        {
            get { return (int)language; }
        }

        public static string GetText(string key)
        {
            if (m_Texts == null)
                LoadTexts();
            string text;
            return key != null && m_Texts.TryGetValue(key, out text) ? text : key;
        }

        public static Texture GetTexture(string name)
        {
            return UnityEngine.Resources.Load(string.Format("Localization/{0}/{1}", language, name), typeof(Texture)) as Texture;
        }

        public static void GetSprite(UISprite sprite, string prefix)
        {
            sprite.spriteName = prefix + language;
        }

        private static void LoadTexts()
        {
            m_Texts = new Dictionary<string, string>();
            TextAsset asset = UnityEngine.Resources.Load<TextAsset>("Localization/" + language);
            if (asset == null)
                return;
            foreach (string line in asset.text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                    m_Texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
            }
        }
    }
}
