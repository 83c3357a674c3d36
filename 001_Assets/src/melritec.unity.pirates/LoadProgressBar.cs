using UnityEngine;

namespace melritec.unity.pirates
{
    public class LoadProgressBar : MonoBehaviour
    {
        public static LoadProgressBar Instance;

        public float RotationSpeed = 180f;

        private bool m_IsAnimating;

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            if (m_IsAnimating)
            {
                transform.Rotate(new Vector3(0, 0, -RotationSpeed * Time.deltaTime));
            }
        }

        public void StartAnimation()
        {
            m_IsAnimating = true;
            gameObject.SetActive(true);
        }

        public void StopAnimation()
        {
            m_IsAnimating = false;
            gameObject.SetActive(false);
        }
    }
}
