/*
 * Two currency kinds: Free is 0 and Crystals is 1.
 */
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.wheelOgFortune
{
	public enum CurrencyType
	{
		Free,
		Crystals
	}
}
