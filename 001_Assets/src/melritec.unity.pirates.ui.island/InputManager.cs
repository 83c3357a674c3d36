using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class InputManager : MonoBehaviour
    {
        public static InputManager Instance;

        protected Point lastMouseClickPoint = Point.Unspecified;

        private HexGridController m_HexManager;

        public HexGridController HexManager
        {
            get { return m_HexManager; }
        }

        protected virtual void Awake()
        {
            Instance = this;
            m_HexManager = GetComponent<HexGridController>();
        }

        protected virtual void Update()
        {
        }
    }
}
