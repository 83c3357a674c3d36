/*
 * Pairs a clickable button and its background sprite with an arbitrary object stored in Object.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
    public class InfoClickButton : MonoBehaviour
    {
        public UIButtonClick Button;
        public UISprite BG;

        public object Object;
    }
}
