/*
 * Tip that points right at the upgrade button chosen by the upgrade type and completes when that
 * button is clicked.
 */
using UnityEngine;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.ui.island.shipUpgrade;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_UpgradeShip_SelectUpgrade: QuestTip
	{
		UpgradeTypes m_UType;
		
		public QuestTip_UpgradeShip_SelectUpgrade (UpgradeTypes uType, System.Action onFinished, GameObject target = null)
			:base(onFinished, target)
		{
			m_UType = uType;
		}
		public override void Execute ()
		{
				// The enum value is cast to an index into UpgradeButtons, so the button order must
				// follow UpgradeTypes; for example, value 2 uses the third button.
				UIShipUpgrade.Instance.UpgradeButtons[(int)m_UType].ClickHandler.AddCallback(ExecuteHandler);
				m_Target = UIShipUpgrade.Instance.UpgradeButtons[(int)m_UType].ClickHandler.gameObject;
				TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.UpgradeButtons[(int)m_UType].ClickHandler.gameObject, melritec.unity.pirates.windows.informationWindows.RelativeDirections.Right);
		}
		public override void ExecuteHandler(System.Object sender)
		{
			// The same index removes the callback, so m_UType must be unchanged since Execute.
			UIShipUpgrade.Instance.UpgradeButtons[(int)m_UType].ClickHandler.RemoveCallback(ExecuteHandler);
			TutorialUtils.Instance.HideTutorialMovingObject();
			CallEvent();
		}
	}
}
