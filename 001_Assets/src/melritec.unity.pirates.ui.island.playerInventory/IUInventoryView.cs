/*
 * Inventory view contract: show an item prefab at an anchor transform, hide, and toggle input.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.island.playerInventory
{
	public interface IUInventoryView
	{
		void Show(GameObject itemPrefab, Transform positionAnchor);

		void Hide();

		void DisableInput(bool state);
	}
}
