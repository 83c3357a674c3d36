using UnityEngine;

namespace melritec.unity.pirates
{
    // The id is kept in PlayerPrefs where the device would keep it in its key chain.
    public static class KeyChainIDSave
    {
        private const string m_KEY = "KeyChainDeviceID";

        public static string GetDeviceID()
        {
            string id = PlayerPrefs.GetString(m_KEY, string.Empty);
            if (id == string.Empty)
            {
                id = SystemInfo.deviceUniqueIdentifier;
                PlayerPrefs.SetString(m_KEY, id);
                PlayerPrefs.Save();
            }
            return id;
        }
    }
}
