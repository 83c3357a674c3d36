/*
 * Holds the label and icon of one guild bonus badge, which UICharacterSkills fills in after
 * instantiating the prefab.
 */
using UnityEngine;

namespace melritec.unity
{
	public class UIGuildInfo : MonoBehaviour
	{
		public UILabel	Label;
		public UISprite	Icon;

		public UIGuildInfo()
		{
		}
	}
}
