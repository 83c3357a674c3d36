/*
 * Extends ObjectInfo with an icon sprite and a text label.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
    public class ObjectInfoView : ObjectInfo
    {
        public UISprite Icon;
        public UILabel Label;
    }
}
