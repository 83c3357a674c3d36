// Stand-in for UnityEngine.Animation and AnimationState (Unity engine): records the clip played; nothing moves, so playing ends at once.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public string LastPlayed { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_states.TryGetValue(name, out state)) m_states[name] = state = new AnimationState { name = name };
                return state;
            }
        }

        public bool Play() { return Play(clip != null ? clip.name : null); }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            LastPlayed = animation;
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation); }

        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers)
        {
            Play(animation);
            return this[animation];
        }

        public bool Play(PlayMode mode) { return Play(); }

        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers)
        {
            Play(animation);
            return this[animation];
        }

        public bool IsPlaying(string name) { return false; }
        public void Stop() { }
        public void Stop(string name) { }
        public void Rewind() { }
        public System.Collections.IEnumerator GetEnumerator() { return m_states.Values.GetEnumerator(); }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public bool enabled { get; set; }
        public float length { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
}
