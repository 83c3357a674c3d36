/*
 * Supplies fixed character info for bonus missions: a localized boss name that ignores heroName, a
 * constant icon name and no texture handling.
 */
using UnityEngine;

using melritec.unity.pirates.UI.Character;

namespace melritec.unity.pirates.Battle.UI.Character.Params
{
	public class UIBonusCharacterParams : IUICharacterParams
	{
		public UIBonusCharacterParams()
		{
		}

		public string GetName(string heroName)
		{
			return LocalizationManager.GetText("BonusMissionBossName");
		}

		public string GetIconName()
		{
			return "bonus_hero";
		}

		public void SetTexture(UITexture texture, string textureName)
		{
		}
	}
}
