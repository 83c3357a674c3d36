/*
 * Plays a bonus pickup effect and removes it: ShowEffect lifts the object by UpOffset, queues the
 * idle clip after the current one and starts a coroutine that waits TotalTime before Fadeout
 * cross-fades into the fade clip and destroys the object when that clip ends. Every clip name is
 * AnimationMask plus a suffix.
 */
using UnityEngine;
using System.Collections;

namespace melritec.unity.pirates
{
    public class BonusInfo : MonoBehaviour
    {
        public BonusInfoParam Type;

        public float IdleAnimationRotateCount = 3;
        public string AnimationMask = "powerup";



        const float fadeDelay = 0.2f;
        public float UpOffset = 3.5f;


        public float TotalTime
        {
            get
            {
                // Example with pickup 1 s, idle 0.5 s and a count of 3: 1 + 0.5 − 0.2 + 0.5 × 2 =
                // 2.3 s before the fade starts.
                return GetComponent<Animation>()[AnimationMask + "_pickup"].length + 
                    GetComponent<Animation>()[AnimationMask + "_idle"].length - fadeDelay + 
                    GetComponent<Animation>()[AnimationMask + "_idle"].length * (IdleAnimationRotateCount - 1);
            }
        }

        IEnumerator Fading()
        {
            yield return new WaitForSeconds(TotalTime);
            Fadeout();
        }
        public void Fadeout()
        {
            
            string fade = AnimationMask + "_fade";
            GetComponent<Animation>().CrossFade(fade, fadeDelay);
            Destroy(gameObject, GetComponent<Animation>()[fade].length);
        }

        public void ShowEffect()
        {
            transform.position += Vector3.up * UpOffset;
            StartCoroutine(Fading());
            GetComponent<Animation>().CrossFadeQueued(AnimationMask + "_idle", fadeDelay);
        }
    }
}
