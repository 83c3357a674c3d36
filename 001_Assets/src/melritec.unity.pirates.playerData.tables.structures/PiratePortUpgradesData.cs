/*
 * Pirate port upgrade row, the largest of these table rows. Health and build values come from the
 * SFSObject with Gold cost, then storage bonuses, attack and defence unit counts, bomb and buoy
 * availability, destruction experience and rum costs per game mode. Two fields read keys with
 * different names: RomeStorageAddAmount reads rumCapacity and RumRequiredOnlinePvP reads
 * rumRequiredMultiplayer.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData.tables.structures {
	public class PiratePortUpgradesData : BaseUpgradesData
	{
		/// <summary>
		/// The defaults of 2 for both unit counts are always replaced in the constructor.
		/// </summary>
		public int DefenceUnitsCount = 2;
		public int AttackUnitsCount = 2;

		public int GoldStorageAddAmount;
		public int RomeStorageAddAmount;
		
		public int BigBombAvailable;
		public int SmallBombAvailable;
		public int BuoyAvaliable;
		
		public int ExperienceForDestruction;
		
		public int RumRequiredSingle;
		public int RumRequiredBoss;
		public int RumRequiredPvP;
		public int RumRequiredOnlinePvP;
		public int RumRequiredBonus;
		
		public int RumRequiredForSearch;
		
		public PiratePortUpgradesData(SFSObject data, int level) 
			: base(StructureTypes.PiratePort, level, data.GetInt("health"), data.GetInt("buildTimeSeconds"), data.GetInt("buildCost"), data.GetInt("portLevel"), ResourceTypes.Gold) {
			
			
			GoldStorageAddAmount = data.GetInt("goldCapacity");
			RomeStorageAddAmount = data.GetInt("rumCapacity");
			
			AttackUnitsCount = data.GetInt("attackUnitsCount");
			DefenceUnitsCount = data.GetInt("defenceUnitsCount");

			BigBombAvailable = data.GetInt("bigBombAvailable");
			SmallBombAvailable = data.GetInt("smallBombAvailable");
			BuoyAvaliable = data.GetInt("buoyAvailable");

			ExperienceForDestruction = data.GetInt("experienceForDestruction");
			
			RumRequiredSingle = data.GetInt("rumRequiredSingle");
			RumRequiredBoss = data.GetInt("rumRequiredBoss");
			RumRequiredPvP = data.GetInt("rumRequiredPvP");
			RumRequiredOnlinePvP = data.GetInt("rumRequiredMultiplayer");
			RumRequiredBonus = data.GetInt("rumRequiredBonus");
			RumRequiredForSearch = data.GetInt("rumRequiredForSearch");
		}
		
	}
}
