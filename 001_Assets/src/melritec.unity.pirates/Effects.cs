using UnityEngine;

namespace melritec.unity.pirates
{
    public class Effects : MonoBehaviour
    {
        public static Effects Instance { get; private set; }

        public GameObject[] explosionEffects;

        private void Awake()
        {
            Instance = this;
        }
    }
}
