/*
 * Holds the widgets of one guild decal entry, namely icon texture, background, currency, price and
 * text, plus the decal texture type it carries.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
public class UIGuildDecalItem : MonoBehaviour
{
	#region Public Properties...
	public UITexture Icon;
	public UISprite BG;
	public UISprite Currency;
	public UILabel Price;
	public GameObject PriceRoot;
	public UILabel Text;
	#endregion

	public GuildIconCostumizer.DecalTextureTypes DecalType { get; set; }
}
}
