/*
 * Supplies boss-mission character info keyed by boss index, which is appended to both the
 * localization key and the icon name; no texture is set.
 */
using UnityEngine;

using melritec.unity.pirates.UI.Character;

namespace melritec.unity.pirates.Battle.UI.Character.Params
{
	public class UIBossCharacterParams : IUICharacterParams
	{
		private int	m_BossIndex;

		public UIBossCharacterParams(int bossIndex)
		{
			m_BossIndex = bossIndex;
		}

		public string GetName(string heroName)
		{
			return LocalizationManager.GetText("BossMissionBossName" + m_BossIndex);
		}

		public string GetIconName()
		{
			// For example, a boss index of 2 gives the icon name "boss2".
			return "boss" + m_BossIndex;
		}

		public void SetTexture(UITexture texture, string textureName)
		{
		}
	}
}
