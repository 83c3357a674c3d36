/*
 * Android recorder whose StartRecording reaches the base only after Everyplay_ReadyForRecording
 * has stored true; otherwise it just logs the flag.
 */
using UnityEngine;

namespace melritec.unity.pirates.replay {
    public class EveryPlayAndroid : BaseReplayer {
        private bool m_ReadyForRecording;
        
        public override void StartRecording() {
            if (m_ReadyForRecording) {
                Debug.LogWarning("START RECORDING");
                base.StartRecording();
            } else {
                Debug.LogWarning("RECORDING " + m_ReadyForRecording);
            }
        }

        public override void StopRecording() {
        }

        public override void ShowShareDialog() {
            base.ShowShareDialog();
        }

        public override void DiscardRecordedVideo() {
            Debug.LogWarning("ReplayKit DiscardRecordedVideo method unimplemented");
        }

        /// <summary>
        /// Reports no recording support, so ReplayManager.StartRecording never calls into this
        /// class.
        /// </summary>
        public override bool IsAvailable() {
            return false;
        }

        public override bool IsRecording() {
            return false;
        }
        
        // Everyplay delegate methods

        private void Everyplay_RecordingStarted() {
        }
        
        /// <summary>
        /// The recorded flag is set by this stop callback, not by StopRecording, which has an empty
        /// body.
        /// </summary>
        private void Everyplay_RecordingStopped() {
            m_VideoRecorded = true;
        }
        
        private void Everyplay_ReadyForRecording(bool enabled) {
            m_ReadyForRecording = enabled;
        }
    }
}
