using UnityEngine;

namespace melritec.unity.advertising
{
#if UNITY_IOS || UNITY_ANDROID || UNITY_EDITOR
    using FyberPlugin;
#endif
    public static class FyberBaseAdvertiser
    {
        public const string FyberAppID = "YOUR_FYBER_APP_ID";
        public const string FyberSecurityToken = "YOUR_FYBER_SECURITY_TOKEN";

        public static bool IsStarted = false;
    }
}
