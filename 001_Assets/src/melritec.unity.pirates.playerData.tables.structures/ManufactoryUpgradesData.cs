/*
 * Another pass-through to GuildBonusesUpgradesData; its structure type comes from the caller, not
 * a constant.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class ManufactoryUpgradesData : GuildBonusesUpgradesData
	{
		public ManufactoryUpgradesData(SFSObject data, int level, StructureTypes type) : base(data, level, type) { }
	}
}
