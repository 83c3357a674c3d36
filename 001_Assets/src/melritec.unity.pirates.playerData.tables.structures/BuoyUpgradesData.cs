/*
 * Buoy upgrade row. Unlike the bombs, health comes from the data's health key; it adds a base
 * repair gold cost and a per-second repair rate read as a double.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures 
{
	public class BuoyUpgradesData : BaseUpgradesData
	{
		public int RepairGoldBase;
		public double RepairPerSeconds;
		
		public BuoyUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.Buoy, level, data.GetInt("health"), data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{

			RepairGoldBase = data.GetInt("repairGoldBase");
			RepairPerSeconds = data.GetDouble("repairHealthPerSec");

		}
	}
}
