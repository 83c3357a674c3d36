/*
 * A bonus reward icon on the mission info panel. Init shows the sprite named after the item type,
 * so each enum name must match a sprite. A click opens an info window whose text key is the type
 * name plus Description, and its close action hides the top window.
 */
using UnityEngine;

using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui
{
	public class SelectMissionBonusItem : MonoBehaviour
	{
		public UISprite ItemIcon;
		public UIButtonClick ButtonInfo;
		
		private InventoryItemType m_ItemType;
		// Use this for initialization
		void Start ()
		{
			ButtonInfo.AddCallback(ButtonHandler);
		}

		public void Init(InventoryItemType itemType)
		{
			ItemIcon.spriteName = itemType.ToString();
			m_ItemType = itemType;
		}

		private void ButtonHandler(object sender)
		{
			IslandWindowsManager.Instance.ShowInfoWindowWithClose(LocalizationManager.GetText("ItemInfoTitle"),
			                                                      LocalizationManager.GetText(m_ItemType + "Description"), (a)=>
			{
				IslandWindowsManager.Instance.HideWindowOnTop();
			});
		}
	}
}
