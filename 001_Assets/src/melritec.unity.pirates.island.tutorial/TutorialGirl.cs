/*
 * Holds references to the tutorial guide's label and speech bubble objects, and exposes the most
 * recently awakened instance through a static field.
 */
using UnityEngine;

namespace melritec.unity.pirates.island.tutorial
{
    public class TutorialGirl : MonoBehaviour
    {
        public static TutorialGirl Instance;

        public UILabel Text;

        public GameObject BubbleParent;

        public GameObject SmallBubble;
        public GameObject MiddleBubble;

        private void Awake()
        {
            TutorialGirl.Instance = this;
        }
    }
}
