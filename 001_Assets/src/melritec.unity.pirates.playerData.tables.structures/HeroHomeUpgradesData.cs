/*
 * Hero house upgrade row: health 0 and Gold cost, plus how many equipment cells and active skills
 * this level opens.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class HeroHomeUpgradesData : BaseUpgradesData {
		/// <summary>
		/// Both defaults, 10 and 3, are replaced by the constructor's reads.
		/// </summary>
		public int CharacterEquipmentCapacity = 10; 
		public int CharacterOpenedSkillsCount = 3;
		
		public HeroHomeUpgradesData(SFSObject data, int level)
			: base(StructureTypes.HeroHouse, level, 0, data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold) {
			
			CharacterEquipmentCapacity = data.GetInt("equipmentCellsOpen");
			CharacterOpenedSkillsCount = data.GetInt("activeSkillsOpen");
			
		}
	}
}
