/*
 * Holds the background sprite and title label of a flag button.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
    public class ButtonFlag : MonoBehaviour
    {
        public UISprite BG;
        public UILabel Title;

    }
}
