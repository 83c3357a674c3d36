/*
 * Turns on an emergence effect object for a daily-login reward item; the other hooks are empty.
 */
using UnityEngine;

namespace melritec.unity.pirates.tabs.dailyLogin
{
    public class TimeRewardItemAnimation : MonoBehaviour
    {
        public GameObject ItemFXEmergence;

        private void Awake()
        {
            
        }

        private void Update()
        {

        }
        private void ActiveItemFX()
        {
            ItemFXEmergence.SetActive(true);
        }
        private void ActiveRandItem()
        {
        }
    }
}
