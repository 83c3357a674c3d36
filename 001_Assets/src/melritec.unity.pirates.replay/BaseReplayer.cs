/*
 * Base for replay recorders that keeps one flag saying whether a finished video exists.
 * StartRecording clears the flag, subclasses set it when recording ends, and IsRecorded reports
 * it. ShowShareDialog does nothing unless overridden.
 */
using UnityEngine;

namespace melritec.unity.pirates.replay {
    // это к любому IReplayer можно добавить
    public abstract class BaseReplayer: IReplayer {
        protected bool m_VideoRecorded;
        
        public virtual void StartRecording() {
            m_VideoRecorded = false;
        }

        public abstract void StopRecording();

        public virtual void ShowShareDialog() {
        }
        
        public abstract void DiscardRecordedVideo();

        public abstract bool IsAvailable();

        public abstract bool IsRecording();

        public bool IsRecorded() {
            return m_VideoRecorded;
        }
    }
}
