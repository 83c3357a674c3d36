/*
 * Shows a guild emblem on the Icon object by writing a decal texture, a decal color and a
 * background color into its renderer's material; Awake hides the icon until BuildIcon has applied
 * all three.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
	public class GuildIconController : MonoBehaviour
	{
		public GameObject Icon;

        private void Awake()
        {
            Icon.SetActive(false);
        }

		public void BuildIcon(GuildIconCostumizer.GuildIconData iconData)
		{
			SetDecalTexture(iconData.DecalTextureType);
			SetDecalColor(iconData.DecalColorType);
			SetBackgroundColor(iconData.BackgroundColorType);
            Icon.SetActive(true);
		}
		
		public void SetDecalTexture(GuildIconCostumizer.DecalTextureTypes decalType)
		{
			// Reading Renderer.material gives this renderer its own material instance, so the
			// texture and colors set here stay on this icon.
			Icon.GetComponent<Renderer>().material.SetTexture("_DecalTex", GuildIconCostumizer.GetDecalByType(decalType));
		}
		
		public void SetDecalColor(GuildIconCostumizer.DecalColorTypes colorType)
		{
			Icon.GetComponent<Renderer>().material.SetColor("_DecalColor", GuildIconCostumizer.GetDecalColorByType(colorType));
		}
		
		public void SetBackgroundColor(GuildIconCostumizer.BackgroundColorTypes colorType)
		{
			Icon.GetComponent<Renderer>().material.SetColor("_MainColor", GuildIconCostumizer.GetBackgroundColorByType(colorType));
		}
	}
}
