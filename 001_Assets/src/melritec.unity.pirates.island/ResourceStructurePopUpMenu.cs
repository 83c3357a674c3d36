/*
 * A pop-up menu for resource structures, holding a background, an icon, and single and double glow
 * objects for coins and rum.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
	public class ResourceStructurePopUpMenu : ObjectPopUpMenu
    {
        public UISprite BG;
        public UISprite Icon;
        public GameObject CoinGlowEffect;
        public GameObject CoinDoubleGlowEffect;
        public GameObject RumGlowEffect;
        public GameObject RumDoubleGlowEffect;
	}
}
