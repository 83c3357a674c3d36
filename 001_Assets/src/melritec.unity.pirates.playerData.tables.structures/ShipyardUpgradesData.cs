/*
 * Shipyard upgrade row: health, build values and port level come from the SFSObject with Gold
 * cost, plus experience for destruction. It shares StructureType.Shipyard with DockUpgradeData.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class ShipyardUpgradesData : BaseUpgradesData
	{
		public int ExperienceForDestruction;
		
		public ShipyardUpgradesData(SFSObject data, int level)
			: base(StructureTypes.Shipyard, level, data.GetInt("health"), data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{
			ExperienceForDestruction = data.GetInt("experienceForDestruction");
		}
	}
}
