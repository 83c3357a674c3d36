/*
 * Upgrade row for the big bomb read from an SFSObject. Build time, cost and port level go to the
 * base, plus damage, dispersion, blast values, and repair cost and rate.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class BigBombUpgradesData : BaseUpgradesData
	{
		
		public int Damage;
		public int Dispersion;
		public int BlowRadius;
		public int BlowDamagePercent;
		public int BlowDamageDispersionPercent;

		public int RepairGoldBase;
		public double RepairPerSeconds;
		
		/// <summary>
		/// Health is fixed at 1 instead of read from the data, and the build resource is always
		/// Gold.
		/// </summary>
		public BigBombUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.BigBomb, level, 1, data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{
			
			Damage = data.GetInt("damageLevel");
			Dispersion = data.GetInt("damageDispersion");
			BlowRadius = data.GetInt("blowRadius");
			BlowDamagePercent = data.GetInt("blowDamagePercent");
			BlowDamageDispersionPercent = data.GetInt("blowDamageDispPercent");
			
			RepairGoldBase = data.GetInt("repairGoldBase");
			RepairPerSeconds = data.GetDouble("repairHealthPerSec");
		}
		
	}
}
