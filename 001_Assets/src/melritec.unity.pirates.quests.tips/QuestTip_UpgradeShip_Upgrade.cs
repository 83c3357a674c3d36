/*
 * Tip that points left at the money upgrade button's child sprite and completes when that button
 * is clicked.
 */
using UnityEngine;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.ui.island.shipUpgrade;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_UpgradeShip_Upgrade: QuestTip
	{

		public QuestTip_UpgradeShip_Upgrade (System.Action onFinished, GameObject target = null)
			:base(onFinished, target)
		{
		}
		public override void Execute ()
		{
			UIShipUpgrade.Instance.UpgradeButtonMoney.AddCallback(ExecuteHandler);
			
			// GetComponentInChildren checks the button's own object first. m_Target stays as given
			// to the constructor, and the controller's click check uses that object.
			TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.UpgradeButtonMoney.transform.GetComponentInChildren<UISprite>().gameObject, melritec.unity.pirates.windows.informationWindows.RelativeDirections.Left);
		}
		public override void ExecuteHandler(System.Object sender)
		{
			UIShipUpgrade.Instance.UpgradeButtonMoney.RemoveCallback(ExecuteHandler);
			TutorialUtils.Instance.HideTutorialMovingObject();
			CallEvent();
		}
	}
}
