// Stand-in for UnityEngine.Coroutine and YieldInstruction (Unity engine): a running routine with its stack of nested IEnumerators and what it waits for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        int m_waitFrame;
        float m_resumeAt;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_wait is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= m_waitFrame;
            if (endOfFrame) return false;
            if (m_wait is Coroutine) return ((Coroutine)m_wait).m_done;
            if (m_wait is AsyncOperation) return ((AsyncOperation)m_wait).isDone;
            return Time.frameCount > m_waitFrame && Time.time >= m_resumeAt;
        }

        internal void Run()
        {
            while (!m_done)
            {
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_done = true;
                    return;
                }
                if (m_done) return;
                if (!moved)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) m_done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    m_stack.Push((IEnumerator)current);
                    continue;
                }
                m_wait = current;
                m_waitFrame = Time.frameCount;
                m_resumeAt = 0f;
                if (current is WaitForSeconds) m_resumeAt = Time.time + ((WaitForSeconds)current).m_seconds;
                if (current is WaitForEndOfFrame && EngineLoop.InEndOfFrame) m_waitFrame++;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }
}
