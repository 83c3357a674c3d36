using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ParticleCollisionDetector : MonoBehaviour
    {
        public delegate void AnimationEndHandler();
    }
}
