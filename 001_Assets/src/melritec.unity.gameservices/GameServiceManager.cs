using UnityEngine;

namespace melritec.unity.gameservices
{
    public static class GameServiceManager
    {
        private static iGameServices m_Services;

        static GameServiceManager()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    m_Services = new AndroidGameServices();
                    break;
                case RuntimePlatform.IPhonePlayer:
                    m_Services = new IOSGameServices();
                    break;
                default:
                    m_Services = new EditorGameServices();
                    break;
            }
        }

        public static void Connect()
        {
            m_Services.Connect();
        }

        public static void RegisterDevice()
        {
            m_Services.RegisterDevice();
        }

        public static bool IsConnected()
        {
            return m_Services.IsConnected();
        }

        public static string DeviceID()
        {
            return m_Services.DeviceID();
        }
    }
}
