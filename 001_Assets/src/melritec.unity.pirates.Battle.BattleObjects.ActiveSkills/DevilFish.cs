/*
 * Gives a skill visual one reference to its parent root object.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class DevilFish : MonoBehaviour
    {
        public GameObject ParentRoot;
    }
}
