/*
 * Abstract row of a structure upgrade table, holding the values every structure level shares:
 * type, level, health, build time and cost, required port level and the resource paid to build.
 */
namespace melritec.unity.pirates.playerData.tables.structures {
	public abstract class BaseUpgradesData
	{

		public StructureTypes StructureType;
		public int Level;
		public int Health;
		public int BuildTime;
		public int BuildCost;

		public int PortLvl;

		/// <summary>
		/// The constructor always assigns buildResType, replacing this Gold default.
		/// </summary>
		public ResourceTypes BuildResourceType = ResourceTypes.Gold;
		
		public BaseUpgradesData(StructureTypes structureType, int level, int health, int buildTime, int buildCost, int portLevel, ResourceTypes buildResType) {
			StructureType = structureType;
			Level = level;
			Health = health;
			BuildTime = buildTime;
			BuildCost = buildCost;
			PortLvl = portLevel;
			BuildResourceType = buildResType;
		}
	}
}
