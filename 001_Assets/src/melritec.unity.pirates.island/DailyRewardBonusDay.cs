/*
 * Fills one bonus day cell of the daily reward view: the extra reward's amount and resource icon,
 * the stairway sprite and the second-reward label colour once the day is reached, and the
 * extra-reward animation. As overrides of BaseDailyRewardDay, these methods are invoked from
 * outside, which decides when a day counts as visited and whether it animates.
 */
using melritec.unity.pirates.wheelOgFortune;
using UnityEngine;

namespace melritec.unity.pirates.island {
   public class DailyRewardBonusDay : BaseDailyRewardDay {

      public UILabel BonusLabel;
      public UILabel RewardTwoLabel;
      public UISprite BonusIcon;
      public UISprite Stairway;
      public bool SmallStairway = true;
      /// <summary>
      /// Fully opaque tint given to RewardTwoLabel once the day is visited.
      /// </summary>
      private Color m_RewardTwoColor = new Color(0.007843138f, 0.6156863f, 0.1647059f, 1.0f);
      public Animation AdditionalRewardAnimationController;

      /// <summary>
      /// Swaps the stairway to its visited sprite, small or big per SmallStairway, and plays the
      /// Animation on the stairway's parent object; with no Stairway assigned nothing changes.
      /// </summary>
      public override void SetDayVisited() {
         if (Stairway != null) {
            if (SmallStairway) Stairway.spriteName = SMALL_STAIRWAY_VISITED;
            else Stairway.spriteName = BIG_STAIRWAY_VISITED;

            RewardTwoLabel.color = m_RewardTwoColor;
            Stairway.gameObject.transform.parent.GetComponent<Animation>().Play();
         }
      }

      /// <summary>
      /// Same visible end state as SetDayVisited, but the parent animation is not played.
      /// </summary>
      public override void SetDayVisitedWithoutAnimation() {
         if (Stairway != null) {
            if (SmallStairway) Stairway.spriteName = SMALL_STAIRWAY_VISITED;
            else Stairway.spriteName = BIG_STAIRWAY_VISITED;
            RewardTwoLabel.color = m_RewardTwoColor;
         }
      }


      public override void SetAdditionalData(DailyRewardAdditionalBonus data) {
         // An amount of zero or less hides both the bonus label and the icon instead of filling
         // them.
         if (data.Amount > 0) {
            BonusLabel.text = data.Amount.ToString();
            BonusIcon.spriteName = Utils.GetResourceSpriteName(data.ResourceType);
            // Each listed resource gets its own icon size; any other resource type keeps the
            // icon's current dimensions.
            switch (data.ResourceType) {
               case ResourceTypes.Crystals:
                  BonusIcon.SetDimensions(70, 88);
                  break;
               case ResourceTypes.Gold:
                  BonusIcon.SetDimensions(80, 82);
                  break;
               case ResourceTypes.Rum:
                  BonusIcon.SetDimensions(70, 100);
                  break;
            }
         } else {
            BonusLabel.gameObject.SetActive(false);
            BonusIcon.gameObject.SetActive(false);
         }
      }

      public override void PlayAdditionalRewardAnimation() {
         AdditionalRewardAnimationController.Play();
      }

      public override void HideAdditionalRewardAnimationController() {
         AdditionalRewardAnimationController.gameObject.SetActive(false);
      }
   }
}
