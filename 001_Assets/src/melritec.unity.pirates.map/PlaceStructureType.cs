/*
 * Enumerates kinds of structure that can be placed on the map, numbered from zero: ports, a
 * shipyard, bombs, a buoy, towers and flags.
 */
namespace melritec.unity.pirates.map
{
	public enum PlaceStructureType
	{
		PiratePort,
		Shipyard,
		BigBomb,
		SmallBomb,
		Buoy,
		MortarTower,
		CannonTower,
		FlagOfChina,
		FlagOfPortugal,
		FlagOfBrazil,
		FlagOfGerman,
		FlagOfCanada,
		FlagOfGreatBritain,
		FlagOfRussian,
		FlagOfUkraine,
		FlagOfJapan,
		FlagOfAustralia,
		FlagOfUsa,
		PirateFlag,
		WhiteFlag
	}
}
