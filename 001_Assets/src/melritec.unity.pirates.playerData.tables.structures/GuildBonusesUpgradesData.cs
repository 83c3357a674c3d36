/*
 * Shared row type for the guild-bonus structures: health 0 and Gold cost, with the structure type
 * passed in by the caller. It also holds the row id, guild level, bonus id and bonus percent.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class GuildBonusesUpgradesData : BaseUpgradesData
	{
		public int Id;
		public int GuildLvl;
		public int BonusID;
		public int BonusPercent;
		public GuildBonusesUpgradesData(SFSObject data, int level, StructureTypes type) : 
			base(type, level, 0,
				data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"),
				ResourceTypes.Gold) {
			
			Id = data.GetInt("id");
			GuildLvl = data.GetInt("guildLevel");
			BonusID = data.GetInt("bonusID");
			BonusPercent = data.GetInt("bonusPercent");
		}
	}
}
