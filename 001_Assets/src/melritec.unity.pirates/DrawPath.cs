/*
 * Reveals a path segment by segment by shifting the x offset of "_MaskTex" on this object's own
 * material copy. Setting Segment jumps straight to a segment. Next animates one segment forward
 * over one second through iTween, which calls UpdateValue each step and, in the callback form,
 * OnAnimationDone at the end. OnEnable must have run first, since every path reads the cached
 * material.
 */
using melritec.unity.iTweens;
using UnityEngine;

namespace melritec.unity.pirates
{
    public class DrawPath : MonoBehaviour
    {
        public delegate void EndDrawPathHandler();

        private EndDrawPathHandler onEndAnimation;

        /// <summary>
        /// Offset at segment 0. Segment n sits at 0.5 - n, so segment 3 gives -2.5.
        /// </summary>
        private float initialOffset = 0.5f;

        private int currentSegment;

        Renderer _renderer;

        Material _material;

        public int Segment
        {
            get
            {
                return currentSegment;
            }
            set
            {
                currentSegment = value;
                _material.SetTextureOffset("_MaskTex", new Vector2(initialOffset - value, 0f));
            }
        }

        void OnEnable()
        {
            if (_renderer == null)
            {
                _renderer = GetComponent<Renderer>();
            }

            if (_material == null)
            {
                // Renderer.material gives this object its own material instance, which OnDestroy
                // destroys.
                _material = _renderer.material;
            }
        }

        void OnDestroy()
        {
            Destroy(_material);
        }


        [ContextMenu("Next")]
        public void Next()
        {
            currentSegment += 1;

            float finalValue = initialOffset - currentSegment;
            // The tween starts from the offset currently on the material, not from the previous
            // segment's target.
            float currentValue = _material.GetTextureOffset("_MaskTex").x;

            iTween.ValueTo(gameObject, iTween.Hash("from", currentValue
                                                        , "to", finalValue
                                                        , "time", 1.0f
                                                        , "onupdate", "UpdateValue"
                                                        ));
        }

        public void Next(EndDrawPathHandler onAnimationDone)
        {
            currentSegment += 1;

            float finalValue = initialOffset - currentSegment;
            float currentValue = _material.GetTextureOffset("_MaskTex").x;

            iTween.ValueTo(gameObject, iTween.Hash("from", currentValue
                                                        , "to", finalValue
                                                        , "time", 1.0f
                                                        , "onupdate", "UpdateValue"
                                                        , "oncomplete", "OnAnimationDone"
                                                        ));

            // The callback is stored here, then OnAnimationDone invokes it and clears it.
            onEndAnimation = onAnimationDone;
        }

        void UpdateValue(float value)
        {
            _material.SetTextureOffset("_MaskTex", new Vector2(value, 0f));
        }

        void OnAnimationDone()
        {
            onEndAnimation();
            onEndAnimation = null;
        }
    }
}
