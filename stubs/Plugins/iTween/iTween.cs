// Stand-in for iTween (Bob Berkebile's tween library, kept by the game in melritec.unity.iTweens): moves, scales or counts a value linearly over "time" under the engine loop, then sends "oncomplete".
using System;
using System.Collections;
using UnityEngine;

namespace melritec.unity.iTweens
{
    public class iTween : MonoBehaviour
    {
        public enum EaseType { linear, spring, easeInBack, easeOutBack, easeInOutCubic }

        private enum Kind { Move, Scale, Value }

        private Kind m_Kind;
        private Hashtable m_Args;
        private Vector3 m_From, m_To;
        private bool m_IsLocal;
        private float m_Time, m_Elapsed;

        public static Hashtable Hash(params object[] args)
        {
            var table = new Hashtable();
            for (int i = 0; i + 1 < args.Length; i += 2)
                table[args[i]] = args[i + 1];
            return table;
        }

        public static void MoveTo(GameObject target, Vector3 position, float time)
        {
            MoveTo(target, Hash("position", position, "time", time));
        }

        public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

        public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }

        public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

        private static void Launch(GameObject target, Hashtable args, Kind kind)
        {
            foreach (iTween running in target.GetComponents<iTween>())
                if (running.m_Kind == kind)
                {
                    running.enabled = false;
                    Destroy(running);
                }

            iTween tween = target.AddComponent<iTween>();
            tween.m_Kind = kind;
            tween.m_Args = args;
            tween.m_IsLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
            tween.m_Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
            Transform t = target.transform;
            switch (kind)
            {
                case Kind.Move:
                    tween.m_From = tween.m_IsLocal ? t.localPosition : t.position;
                    tween.m_To = (Vector3)args["position"];
                    break;
                case Kind.Scale:
                    tween.m_From = t.localScale;
                    tween.m_To = (Vector3)args["scale"];
                    break;
                default:
                    tween.m_From = new Vector3(Convert.ToSingle(args["from"]), 0f, 0f);
                    tween.m_To = new Vector3(Convert.ToSingle(args["to"]), 0f, 0f);
                    break;
            }
            if (tween.m_Time <= 0f)
                tween.Finish();
        }

        private void Update()
        {
            m_Elapsed += Time.deltaTime;
            if (m_Elapsed >= m_Time)
                Finish();
            else
                Apply(m_Elapsed / m_Time);
        }

        private void Finish()
        {
            enabled = false;
            Destroy(this);
            Apply(1f);
            if (m_Args.ContainsKey("oncomplete"))
            {
                GameObject target = m_Args["oncompletetarget"] as GameObject ?? gameObject;
                target.SendMessage((string)m_Args["oncomplete"], m_Args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
            }
        }

        private void Apply(float t)
        {
            Vector3 value = Vector3.Lerp(m_From, m_To, t);
            switch (m_Kind)
            {
                case Kind.Move:
                    if (m_IsLocal)
                        transform.localPosition = value;
                    else
                        transform.position = value;
                    break;
                case Kind.Scale:
                    transform.localScale = value;
                    break;
                default:
                    if (m_Args.ContainsKey("onupdate"))
                        gameObject.SendMessage((string)m_Args["onupdate"], value.x, SendMessageOptions.DontRequireReceiver);
                    break;
            }
        }
    }
}
