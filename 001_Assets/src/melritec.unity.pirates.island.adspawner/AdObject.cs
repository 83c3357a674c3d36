using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.island.adspawner
{
    public class AdObject : MonoBehaviour
    {
        public float YAxisAligment;

        void OnMouseUpAsButton()
        {
            AdSpawner.Instance.LauchFromSpawner = true;
            IslandWindowsManager.Instance.ShowApproveRewardedVideoWindow();
        }

        public void HideObj()
        {
            Destroy(gameObject);
        }
    }
}
