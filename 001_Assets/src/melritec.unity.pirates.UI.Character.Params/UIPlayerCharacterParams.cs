/*
 * Player variant of the loader: the hero name passes through unchanged, and the constructor's
 * avatar index picks the icon name from a fixed two-entry table.
 */
namespace melritec.unity.pirates.UI.Character.Params
{
    public class UIPlayerCharacterParams : UIFacebookParamsLoader
    {
		private int m_AvatarIndex;
		private string[] m_HeroAvatarNames = new string[] { "ico_cap", "ico_cap_1" };

		public UIPlayerCharacterParams(int avatarIndex)
		{
			m_AvatarIndex = avatarIndex;
		}

		public override string GetName(string heroName)
		{
			return heroName;
		}

		public override string GetIconName()
		{
			// The avatar index must be 0 or 1; any other value throws IndexOutOfRangeException
			// here.
			return m_HeroAvatarNames[m_AvatarIndex];
		}
    }
}
