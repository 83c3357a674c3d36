/*
 * Holds the transform that DevilFishSkill parents the target unit to.
 */
using UnityEngine;

namespace melritec.unity.pirates.activeSkills {
    public class DevilFish : MonoBehaviour {
        public GameObject ParentRoot;
    }
}
