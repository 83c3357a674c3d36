/*
 * Dock upgrade row tagged with StructureType.Shipyard, plus ship capacity. Its build resource is
 * parsed from the buildCurrency string with Enum.Parse, which throws if the text is not a
 * ResourceTypes name.
 */
using System;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class DockUpgradeData : BaseUpgradesData
	{
		public int ShipCapacity;
		
		public DockUpgradeData(SFSObject data, int level) :
			base(StructureTypes.Shipyard, level, data.GetInt("health"), data.GetInt("buildTimeSeconds"), 
				data.GetInt("buildCost"), data.GetInt("portLevel"), (ResourceTypes)Enum.Parse(typeof(ResourceTypes), data.GetUtfString("buildCurrency")))
		{
			ShipCapacity = data.GetInt("shipCapacity");
		}
	}
}
