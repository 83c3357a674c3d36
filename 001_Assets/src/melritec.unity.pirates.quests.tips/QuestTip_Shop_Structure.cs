/*
 * Guides the player in the island shop to one item: Execute takes the shop tab whose type matches,
 * finds the button of the item with the wanted structure type, puts a tutorial arrow above it,
 * scrolls the shop to it and adds a callback to it. When that callback fires, ExecuteHandler hides
 * the arrow, finds the same button again to take the callback off, then calls CallEvent. The
 * hero-item subclass changes only how a button is matched, by inventory item type. Execute must
 * run first so the callback exists to fire.
 */
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_Shop_Structure: QuestTip
	{
		protected StructureTypes 		m_TargetType = StructureTypes.Max;
		protected IslandShopManager.TabTypes	m_TabType = IslandShopManager.TabTypes.Max;

		public QuestTip_Shop_Structure (IslandShopManager.TabTypes tabType, StructureTypes targetType, System.Action onFinished, GameObject target = null)
			:base(onFinished, target)
		{
			m_TargetType = targetType;
			m_TabType = tabType;
		}
		public override void Execute ()
		{
			IslandShopTab targetTab = null;
			// If several tabs share the type, the last one wins.
			foreach (IslandShopTab t in IslandShopManager.Instance.ContentTabs) 
			{
				if(t.Type == m_TabType)
					targetTab = t;
			}
			UIButtonClick item = FindItem(targetTab, true);

			if (item != null) 
			{
				m_Target = item.gameObject;
				TutorialUtils.Instance.ShowGUITutorialArrow(m_Target, RelativeDirections.Top);
				item.AddCallback(ExecuteHandler);
				// The cast applies to x before the division, so x = 1250.7 gives 1250 / 500 = 2 as
				// the item index.
				IslandShopManager.Instance.FocusOnItem(m_TabType, (int)item.transform.localPosition.x / 500, false);
			} 
			else 
			{
				// With no matching item, the moving tutorial object is hidden and no callback is
				// added.
				TutorialUtils.Instance.HideTutorialMovingObject();
			}
		}

		protected virtual UIButtonClick FindItem(IslandShopTab targetTab, bool disableInput)
		{
			UIButtonClick result = null;
			IslandBuildingShopItem item = null;
			// Every item is checked, so the last matching button is returned.
			foreach (UIButtonClick i in targetTab.Items) 
			{
				if(i == null)
					continue;
				item = i.GetComponent<IslandBuildingShopItem>();
	
				if(item != null && item.StructureType == m_TargetType)
				{
					result = item.GetComponent<UIButtonClick>();
					Debug.Log("Add arrow for " + result);
				}
			}
			return result;
		}

		public override void ExecuteHandler(System.Object sender)
		{
			TutorialUtils.Instance.HideTutorialMovingObject();

			IslandShopTab targetTab = null;
			foreach (IslandShopTab t in IslandShopManager.Instance.ContentTabs) 
			{
				if(t.Type == m_TabType)
					targetTab = t;
			}
			// Repeats the lookup so the callback comes off the same button; CallEvent still runs
			// if none is found.
			UIButtonClick item = FindItem(targetTab, false);
			if (item != null)
				item.RemoveCallback(ExecuteHandler);
			CallEvent();
		}
	}

	class QuestTip_Shop_HeroItem: QuestTip_Shop_Structure
	{
		InventoryItemType m_ItemType = InventoryItemType.Max;
		public QuestTip_Shop_HeroItem (IslandShopManager.TabTypes tabType, InventoryItemType itemType, System.Action onFinished, GameObject target = null)
			: base(tabType, StructureTypes.Max, onFinished, target)
		{
			m_ItemType = itemType;
		}

		protected override UIButtonClick FindItem(IslandShopTab targetTab, bool disableInput)
		{
			UIButtonClick result = null;
			IslandHeroItemsShopItem item = null;
			foreach (UIButtonClick i in targetTab.Items) 
			{
				if(i == null)
					continue;
				item = i.GetComponent<IslandHeroItemsShopItem>();

				if(item != null && item.ItemType == m_ItemType)
				{
					result = item.GetComponent<UIButtonClick>();
				}
			}
			return result;
		}
	}
}
