/*
 * Enumerates active skill kinds, numbered from zero in declaration order.
 */
namespace melritec.unity.pirates.activeSkills
{
	public enum ActiveSkillType
	{
		Healing,
		Meteorite,
		Freeze,
		Luck,
		Lightning,
		WetPowder,
		Recovery,
		Kraken,
		Petrification,
		Influence,
		DevilFish,
		Resurrection,
		SelfDestroy,
		FireStorm,
		/// <summary>
		/// Max is 14, equal to the number of entries before it.
		/// </summary>
		Max
	}
}
