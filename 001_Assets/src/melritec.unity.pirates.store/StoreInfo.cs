using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.store
{
    public class StoreInfo : IStoreParams
    {
        private readonly string m_Name;
        private readonly string m_Type;

        private StoreInfo(string name, string type)
        {
            m_Name = name;
            m_Type = type;
        }

        // Store type ids as VersionsData reads them from info_versions.
        public static IStoreParams GetStoreParams()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return new StoreInfo("App Store", "931");
            }
            return new StoreInfo("Google Play", "629");
        }

        public string GetStoreName()
        {
            return m_Name;
        }

        public string GetStoreType()
        {
            return m_Type;
        }

        public string GetStoreLink()
        {
            return VersionsData.GetMarketURL();
        }
    }
}
