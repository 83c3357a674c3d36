/*
 * Holds inspector-set references to an icon, a bar sprite, a sprite scaler and an effects object,
 * and has no behaviour of its own.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class SelectMissionType : MonoBehaviour
    {
        public UISprite Icon;
        public UISprite Bar;
        public UISpriteScale ScaleSprite;
        public GameObject Effects;
    }
}
