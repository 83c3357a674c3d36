/*
 * Battle HUD variant that, after the base start, activates the attack unit selection panel and
 * shows it for the starting player.
 */
using UnityEngine;

using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.ui.shipManager;

namespace melritec.unity.pirates.Battle.UI
{
	public class MainUIAttackSelection : MainUIAutocontrol
	{
		public UIAttackUnitSelection	AttackUnitSelection;

		public MainUIAttackSelection()
		{
		}

		public override void StartBattle(BattlePlayer player)
		{
			base.StartBattle(player);

			AttackUnitSelection.gameObject.SetActive(true);
			AttackUnitSelection.Show(player);
		}
	}
}
