using System;
using System.Collections.Generic;
using TalriNix.SDK.Components;
using TalriNix.SDK.Tools;
using UnityEngine;

namespace TalriNix.SDK.UnitySDK
{
    public static class AnalyticsUnity
    {
        public static CoreCmp CoreCmpMain;

        private static readonly List<string> m_events = new List<string>();
        private static int m_sending;

        public static void Init()
        {
            m_events.Clear();
            m_sending = 0;
        }

        public static void track(string event_name, string[] event_params)
        {
            if (Strings.getProperty("ANALYTICS_URL") == null)
                return;
            m_events.Add(DateTime.UtcNow.ToString("s") + "\t" + SystemInfo.deviceUniqueIdentifier + "\t" + event_name + "\t" + string.Join(",", event_params));
            Send();
        }

        public static void ServerCallBack(string answer)
        {
            Debug.Log("[AnalyticsUnity] server answer: " + answer);
            bool delivered = !string.IsNullOrEmpty(answer);
            if (delivered)
                m_events.RemoveRange(0, m_sending);
            m_sending = 0;
            if (delivered && m_events.Count > 0)
                Send();
        }

        private static void Send()
        {
            if (CoreCmpMain == null || m_sending > 0)
                return;
            m_sending = m_events.Count;
            CoreCmpMain.SendAnalytics(Strings.getProperty("ANALYTICS_URL") + "?game_id=" + Strings.getProperty("GAME_ID"), string.Join("\n", m_events.GetRange(0, m_sending)));
        }
    }
}
