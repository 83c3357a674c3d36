/*
 * Adds a trophy reward and an OpenAtSingleMission value; note that the constructor takes the
 * opening value before the objectives.
 */
namespace melritec.unity.pirates.playerData
{
	public class BossMissionData : SingleMissionData 
	{
	    public int TrophyReward;
	    public int OpenAtSingleMission;
		
		public BossMissionData(int goldReward, int opensAtSingleMission, MissionObjectiveTypes[] objectives, int trophyReward) : base (goldReward, objectives)
		{
		    TrophyReward = trophyReward;
		    OpenAtSingleMission = opensAtSingleMission;
		}
	}
}
