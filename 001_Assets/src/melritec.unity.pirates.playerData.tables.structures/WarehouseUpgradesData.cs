/*
 * Warehouse upgrade row: health 0 and Gold cost, plus gold and rum storage read from goldCapacity
 * and rumCapacity.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class WarehouseUpgradesData : BaseUpgradesData
	{
		public int GoldStorage;
		public int RomeStorage;

		public WarehouseUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.Warehouse, level, 0, data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold) {
			GoldStorage = data.GetInt("goldCapacity");
			RomeStorage = data.GetInt("rumCapacity");
		}
		
	}
}
