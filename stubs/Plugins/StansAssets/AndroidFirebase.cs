// Stand-in for SA.AndroidNative.Firebase.Analytics (Stan's Assets Android Native): keeps what is set; events are kept in a list and logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SA.AndroidNative.Firebase
{
    public static class Analytics
    {
        public static readonly List<string> Events = new List<string>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        public static bool IsInitialized, IsEnabled;
        public static int MinimumSessionDuration, SessionTimeoutDuration;
        public static string UserId;

        public static void Init() { IsInitialized = true; }

        public static void SetEnabled(bool enabled) { IsEnabled = enabled; }

        public static void SetMinimumSessionDuration(int milliseconds) { MinimumSessionDuration = milliseconds; }

        public static void SetSessionTimeoutDuration(int milliseconds) { SessionTimeoutDuration = milliseconds; }

        public static void SetUserId(string id) { UserId = id; }

        public static void SetUserProperty(string name, string value) { UserProperties[name] = value; }

        public static void LogEvent(string name, Dictionary<string, object> parameters)
        {
            string line = name + (parameters == null ? "" : string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value)));
            Events.Add(line);
            Debug.Log("Firebase event: " + line);
        }
    }
}
