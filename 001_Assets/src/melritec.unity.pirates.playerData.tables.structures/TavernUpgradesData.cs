/*
 * Tavern upgrade row with no fields of its own, tagged StructureType.Guild, with health 0 and paid
 * in Gold.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class TavernUpgradesData : BaseUpgradesData
	{
		public TavernUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.Guild, level, 0, 
				  data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{ }
	}
}
