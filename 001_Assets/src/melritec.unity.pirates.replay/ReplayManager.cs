/*
 * Scene singleton that forwards record, stop, share and discard requests to one IReplayer,
 * checking the replayer's own state first: starting needs IsAvailable and sharing needs
 * IsRecorded. Every method first checks that a replayer is set. With none set, commands do nothing
 * and queries return false.
 */
using UnityEngine;

namespace melritec.unity.pirates.replay {
    public class ReplayManager : MonoBehaviour {
        public static ReplayManager Instance;
        
        private IReplayer m_Replayer;

        private void Awake() {
            // A later instance's Awake overwrites this reference.
            Instance = this;
            m_Replayer = null;
        }
        
        public void StartRecording() {
            if (m_Replayer != null && m_Replayer.IsAvailable()) {
                m_Replayer.StartRecording();
            }
        }
        
        // а останавливать, только когда запись уже началась
        public void StopRecording() {
            if (m_Replayer != null && m_Replayer.IsRecording()) {
                m_Replayer.StopRecording();
            }
        }
        
        public void ShowShareDialog() {
            if (m_Replayer != null && m_Replayer.IsRecorded()) {
                m_Replayer.ShowShareDialog();
            }
        }

        public void DiscardRecordedVideo() {
            // Discard has no state check and is forwarded whenever a replayer exists.
            if (m_Replayer != null) {
                m_Replayer.DiscardRecordedVideo();
            }
        }
        
        public bool IsAvailable() {
            if (m_Replayer != null) {
                return m_Replayer.IsAvailable();
            }
            return false;
        }

        public bool IsRecording() {
            if (m_Replayer != null) {
                return m_Replayer.IsRecording();
            }
            return false;
        }


        public bool IsRecorded() {
            if (m_Replayer != null) {
                return m_Replayer.IsRecorded();
            }
            return false;
        }
    }
}
