/*
 * Holds a single WindowsController reached through the static Instance, with a UI counter and a
 * list of window GameObjects that other code reads and writes. ClearData resets both together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.pirates {
    public class WindowsController : MonoBehaviour
    {
        public static WindowsController Instance;

        private int m_UICount;
        private List<GameObject> m_WindowsList = new List<GameObject>();

        public int UICount
        {
            get
            {
                return m_UICount;
            }
            set
            {
                m_UICount = value;
            }
        }

        public List<GameObject> WindowsList
        {
            get
            {
                return m_WindowsList;
            }
        }

        // Use this for initialization
        private void Awake()
        {
            // A newer controller replaces the old one, and Destroy here removes only the old
            // component, not its GameObject.
            if (Instance != null)
            {
                Destroy(Instance);
            }

            Instance = this;

            // Keeps this object across scene loads, so the counter and list persist until
            // ClearData.
            DontDestroyOnLoad(this);
        }

        // Update is called once per frame
        private void Update()
        {
        }

        /// <summary>
        /// 클래스 데이터 초기화
        /// </summary>
        public void ClearData()
        {
            m_UICount = 0;
            m_WindowsList.Clear();
        }
    }
}
