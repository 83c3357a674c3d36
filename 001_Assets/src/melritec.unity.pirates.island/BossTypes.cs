/*
 * Lists fifteen boss kinds, numbered 0 to 14 in declaration order; each numbered-suffix name is a
 * value of its own.
 */
namespace melritec.unity.pirates.island
{
	public enum BossTypes
	{
		LightBoss,
		SupportBoss,
		ArtilleryBoss,
		AssaultBoss,
		HeavyBoss,
		ArtilleryBoss2,
		AssaultBoss2,
		HeavyBoss2,
		LightBoss2,
		ScoutBoss2,
		SharkBoss3,
		BlackPearlBoss3,
		ArtilleryBoss3,
		DragonBoss3,
		VampireBoss3
	}
}
