/*
 * Supplies single-mission character info: a localized boss name that ignores heroName, a constant
 * icon name and no texture handling.
 */
using melritec.unity.pirates.UI.Character;

namespace melritec.unity.pirates.Battle.UI.Character.Params
{
	public class UISingleCharacterParams : IUICharacterParams
	{
		public UISingleCharacterParams()
		{
		}

		public string GetName(string heroName)
		{
			return LocalizationManager.GetText("SingleMissionBossName");
		}

		public string GetIconName()
		{
			return "single_hero";
		}

		public void SetTexture(UITexture texture, string textureName)
		{
		}
	}
}
