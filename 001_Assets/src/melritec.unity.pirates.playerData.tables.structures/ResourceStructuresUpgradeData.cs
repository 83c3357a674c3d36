/*
 * Intermediate row type for producing structures. Its constructor only forwards to the base,
 * leaving MaxCapacity, ProductionRate and ProductionRateTime at zero for subclasses to set.
 */
namespace melritec.unity.pirates.playerData.tables.structures {
	public class ResourceStructuresUpgradeData : BaseUpgradesData
	{

		public int MaxCapacity;
		public int ProductionRate;
		public int ProductionRateTime;
		
		public ResourceStructuresUpgradeData(StructureTypes structureType, int level, int health, int buildTime, int buildCost, int portLevel, ResourceTypes buildResType)
			: base(structureType, level, health, buildTime, buildCost, portLevel, buildResType) {
		}
	}
}
