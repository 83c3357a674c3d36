using UnityEngine;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.quests.tips;
using melritec.unity.pirates.ui.island.playerInventory;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_Items_CollectionShow : UIQuestTip
	{
		InventoryItemType	m_ItemType;

		public QuestTip_Items_CollectionShow (InventoryItemType iItemType, System.Action onFinished, GameObject target = null)
			:base(onFinished, target)
		{
			m_ItemType = iItemType;
		}
		public override void Execute ()
		{
			UIInventoryCollectionsView inventoryView = UIPlayerInventory.Instance.SelectedView as UIInventoryCollectionsView;
			// Any other view shows no arrow and never calls the finish callback.
			if (inventoryView != null)
			{
				UICollection col = inventoryView.FocusOnItem(m_ItemType);
				m_Target = col.CollectButton.gameObject; //since the Update in Inventory View is not done right at this point. This is used to recognise the proper button GameObject for UIInputManager parentCheck

				// A hidden collect button can't be clicked, so the step ends at once. m_UIButton
				// is set first so the base teardown can use it.
				if (col.CollectButton.gameObject.activeSelf)
				{
					// Stops the button's animation while the arrow points at it.
					col.CollectButton.gameObject.GetComponent<Animation>().enabled = false;
					base.Execute();
				}
				else
				{
					m_UIButton = col.CollectButton;
					ExecuteHandler(null);
                }
			}
		}
		public override void ExecuteHandler(System.Object sender)
		{
			// The base removes the callback and hides the arrow before the next step runs.
			base.ExecuteHandler(sender);
			CallEvent();
		}
	}
}
