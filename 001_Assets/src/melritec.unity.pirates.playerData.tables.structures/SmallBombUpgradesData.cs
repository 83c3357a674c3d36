/*
 * Upgrade row for the small bomb: the big bomb's damage, dispersion and repair fields, without the
 * blast values.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class SmallBombUpgradesData : BaseUpgradesData
	{
		public int Damage;
		public int Dispersion;

		public int RepairGoldBase;
		public double RepairPerSeconds;
		
		/// <summary>
		/// As with the big bomb, health is fixed at 1 and Gold is the build resource.
		/// </summary>
		public SmallBombUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.SmallBomb, level, 1, data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{
			
			Damage = data.GetInt("damageLevel");
			Dispersion = data.GetInt("damageDispersion");
			
			RepairGoldBase = data.GetInt("repairGoldBase");
			RepairPerSeconds = data.GetDouble("repairHealthPerSec");
		}
		
	}
}
