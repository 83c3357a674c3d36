/*
 * Pirate stash upgrade row: health 0 and Gold cost, plus gold and rum capacity read from
 * goldCapacity and rumCapacity.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class PirateStashUpgradesData : BaseUpgradesData
	{
		public int GoldCapacity;
		public int RumCapacity;
		
		public PirateStashUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.PirateStash, level, 0, data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{
			
			GoldCapacity = data.GetInt("goldCapacity");
			RumCapacity = data.GetInt("rumCapacity");
			
		}
	}
}
