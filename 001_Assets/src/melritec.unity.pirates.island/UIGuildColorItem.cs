/*
 * Holds the icon and background sprites of one guild colour entry, together with the background or
 * decal colour type it carries.
 */
using UnityEngine;


using UnityEngine;

namespace melritec.unity.pirates.island
{
public class UIGuildColorItem : MonoBehaviour
{
	#region Public Properties...
	public UISprite Icon;
	public UISprite BG;
	#endregion

	public GuildIconCostumizer.BackgroundColorTypes BackgroundItemType { get; set; }

	public GuildIconCostumizer.DecalColorTypes DecalItemType { get; set; }
}
}
