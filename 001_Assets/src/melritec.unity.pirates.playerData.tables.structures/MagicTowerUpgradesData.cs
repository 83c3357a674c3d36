/*
 * Maps one magic tower level entry from an SFSObject into typed upgrade stats.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class MagicTowerUpgradesData : BaseUpgradesData
	{
		public int Damage;
		public int AttackRange;
		
		/// <summary>
		/// The build cost is always in gold, and only attackRange and damage stay in this class;
		/// the other keys go to the base.
		/// </summary>
		public MagicTowerUpgradesData(SFSObject data, int level)
			: base(StructureTypes.MagicTower, level, data.GetInt("health"), data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold)
		{
			AttackRange = data.GetInt("attackRange");
			Damage = data.GetInt("damage");
		}
	}
}
