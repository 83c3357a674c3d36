/*
 * Fills in one laboratory list entry by comparing its required level with the laboratory's current
 * level, then showing either a red locked title and requirement or the ship type's localized name.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using UnityEngine;
namespace melritec.unity.pirates.island
{ 
    
	public class IslandLaboratoryItem : MonoBehaviour {

		public UILabel Name;
		public UILabel Level;

		public UISprite Icon;
		public UISprite IconBG;

		public ShipTypes ShipType;

		public UIButtonClick Click;

		public int LevelRequire;
		public int Cost;

		public bool SkillIsOpen = true;

		public void Init()
		{
			// Equal levels count as unlocked: a requirement of 3 at laboratory level 3 takes the
			// else branch.
			if (LevelRequire > Laboratory.Instance.CurLevel)
			{
				Name.text = LocalizationManager.GetText("TitleLabolatory");
				Name.color = Color.red;
				Level.text = LocalizationManager.GetText("Level") + " " + LevelRequire.ToString();
				Level.color = Color.red;
				SkillIsOpen = false;
				IconBG.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);
			}
			else
			{
				Name.text = LocalizationManager.GetText(ShipType.ToString());
				Level.gameObject.SetActive(false);
			}
			// Set in both branches, so locked entries still show the ship type's icon.
			Icon.spriteName = ShipType.ToString();
		}
	}
}
