using UnityEngine;

namespace melritec.unity.pirates.windows.informationWindows
{
    // Points the tutorial arrow at a GUI element or a scene object.
    public class TutorialScreen : MonoBehaviour
    {
        private static TutorialScreen m_Instance;

        public static TutorialScreen Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GameObject("TutorialScreen").AddComponent<TutorialScreen>();
                }
                return m_Instance;
            }
        }

        public float ArrowDistance = 100f;

        private GameObject m_Arrow;

        public void StartTutorial(GameObject target, RelativeDirections direction, int depth = 0)
        {
            SetArrowTarget(target, direction);
            m_Arrow.GetComponent<UIPanel>().depth = depth;
        }

        public void StartGUITutorial(GameObject arrowParent, RelativeDirections screenAnchor, int depth)
        {
            StartTutorial(arrowParent, screenAnchor, depth);
        }

        public void StartIngameTutorial(GameObject obj, RelativeDirections direction, int depth)
        {
            StartTutorial(obj, direction, depth);
        }

        public void SetArrowTarget(GameObject target, RelativeDirections direction)
        {
            if (m_Arrow == null)
            {
                m_Arrow = new GameObject("TutorialArrow");
                m_Arrow.AddComponent<UIPanel>();
            }
            m_Arrow.transform.parent = target.transform;
            m_Arrow.transform.localPosition = GetDirection(direction) * ArrowDistance;
        }

        public void StopTutorial()
        {
            if (m_Arrow != null)
            {
                Destroy(m_Arrow);
            }
            m_Arrow = null;
        }

        private static Vector3 GetDirection(RelativeDirections direction)
        {
            switch (direction)
            {
                case RelativeDirections.Left: return Vector3.left;
                case RelativeDirections.Right: return Vector3.right;
                case RelativeDirections.Top: return Vector3.up;
                case RelativeDirections.Bottom: return Vector3.down;
                case RelativeDirections.TopLeft: return new Vector3(-1, 1, 0);
                case RelativeDirections.TopRight: return new Vector3(1, 1, 0);
                case RelativeDirections.BottomLeft: return new Vector3(-1, -1, 0);
                default: return new Vector3(1, -1, 0);
            }
        }
    }
}
