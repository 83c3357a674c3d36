/*
 * Tip that finds the first equipment-tab cell with an item of the given type, points an arrow at
 * it, and completes when the character window reports an equip. If no cell matches and no target
 * was passed, it completes at once.
 */
using UnityEngine;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.quests.tips;
using melritec.unity.pirates.ui.island.playerCharacter;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_Items_Equip : QuestTip
	{
		InventoryItemType	m_ItemType;

		public QuestTip_Items_Equip (InventoryItemType itemType, System.Action onFinished, GameObject target = null)
			:base(onFinished, target)
		{
			m_ItemType = itemType;
		}
		public override void Execute ()
		{
			foreach (var cell in UIPlayerChatacter.Instance.TabEquipement.ItemsController.InventoryCells)
			{
				if(cell != null && cell.ItemInCell != null && cell.ItemInCell.ItemType == m_ItemType)
				{
					m_Target = cell.gameObject;
					break;
				}
			}
			// m_Target may still hold the constructor's object when no cell matched, and the arrow
			// then goes there.
			if(m_Target != null)
			{
				TutorialUtils.Instance.ShowGUITutorialArrow(m_Target, melritec.unity.pirates.windows.informationWindows.RelativeDirections.Top);
				UIPlayerChatacter.Instance.OnItemEquiped += OnItemEquiped;
			}
			else
			{
				ExecuteHandler(null);
            }
		}
		public override void ExecuteHandler(System.Object sender)
		{
			// On the no-match path nothing was added, and removing an absent handler does nothing.
			UIPlayerChatacter.Instance.OnItemEquiped -= OnItemEquiped;
			TutorialUtils.Instance.HideTutorialMovingObject();
			CallEvent();
		}

		void OnItemEquiped()
		{
			ExecuteHandler(null);
		}
	}
}
