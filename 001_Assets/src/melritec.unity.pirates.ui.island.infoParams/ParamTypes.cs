/*
 * Enumerates parameter kinds, where several later names reuse earlier values.
 */
namespace melritec.unity.pirates.ui.island.infoParams
{
	public enum ParamTypes
	{
		Body,
		GunPowder,
		Cannons,
		Sail,
		HealPower,
		PassiveSkill,
		Max,
		/// <summary>
		/// Aliases add no new values, so Impact equals Cannons, which is 2.
		/// </summary>
		Impact = Cannons,
		Lethality = GunPowder,
		Move = Sail,
		Repair = HealPower
	}
}
