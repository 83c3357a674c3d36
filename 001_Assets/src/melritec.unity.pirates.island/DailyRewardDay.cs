/*
 * A daily-reward day that marks itself visited either by playing an Animation or by directly
 * setting the icon parent's scale and the day point's colour.
 */
using UnityEngine;

namespace melritec.unity.pirates.island {
   public class DailyRewardDay : BaseDailyRewardDay {
      public UISprite DayPoint;
      public UISprite DayPointRewardIcon;

      public override void SetDayVisited() {
         if (DayPointRewardIcon != null) {
            // Does nothing when no reward icon is assigned. The Animation component must sit two
            // levels above the icon.
            DayPointRewardIcon.gameObject.transform.parent.transform.parent.GetComponent<Animation>().Play();
         }
      }

      public override void SetDayVisitedWithoutAnimation() {
         if (DayPointRewardIcon != null) {
            // DayPoint is touched only when the icon exists, so it must also be assigned in that
            // case.
            DayPointRewardIcon.gameObject.transform.parent.transform.localScale = Vector3.one;
            DayPoint.color = Color.red;
         }
      }
   }
}
