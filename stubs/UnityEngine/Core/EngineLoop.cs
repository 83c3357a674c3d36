// Stand-in only (no Unity counterpart): the engine's frame loop, run by the host and the tests; keeps the live objects, scripts, coroutines, invokes and pending destroys.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Invocation { public MonoBehaviour Owner; public string Method; public float At; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_scripts = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static string s_pendingLevel;
        internal static bool InEndOfFrame;

        public static List<string> Logs { get; } = new List<string>();
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static string LoadedLevel { get; private set; }

        public static void Step(float deltaTime = 0.1f)
        {
            Time.Advance(deltaTime);
            StartScripts();
            foreach (MonoBehaviour s in s_scripts.ToArray())
                if (s.m_started && !s.m_destroyed && s.isActiveAndEnabled) LifeCycle.Call(s, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (MonoBehaviour s in s_scripts.ToArray())
                if (s.m_started && !s.m_destroyed && s.isActiveAndEnabled) LifeCycle.Call(s, "LateUpdate");
            InEndOfFrame = true;
            RunCoroutines(true);
            InEndOfFrame = false;
            foreach (var d in s_destroys.ToArray())
                if (d.Value <= Time.time) { s_destroys.Remove(d); DestroyNow(d.Key); }
            if (s_pendingLevel != null) LoadLevelNow();
        }

        public static void Run(int frames, float deltaTime = 0.1f)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        public static bool RunUntil(Func<bool> done, int maxFrames = 1000, float deltaTime = 0.1f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step(deltaTime);
            }
            return done();
        }

        public static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            Objects.Clear();
            s_scripts.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            s_pendingLevel = null;
            LoadedLevel = null;
            Logs.Clear();
            OpenedUrls.Clear();
            PlayerPrefs.DeleteAll();
            Resources.Clear();
            Time.Reset();
        }

        static void StartScripts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour s in s_scripts.ToArray())
                    if (!s.m_started && !s.m_destroyed && s.isActiveAndEnabled)
                    {
                        any = true;
                        s.m_started = true;
                        var routine = LifeCycle.Call(s, "Start") as IEnumerator;
                        if (routine != null) s.StartCoroutine(routine);
                    }
            }
        }

        internal static void Awoken(Behaviour b)
        {
            var s = b as MonoBehaviour;
            if (s != null) s_scripts.Add(s);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_coroutines.Add(c);
            c.Run();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_coroutines)
                if (c.m_owner == owner) c.m_done = true;
            s_coroutines.RemoveAll(c => c.m_done);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
                if (!c.m_done && c.Ready(endOfFrame)) c.Run();
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_invokes.Add(new Invocation { Owner = owner, Method = method, At = Time.time + time });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            s_invokes.RemoveAll(i => i.Owner == owner);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Exists(i => i.Owner == owner && (method == null || i.Method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_invokes.ToArray())
            {
                if (i.At > Time.time || !s_invokes.Contains(i)) continue;
                s_invokes.Remove(i);
                LifeCycle.CallWithArg(i.Owner, i.Method, null, true);
            }
        }

        internal static void ScheduleDestroy(Object obj, float at)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, at));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            var go = obj as GameObject;
            var c = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component part in go.m_components.ToArray()) DestroyNow(part);
                go.m_destroyed = true;
                go.transform.SetParent(null, false);
                Objects.Remove(go);
            }
            else if (c != null)
            {
                var b = c as Behaviour;
                if (b != null && b.m_awoken)
                {
                    if (b.isActiveAndEnabled) LifeCycle.Call(b, "OnDisable");
                    LifeCycle.Call(b, "OnDestroy");
                }
                var s = c as MonoBehaviour;
                if (s != null)
                {
                    StopCoroutines(s);
                    CancelInvokes(s);
                    s_scripts.Remove(s);
                }
                if (!(c is Transform)) c.gameObject.m_components.Remove(c);
            }
            obj.m_destroyed = true;
        }

        internal static void RequestLevel(string level) { s_pendingLevel = level; }

        static void LoadLevelNow()
        {
            string level = s_pendingLevel;
            s_pendingLevel = null;
            foreach (GameObject go in Objects.ToArray())
                if (!go.m_destroyed && go.transform.parent == null && !go.m_keep && !go.m_template) DestroyNow(go);
            LoadedLevel = level;
        }
    }
}
