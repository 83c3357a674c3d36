/*
 * Turns looping on or off for two groups of NGUI tweens: alpha tweens on arrows and colour tweens
 * on wheel items.
 */
using UnityEngine;

namespace melritec.unity.pirates.island {
   public class DailyRewardAnimationController : MonoBehaviour {

      public TweenAlpha[] Arrows;
      public TweenColor[] WheelItems;

      /// <summary>
      /// Passing true sets every arrow tween to loop and plays it forward. Passing false only
      /// changes the style to Once and does not stop or reset the tween here.
      /// </summary>
      public void PlayArrowsAnimation(bool state) {
         foreach (TweenAlpha arrow in Arrows) {
            if (state) {
               arrow.style = UITweener.Style.Loop;
               arrow.PlayForward();
            } else
               arrow.style = UITweener.Style.Once;
         }
      }

      /// <summary>
      /// Follows the same on/off rule as PlayArrowsAnimation, applied to the TweenColor wheel
      /// items.
      /// </summary>
      public void PlayWheelItemsAnimation(bool state) {
         foreach (TweenColor arrow in WheelItems) {
            if (state) {
               arrow.style = UITweener.Style.Loop;
               arrow.PlayForward();
            } else
               arrow.style = UITweener.Style.Once;
         }
      }
   }
}
