/*
 * Base component for one day on a daily-reward track. It declares empty virtual hooks for marking
 * the day visited with or without animation, taking extra bonus data, and showing or hiding that
 * bonus animation, so subclasses override only what they need.
 */
using melritec.unity.pirates.wheelOgFortune;
using System;
using UnityEngine;

namespace melritec.unity.pirates.island {
   public class BaseDailyRewardDay : MonoBehaviour {
      public delegate void DrawPathFinishHandler();

      /// <summary>
      /// Protected so subclasses can use these sprite names; this class never reads them.
      /// </summary>
      protected static String SMALL_STAIRWAY_VISITED = "Daily_Bonus_shturvak_b";
      protected static String BIG_STAIRWAY_VISITED = "Daily_Bonus_shturvak_g";
      public UILabel DayLabel;

      public virtual void SetDayVisited() {
      }

      public virtual void SetAdditionalData(DailyRewardAdditionalBonus data) {

      }

      public virtual void PlayAdditionalRewardAnimation() {

      }

      public virtual void HideAdditionalRewardAnimationController() {

      }

      public virtual void SetDayVisitedWithoutAnimation() {
      }

   }
}
