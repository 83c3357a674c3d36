/*
 * Tip for the ship upgrade window that selects the first cell holding the given ship type. It
 * points an arrow at that cell and completes on the window's next ship-select event.
 */
using UnityEngine;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.ui.island.shipUpgrade;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_UpgradeShip_SelectShip: QuestTip
	{
		ShipTypes m_ShipType;

		public QuestTip_UpgradeShip_SelectShip (ShipTypes sType, System.Action onFinished, GameObject target = null)
			:base(onFinished, target)
		{
			m_ShipType = sType;
		}
		public override void Execute ()
		{
			// The flag limits the arrow and selection to the first match, while the loop still
			// visits every cell.
			bool shipSelected = false;
			for(int i = 0; i < UIShipUpgrade.Instance.ShipSelection.CellsList.Count; i++)
			{
				if(UIShipUpgrade.Instance.ShipSelection.CellsList[i].UnitInCell.ShipType == m_ShipType && !shipSelected)
				{
					m_Target = UIShipUpgrade.Instance.ShipSelection.CellsList[i].gameObject;
					TutorialUtils.Instance.ShowGUITutorialArrow(UIShipUpgrade.Instance.ShipSelection.CellsList[i].gameObject, melritec.unity.pirates.windows.informationWindows.RelativeDirections.Top);
					// Selection happens before subscribing, so if SelectUnit raises OnShipSelect
					// synchronously, that does not complete the tip.
					UIShipUpgrade.Instance.ShipSelection.SelectUnit(UIShipUpgrade.Instance.ShipSelection.CellsList[i], true);
					shipSelected = true;
				}
			}
			// Subscribed even when no cell matched.
			UIShipUpgrade.Instance.OnShipSelect += OnUnitSelected;
		}
		public override void ExecuteHandler(System.Object sender)
		{
			UIShipUpgrade.Instance.OnShipSelect -= OnUnitSelected;
			TutorialUtils.Instance.HideTutorialMovingObject();
			CallEvent();
		}

		void OnUnitSelected()
		{
			ExecuteHandler(null);
		}
	}
}
