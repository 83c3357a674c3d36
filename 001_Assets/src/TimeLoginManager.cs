/*
 * Holds three static tables filled from SmartFoxServer arrays: timed login entries keyed by id,
 * reward rows grouped by the time entry they belong to, and an expiry value for each reward
 * already taken. Each Set method clears its table before loading, so a later call replaces the
 * earlier data rather than merging with it. AddObtainedLoginReward and RemoveObtainedLoginReward
 * change the taken-reward table between reloads. The getters index the dictionaries directly and
 * throw KeyNotFoundException on an unknown id, so ids should come from GetTimeLoginIDs, or be
 * checked with IsRewardTaken, first.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class TimeLoginData
{
	public int ID;
	public int Seconds;

	public TimeLoginData(int id, int seconds)
	{
		ID = id;
		Seconds = seconds;
	}
}

public class TimeLoginManager
{
	private static Dictionary<int, TimeLoginData> m_TimeLoginData = new Dictionary<int, TimeLoginData>(4);
	private static Dictionary<int, List<TimeLoginRewardData>> m_TimeLoginRewardData = new Dictionary<int, List<TimeLoginRewardData>>(10);
	private static Dictionary<int, long> m_ObtainedLoginReward = new Dictionary<int, long>();

	public static void SetTimeLoginData(ISFSArray data)
	{
		m_TimeLoginData.Clear ();
		for (int i = 0; i < data.Count; i++)
		{
			ISFSObject ob = data.GetSFSObject(i);
			int id = ob.GetInt("id");
			int seconds = ob.GetInt("seconds");
			// Dictionary.Add throws if the array repeats an id, and the rows read before that
			// point stay in the table.
			m_TimeLoginData.Add(id, new TimeLoginData(id, seconds));
		}
	}

	public static void SetTimeLoginRewardData(ISFSArray data)
	{
		m_TimeLoginRewardData.Clear ();
		for (int i = 0; i < data.Count; i++)
		{
			ISFSObject ob = data.GetSFSObject(i);
			int id = ob.GetInt("id");
			int timeID = ob.GetInt("time_id");
			string rewardTypr = ob.GetUtfString("rewardType");
			int rewardId = ob.GetInt("rewardID");
			int amount = ob.GetInt("amount");
		   List<TimeLoginRewardData> datas = null;
			// Rows that share a time_id go into one list in array order; for example, rows at
			// positions 0 and 5 that both have time_id 3 both end up in the list for key 3.
			if (m_TimeLoginRewardData.ContainsKey(timeID))
			{
                datas = m_TimeLoginRewardData[timeID];
			} else
			{
				datas = new List<TimeLoginRewardData>();
				m_TimeLoginRewardData.Add(timeID, datas);
			}
			datas.Add(new TimeLoginRewardData(id, timeID, rewardTypr, rewardId, amount));
		}
	}

	public static void SetObtainedLoginReward(ISFSArray data)
	{
		m_ObtainedLoginReward.Clear();
		for (int i = 0; i < data.Count; i++)
		{
			ISFSObject ob = data.GetSFSObject(i);
			int rewardId = ob.GetInt("rewardID");
			long expired = ob.GetLong("expired");
            m_ObtainedLoginReward.Add(rewardId, expired);
		}
	}

	/// <summary>
	/// Adds the id or overwrites it, so taking a reward again only replaces its stored expiry
	/// value.
	/// </summary>
	public static void AddObtainedLoginReward(int id, long expired)
	{
		if (m_ObtainedLoginReward.ContainsKey(id))
		{
			m_ObtainedLoginReward[id] = expired;
		}
		else
		{
			m_ObtainedLoginReward.Add(id, expired);
		}
	}

	public static void RemoveObtainedLoginReward(int id)
	{
		m_ObtainedLoginReward.Remove(id);
	}

	public static TimeLoginData GetTimeLoginData (int id)
	{
		return m_TimeLoginData[id];
	}

	public static List<TimeLoginRewardData> GetTimeLoginRewardData(int id)
	{
		return m_TimeLoginRewardData[id];
	}

	public static List<int> GetTimeLoginIDs()
	{
		return new List<int>(m_TimeLoginData.Keys);
	}

	public static bool IsRewardTaken(int id)
	{
		return m_ObtainedLoginReward.ContainsKey(id);
	}

	public static long GetObtainedRewardExpiredDate(int id)
	{
		return m_ObtainedLoginReward[id];
	}
}
