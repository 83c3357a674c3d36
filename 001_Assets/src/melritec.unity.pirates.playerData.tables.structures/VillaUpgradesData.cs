/*
 * Villa row with gold capacity and hourly gold output; ProductionRateTime of 3600 makes the rate
 * cover one hour in seconds.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class VillaUpgradesData : ResourceStructuresUpgradeData
	{
		
		public VillaUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.Villa, level, 0, data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{
			
			MaxCapacity = data.GetInt("goldCapacity");
			ProductionRate = data.GetInt("goldProductionInHour");
			ProductionRateTime = 3600;
			
		}
	}
}
