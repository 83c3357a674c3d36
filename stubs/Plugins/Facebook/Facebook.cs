// Stand-in for the Facebook SDK for Unity (Facebook.Unity, Facebook.MiniJSON): initialised, never logged in (calls that need a session answer with an error, on the next frame); the SDK's JSON parser.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }
        public string UserId { get; private set; }
    }

    public static class FB
    {
        class NoSessionResult : IResult
        {
            public string Error { get { return "Not logged in"; } }
            public bool Cancelled { get { return false; } }
            public string RawResult { get { return "{}"; } }
        }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<IResult> callback = null) { Answer(callback); }

        public static void LogOut() { }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IResult> callback = null) { Answer(callback); }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IResult> callback = null) { Answer(callback); }

        public static void API(string query, HttpMethod method, FacebookDelegate<IResult> callback = null) { Answer(callback); }

        // The SDK answers after the call returns: on the next frame.
        class Answerer : UnityEngine.MonoBehaviour
        {
            internal FacebookDelegate<IResult> Callback;

            void Update()
            {
                Destroy(gameObject);
                Callback(new NoSessionResult());
            }
        }

        static void Answer(FacebookDelegate<IResult> callback)
        {
            if (callback == null) return;
            var go = new UnityEngine.GameObject("FacebookAnswer");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<Answerer>().Callback = callback;
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return global::MiniJSON.Json.Deserialize(json); }

        public static string Serialize(object obj) { return global::MiniJSON.Json.Serialize(obj); }
    }
}
