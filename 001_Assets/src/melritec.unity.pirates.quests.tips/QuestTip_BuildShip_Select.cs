/*
 * Tip that points an arrow at the ship-shop cell holding a given ship type and completes when the
 * shop reports a ship selection.
 */
using UnityEngine;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.ui.island.shipShop;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_BuildShip_Select: QuestTip
	{
		ShipTypes m_ShipType;

		public QuestTip_BuildShip_Select (ShipTypes sType, System.Action onFinished, GameObject target = null)
			:base(onFinished, target)
		{
			m_ShipType = sType;
		}
		public override void Execute ()
		{
			// The loop does not stop at a match, so if several cells hold the type, m_Target ends
			// as the last of them.
			for(int i = 0; i < UIShipShop.Instance.ShipSelection.CellsList.Count; i++)
			{
				if(UIShipShop.Instance.ShipSelection.CellsList[i].UnitInCell.ShipType == m_ShipType)
				{
					m_Target = UIShipShop.Instance.ShipSelection.CellsList[i].gameObject;
					TutorialUtils.Instance.ShowGUITutorialArrow(UIShipShop.Instance.ShipSelection.CellsList[i].gameObject, melritec.unity.pirates.windows.informationWindows.RelativeDirections.Top);
				}
			}
			// Subscribed even when no cell matched, so any selection still completes the tip.
			UIShipShop.Instance.OnShipSelect += OnUnitSelected;
		}
		public override void ExecuteHandler(System.Object sender)
		{
			// Break also routes here, so this unsubscribes whether the tip finished or was
			// cancelled.
			UIShipShop.Instance.OnShipSelect -= OnUnitSelected;
			TutorialUtils.Instance.HideTutorialMovingObject();
			CallEvent();
		}

		void OnUnitSelected()
		{
			ExecuteHandler(null);
		}
	}
}
