/*
 * Enemy character info that shows the given hero name unchanged and picks the icon from a
 * two-entry table by avatar index.
 */
using UnityEngine;
using melritec.unity.pirates.UI.Character.Params;

namespace melritec.unity.pirates.Battle.UI.Character.Params
{
	public class UIEnemyCharacterParams : UIFacebookParamsLoader
	{
		int m_AvatarIndex = 0;

        string[] m_EnemyHeroAvatarNames = { "pvp_hero", "ico_cap_1" };
	
		public UIEnemyCharacterParams(int avatarIndex)
		{
			m_AvatarIndex = avatarIndex;
		}

		public override string GetName(string heroName)
		{
			return heroName;
		}

		public override string GetIconName()
		{
			// Only avatar indexes 0 and 1 are valid; any other value throws
			// IndexOutOfRangeException.
			return m_EnemyHeroAvatarNames[m_AvatarIndex];
		}
	}
}
