using UnityEngine;

namespace melritec.unity.Effects
{
    // A ray from this object to the target, shown for animationTime once the object is activated.
    public class LightRayController : MonoBehaviour
    {
        public Transform target;
        public float animationTime = 1f;

        private float m_Time;

        private void OnEnable()
        {
            m_Time = 0;
        }

        private void Update()
        {
            if (target != null)
                transform.LookAt(target);
            m_Time += Time.deltaTime;
            if (m_Time >= animationTime)
                gameObject.SetActive(false);
        }
    }
}
