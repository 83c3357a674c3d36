/*
 * Fills the single-player intro panel through the buy-time base as a single-player mission with no
 * time purchases used, then sets the localized title.
 */
using melritec.unity.pirates;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public class UISinglePlayerInfo : UITimerInfoBuyTime {
        public void ShowInfo(string[] objectives, int goldReward, int battleTimeSec)
        {
            ShowInfo(MissionTypes.SinglePlayer, objectives, goldReward, battleTimeSec, 0);
            TitleText.text = LocalizationManager.GetText("SinglePlayerTitle");
        }
  	}
}
