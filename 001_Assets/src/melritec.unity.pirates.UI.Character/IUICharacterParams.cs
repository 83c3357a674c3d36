/*
 * Declares what a UI character supplies: an icon name, a texture assignment and a display name.
 */
namespace melritec.unity.pirates.UI.Character
{

	public interface IUICharacterParams
	{
		string GetIconName();
		void SetTexture(UITexture texture, string textureName);
		string GetName(string heroName);
	}

}
