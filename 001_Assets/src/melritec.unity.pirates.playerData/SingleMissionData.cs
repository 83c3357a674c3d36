/*
 * Holds a mission's gold reward and its objective types, keeping a reference to the caller's
 * array.
 */
namespace melritec.unity.pirates.playerData {
	public class SingleMissionData {
		public int GoldReward;
		public MissionObjectiveTypes[] MissionObjectives;
		
		public SingleMissionData(int goldReward, MissionObjectiveTypes[] objectives) {
			GoldReward = goldReward;
			MissionObjectives = objectives;
		}
	}
}
