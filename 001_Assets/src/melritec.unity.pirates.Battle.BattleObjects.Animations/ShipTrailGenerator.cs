using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Animations
{
    // The wake behind a moving ship: runs while enabled, leaves new trail only while Emit is set.
    public class ShipTrailGenerator : MonoBehaviour
    {
        public bool Emit = true;
    }
}
