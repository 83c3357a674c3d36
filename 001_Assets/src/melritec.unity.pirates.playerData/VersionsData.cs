/*
 * Turns a server array of store entries into a static map of store links keyed by platform, then
 * returns the Android link. SetData must run before GetMarketURL; until then, or when no Android
 * entry arrived, the getter returns an empty string.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.playerData
{
    public class VersionsData : MonoBehaviour
    {
        enum MarketTypes
        {
            IOS,
            Android
        }

        private const int m_IOS_MARKET_TYPE_ID = 931;
        private const int m_ANDROID_MARKET_TYPE_ID = 629;

        private static Dictionary<MarketTypes, string> m_MarketURLs;

        /// <summary>
        /// Rebuilds the map from scratch on each call. A storeType that fails to parse stays 0 and,
        /// like any id matching neither constant, is skipped. Two entries with the same matched id
        /// make Dictionary.Add throw.
        /// </summary>
        public static void SetData(ISFSArray info_versions)
        {

            m_MarketURLs = new Dictionary<MarketTypes, string>();

            foreach (SFSObject item in info_versions)
            {
                string storeType = item.GetUtfString("storeType");
                string link = item.GetUtfString("link");

                int storeTypeIntVal = 0;
                int.TryParse(storeType,out storeTypeIntVal);

                Debug.Log(storeTypeIntVal);

                if (storeTypeIntVal.Equals(m_IOS_MARKET_TYPE_ID))
                {
                    m_MarketURLs.Add(MarketTypes.IOS, link);
                }
                else if (storeTypeIntVal.Equals(m_ANDROID_MARKET_TYPE_ID))
                {
                    m_MarketURLs.Add(MarketTypes.Android, link);
                }
            }
        }

        public static string GetMarketURL()
        {
            try
            {
                return m_MarketURLs[MarketTypes.Android];
            }
            catch
            {
            }

            return string.Empty;
        }
    }
}
