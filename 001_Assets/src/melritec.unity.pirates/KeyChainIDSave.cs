// Stand-in for the iOS key chain (no device here): the id is kept in PlayerPrefs.
using UnityEngine;

namespace melritec.unity.pirates
{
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
