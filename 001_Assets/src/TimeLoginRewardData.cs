/*
 * A plain record of one timed-login reward row: its id, the time entry it belongs to, the reward
 * kind, the reward id and the amount.
 */
using UnityEngine;

public class TimeLoginRewardData
{
	public int ID;
	public int TimeID;
	public string RewardType;
	public int RewardID;
	public int Amount;

	public TimeLoginRewardData(int id, int timeID, string rewardType, int rewardID, int amount)
	{
		ID = id;
		TimeID = timeID;
		RewardType = rewardType;
		RewardID = rewardID;
		Amount = amount;
	}
}
