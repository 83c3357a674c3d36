/*
 * Editor recorder that only logs each call and reports itself as available and always recording,
 * so every ReplayManager guard passes.
 */
using UnityEngine;

namespace melritec.unity.pirates.replay {
    public class ReplayEditor : BaseReplayer {

        /// <summary>
        /// Set to false to silence the warnings; return values stay the same.
        /// </summary>
        private bool m_DebugReplay = true;
        
        
        public override void StartRecording() {
            base.StartRecording();
            ShowMessage("Start recording");
        }

        public override void StopRecording() {
            ShowMessage("Stop recording");
            // Marking the video as recorded lets ReplayManager.ShowShareDialog go through.
            m_VideoRecorded = true;
        }

        public override void ShowShareDialog() {
            ShowMessage("Show Share Dialog");
        }

        public override void DiscardRecordedVideo() {
            ShowMessage("Discard Recorded Video");
        }

        public override bool IsAvailable() {
            ShowMessage("Recording is available");
            return true;
        }

        public override bool IsRecording() {
            return true;
        }
        
        
        private void ShowMessage(string message) {
            if (m_DebugReplay) {
                Debug.LogWarning(message);
            }
        }
    }
}
