/*
 * Laboratory upgrade row: health 0 and Gold cost, plus the ship type whose skill this level
 * unlocks. That type is parsed from the newSkillType string by Enum.Parse, which throws on an
 * unknown name.
 */
using System;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {

	public class LaboratoryUpgradesData : BaseUpgradesData
	{
		public ShipTypes SkillToLearnType;

		public LaboratoryUpgradesData(SFSObject data, int level)
			: base(StructureTypes.Laboratory, level, 0, data.GetInt("buildTimeSeconds"),
				data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold) 
		{
			SkillToLearnType = (ShipTypes)Enum.Parse(typeof(ShipTypes), data.GetUtfString("newSkillType"));
		}
	}
}
