/*
 * Support ship animations that add a healing effect, attached to the healed object so it follows
 * it.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    public class SupportAnimationManager : ShipAnimationManager
    {
        public GameObject HealEffectPrefab;
        public void GetHeal(BattleObject target)
        {
            GameObject prefab = Instantiate(HealEffectPrefab, target.transform.position + Vector3.up * 2.8f, Quaternion.identity) as GameObject;
            prefab.transform.parent = target.transform;
            // With WrapMode.Once, each queued heal_idle copy plays a single time, so the nine
            // repeats run in sequence.
            prefab.GetComponent<Animation>()["heal_idle"].wrapMode = WrapMode.Once;
            prefab.GetComponent<Animation>().Play("heal_pickup");
            // The lifetime adds up as pickup, then nine idles, then fade. For example, a 1 s
            // pickup, 0.5 s idles and a 0.5 s fade give 1 + 4.5 + 0.5 = 6 s before the effect
            // object is destroyed.
            float animTime = prefab.GetComponent<Animation>()["heal_pickup"].length;
            for (int i = 0; i < 9; ++i)
                animTime += prefab.GetComponent<Animation>().PlayQueued("heal_idle").length;
            animTime += prefab.GetComponent<Animation>().PlayQueued("heal_fade").length;
            Destroy(prefab, animTime);
        }
    }
}
