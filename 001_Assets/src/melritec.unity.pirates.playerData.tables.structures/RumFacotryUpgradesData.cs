/*
 * Rum factory row with rum capacity and hourly output. ProductionRateTime of 3600 sets the rate's
 * period to one hour in seconds, so a rate of 120 means 120 rum per 3600 s.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class RumFacotryUpgradesData : ResourceStructuresUpgradeData
	{
		
		public RumFacotryUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.RumFactory, level, 0, data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{
			
			MaxCapacity = data.GetInt("rumCapacity");
			ProductionRate = data.GetInt("rumProductionInHour");
			ProductionRateTime = 3600;
			
		}
	}
}
