/*
 * Per-round damage source that plays its clip when assigned and shows a red "-N" popup before
 * applying damage. It can also hold one looping sound taken from the audio pool.
 */
using UnityEngine;

namespace melritec.unity.pirates {
    public class RoundDamage : MonoBehaviour {
        public DamageType DamageObjType;
        public AudioClipObj UsedAudio;
        
        public virtual void AssignObject() {
            AudioManager.Instance.Play(UsedAudio);
        }

        public virtual void TakeDmg(BaseObject obj, int damage) {
            obj.ShowPopUpText(string.Format("-{0}", damage), Color.red);
            obj.TakeDamage(damage);
        }

        private ObjectPool<AudioSource>.Node m_UsedAudioSourceNode;
        public void PlayDamageSound() {
            m_UsedAudioSourceNode = AudioManager.Instance.PlayLoopSound(UsedAudio);
        }
        /// <summary>
        /// Stops the loop and returns the source to the pool. Calling PlayDamageSound again
        /// replaces the stored node, so only the latest one is stopped here.
        /// </summary>
        public void StopDamageSound() {
            if (m_UsedAudioSourceNode != null) {
                m_UsedAudioSourceNode.Obj.loop = false;
                m_UsedAudioSourceNode.Obj.Stop();
                m_UsedAudioSourceNode.SetFree();
            }
        }
        public enum DamageType {
            Fire,
            ShellHole
        }
    }
}
