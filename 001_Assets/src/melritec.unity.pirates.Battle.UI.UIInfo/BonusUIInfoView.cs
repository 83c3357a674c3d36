/*
 * Fills the bonus-mission info panel through the base ShowInfo with a zero last argument, then
 * sets the item and title labels.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo
{
	public class UIBonusInfo : UITimerInfoBuyTime
	{
		public UILabel ItemText;

		public void ShowInfo(string[] objectives, int goldReward, int battleTimeSec)
		{
			ShowInfo(MissionTypes.BonusMission, objectives, goldReward, battleTimeSec, 0);

			ItemText.text = LocalizationManager.GetText("ItemText");

			TitleText.text = LocalizationManager.GetText("SinglePlayerTitle");
		}
	}
}
