/*
 * Fills the multiplayer intro panel. It sets the trophy win and loss labels and the localized item
 * text, then hands objectives, gold, battle time, ship-placement time and creation date to the
 * multiplayer base.
 */
using melritec.unity.pirates;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public class UIMultiplayerInfo : BaseUIMultiplayerInfo {
        public UILabel TrophyText;
		public UILabel TrophyLostText;
        public UILabel ItemText;
        
		public void ShowInfo(string[] objectives, int goldReward, int trophyWin, int trophyLost, int battleTimeSec, int placeShipsTime, long createBattleDate)
		{
			TrophyText.text = trophyWin.ToString();
			// The loss is shown with a minus in parentheses, e.g. 12 becomes (-12).
			TrophyLostText.text = string.Format("(-{0})", trophyLost);

            ItemText.text = LocalizationManager.GetText("ItemText");

            ShowInfo(objectives, goldReward, battleTimeSec, placeShipsTime, createBattleDate);
		}
	}
}
