/*
 * Builder hut upgrade row: base values come from the SFSObject with health 0 and are paid in
 * Crystals rather than Gold, plus the builder count.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class BuilderHutUpgradesData : BaseUpgradesData
	{
		public int BuildersCount;

		public BuilderHutUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.BuilderHut, level, 0, data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Crystals)
		{
			
			BuildersCount = data.GetInt("builderCount");

		}
	}
}
