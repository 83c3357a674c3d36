using System;
using System.Collections;
using UnityEngine;

namespace melritec.unity.pirates
{
    public class FlagManager : MonoBehaviour
    {
        private const float m_MOVE_TIME = 1f;
        private const float m_MOVE_DISTANCE = 1500f;

        private static FlagManager m_Instance;

        private GameObject m_Flag;
        private Action m_OnFlagMove;
        private Action m_OnFlagAnimationEnd;

        public static FlagManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GameObject("FlagManager").AddComponent<FlagManager>();
                    DontDestroyOnLoad(m_Instance.gameObject);
                }
                return m_Instance;
            }
        }

        public void ShowFlag(GameObject uiCamera, Action onFlagMove, Action onFlagAnimationEnd)
        {
            if (m_Flag != null)
                Destroy(m_Flag);
            m_Flag = new GameObject("Flag");
            m_Flag.transform.SetParent(uiCamera.transform, false);
            m_OnFlagMove = onFlagMove;
            m_OnFlagAnimationEnd = onFlagAnimationEnd;
        }

        public void MoveFlag()
        {
            if (m_Flag != null)
                StartCoroutine(MoveFlagAnimation(m_Flag));
            m_Flag = null;
        }

        private IEnumerator MoveFlagAnimation(GameObject flag)
        {
            Action onFlagAnimationEnd = m_OnFlagAnimationEnd;
            if (m_OnFlagMove != null)
                m_OnFlagMove();

            Vector3 from = flag.transform.localPosition;
            for (float time = 0f; time < m_MOVE_TIME && flag != null; time += Time.deltaTime)
            {
                flag.transform.localPosition = from + Vector3.up * (m_MOVE_DISTANCE * time / m_MOVE_TIME);
                yield return null;
            }

            if (flag == null)
                yield break;
            Destroy(flag);
            if (onFlagAnimationEnd != null)
                onFlagAnimationEnd();
        }
    }
}
