/*
 * Adds to the base mission's gold reward and objectives a list of dropped item types and an
 * OpenAtSingleMission value.
 */
namespace melritec.unity.pirates.playerData
{
	public class BonusMissionData : SingleMissionData
	{
		public InventoryItemType[] DropItems;
		public int OpenAtSingleMission;
		
		public BonusMissionData(int goldReward, MissionObjectiveTypes[] objectives, InventoryItemType[] dropItems, int openAtSingleMission) : base (goldReward, objectives)
		{
			DropItems = dropItems;
			OpenAtSingleMission = openAtSingleMission;
		}
	}
}
