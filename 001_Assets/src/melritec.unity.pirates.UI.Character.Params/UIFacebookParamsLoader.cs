/*
 * Loads a character's Facebook icon into an NGUI texture. SetTexture stores the target and calls
 * LoadIcon, which creates a throwaway GameObject carrying a UIButtonClick only to run the
 * FacebookIconLoader coroutine. LoadIconCallback then assigns the downloaded texture and destroys
 * that host object. Subclasses supply the shown name and icon name.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.ui.waitingScreen;
using melritec.unity.pirates.ui;

namespace melritec.unity.pirates.UI.Character.Params
{
    public abstract class UIFacebookParamsLoader : IUICharacterParams , IFacebookIconLoader
    {
		private UITexture m_CharacterFacebookIcon;
		private UIButtonClick m_CoroutineObj;
		
		public abstract string GetName(string heroName);
		
		
		public abstract string GetIconName();
		public void SetTexture(UITexture texture, string textureName)
		{
			// An empty name skips loading, so the target keeps its current texture.
			if(textureName != string.Empty)
			{
				m_CharacterFacebookIcon = texture;
				LoadIcon(textureName, 0);
			}
		}
		
		public void LoadIcon(string playerID, int index)
		{
			GameObject newObj = new GameObject();
			m_CoroutineObj = newObj.AddComponent<UIButtonClick>();
			m_CoroutineObj.StartCoroutine(FacebookIconLoader.Instance.LoadFacebookIcon(playerID, index, LoadIconCallback, true));
		}
		
		public void LoadIconCallback(Texture2D texture, int index, string playerID)
		{
			m_CharacterFacebookIcon.mainTexture = texture;
			Object.Destroy(m_CoroutineObj.gameObject);
		}
		
		public void ClearTextures()
		{
			FacebookIconLoader.Instance.ClearTextures();
		}
		
		private void OnDestroy()
		{
			ClearTextures();
		}
    }
}
