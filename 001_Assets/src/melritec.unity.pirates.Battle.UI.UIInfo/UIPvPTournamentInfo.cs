/*
 * Fills the tournament intro panel through the multiplayer base with a gold reward of zero, then
 * hides the reward label and money display.
 */
using melritec.unity.pirates;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public class UIPvPTournamentInfo : BaseUIMultiplayerInfo {
        public void ShowInfo(string[] objectives, int battleTimeSec, int placeShipsTime, long createBattleDate)
        {
            ShowInfo(objectives, 0, battleTimeSec, placeShipsTime, createBattleDate);
            RewardLabel.gameObject.SetActive(false);
            RewardMoney.gameObject.SetActive(false);
        }
    }
}
