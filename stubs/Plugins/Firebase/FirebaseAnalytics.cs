// Stand-in for Firebase.Analytics (Firebase Unity SDK): keeps what is set; events are kept in a list and logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public static class FirebaseAnalytics
    {
        public static readonly List<string> Events = new List<string>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        public static TimeSpan MinimumSessionDuration, SessionTimeoutDuration;
        public static string UserId;

        public static void SetMinimumSessionDuration(TimeSpan duration) { MinimumSessionDuration = duration; }

        public static void SetSessionTimeoutDuration(TimeSpan duration) { SessionTimeoutDuration = duration; }

        public static void SetUserId(string id) { UserId = id; }

        public static void SetUserProperty(string name, string value) { UserProperties[name] = value; }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string line = name + string.Concat(parameters.Select(p => " " + p.Name + "=" + p.Value));
            Events.Add(line);
            Debug.Log("Firebase event: " + line);
        }
    }
}
