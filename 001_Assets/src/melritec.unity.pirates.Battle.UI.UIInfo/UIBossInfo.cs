/*
 * Fills the boss mission's intro panel. Objectives, gold and battle time go through the buy-time
 * base with zero time purchases used, then the trophy win and loss labels and the localized title
 * are set.
 */
using melritec.unity.pirates;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public class UIBossInfo : UITimerInfoBuyTime {
		public UILabel TrophyText;
		public UILabel TrophyLostText;

        public virtual void ShowInfo(string[] objectives, int goldReward, int trophyWin, int trophyLost, int battleTimeSec)
        {
            ShowInfo(MissionTypes.BossMission, objectives, goldReward, battleTimeSec, 0);
            TrophyText.text = trophyWin.ToString();
            TrophyLostText.text = "(-" + trophyLost + ")";
            TitleText.text = LocalizationManager.GetText("SinglePlayerTitle");
        }
	}
}
