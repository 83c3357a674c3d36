/*
 * Enumerates building parameter kinds, with numbering that starts from one.
 */
namespace melritec.unity.pirates.island
{
	public enum BuildingParamTypes
	{
		/// <summary>
		/// Numbering starts at 1, so HP is 1 and BonusReloadTime is 19, and the default value 0
		/// matches no member.
		/// </summary>
		HP = 1,
		GoldStorage,
		RumStorage,
		Attack,
		ProductionRate,
		Capacity,
		Builder,
		AttackRange,
		PirateStashGoldCapacity,
		PirateStashRumCapacity,
		MagicAttck,
		MagicAttackRange,
		ArmoryType,
		ManufactoryType,
        GuildGold,
        GuildRum,
		ForgeType,
		BonusTime,
		BonusReloadTime
	}
}
