/*
 * Holds the mission details panel's labels, icons and bonus item slots. ClearLabels empties the
 * texts, reactivates every label and icon, recentres the reward group and hides all bonus slots.
 * ShowBonusItems then activates and centres only as many slots as there are items, so it relies on
 * ClearLabels having hidden the rest.
 */
using UnityEngine;
using TMPro;
using melritec.unity.pirates.ui;

namespace melritec.unity.pirates.island
{
	public class SelectMissionInfo : MonoBehaviour
	{
		public TextMeshPro Title;
		public UILabel ObjectivesTitle;
		public UILabel Objectives;
		public UILabel DataTitle;
		public UILabel DataRum;
		public UILabel RewardTitle;
		public UILabel RewardGold;
		public UILabel RewardTrophy;
		public UILabel RewardItemsTitle;
		public UISprite RumIcon;
		public UISprite Reward0;
		public UISprite Reward1;

		public GameObject RewardParent;
		public SelectMissionBonusItem[] BonusItems;

		public void ClearLabels()
		{
			Objectives.text = string.Empty;
			DataRum.text = string.Empty;
			RewardGold.text = string.Empty;
			RewardTrophy.text = string.Empty;
			ObjectivesTitle.gameObject.SetActive(true);
			Objectives.gameObject.SetActive(true);
			DataTitle.gameObject.SetActive(true);
			DataRum.gameObject.SetActive(true);
			RewardTitle.gameObject.SetActive(true);
			RewardTrophy.gameObject.SetActive(true);
			RewardGold.gameObject.SetActive(true);
			RumIcon.gameObject.SetActive(true);
			Reward0.gameObject.SetActive(true);
			Reward1.gameObject.SetActive(true);
			RewardItemsTitle.gameObject.SetActive(true);
			RewardParent.transform.localPosition = new Vector3(0f, 0f, 0f);
			foreach (SelectMissionBonusItem bonusItem in BonusItems)
			{
				bonusItem.gameObject.SetActive(false);
				bonusItem.transform.localPosition = Vector3.zero;
			}
		}

		public void ShowBonusItems(InventoryItemType[] items)
		{
			// Slot width comes from the first slot, so BonusItems needs at least one entry even
			// when items is empty, and at least as many entries as items.
			float itemWidth = BonusItems[0].ItemIcon.localSize.x;
			float space = 15f;
			// The starting offset centres the row on zero: a width of 60, spacing of 15 and three
			// items give x = -75, then 0 and 75.
			float x = -(itemWidth + space) / 2f * (items.Length - 1);
			for (int i = 0; i < items.Length; i++)
			{
				// Only x changes, so each slot keeps its own height and depth.
				BonusItems[i].transform.localPosition = new Vector3(x, BonusItems[i].transform.localPosition.y, BonusItems[i].transform.localPosition.z);
				x += itemWidth + space;
				BonusItems[i].gameObject.SetActive(true);
				BonusItems[i].Init(items[i]);
			}
		}
	}
}
