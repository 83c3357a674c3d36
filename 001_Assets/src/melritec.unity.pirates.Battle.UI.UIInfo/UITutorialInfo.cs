/*
 * Tutorial intro panel without a timer. It fills objectives and reward through the base and sets
 * the single-player title. On hide it slides itself away with a linear tween and ignores the end
 * date.
 */
using melritec.unity.iTweens;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public class UITutorialInfo : BaseUIInfo {
		protected void ShowInfo(string[] objectives, int goldReward)
        {
            base.ShowInfo(objectives, goldReward);
            TitleText.text = LocalizationManager.GetText("SinglePlayerTitle");
        }

        public override void HideUIInfo(long endBattleDate)
        {
            UIWindowController wndController = gameObject.AddComponent<UIWindowController> ();
            wndController.HideWindow (WindowSlideOffset, iTween.EaseType.linear);
        }
	}
}
