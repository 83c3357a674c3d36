using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class AchivementItemRewardAnimationController : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel Amount;
        public float LifeTime = 1.5f;

        void Start()
        {
            Destroy(gameObject, LifeTime);
        }
    }
}
