/*
 * Estimates the server clock. Init asks the server for its time in milliseconds, records it
 * together with the local Time.time at arrival, and then raises OnTimeManagerInit. GetServerTime
 * adds the local time elapsed since that reply.
 */
using UnityEngine;
using melritec.unity.pirates;
using Sfs2X.Entities.Data;

public class TimeManager 
{
	private static TimeManager m_Instance = null;

	private long m_ServerTime;
	private float m_LocalTimeStart;

	public delegate void EventHandler();
	public EventHandler OnTimeManagerInit;

	public static TimeManager Instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = new TimeManager();
			}
			return m_Instance; 
		}
	}

	public TimeManager()
	{
	}

	public void Init()
	{
		m_Instance = this;
		GameSettings.Instance.Player.RequestServerTime (ServerTimeRecivedHandler);
	}

	private void ServerTimeRecivedHandler(ISFSObject data)
	{
		m_ServerTime = data.GetLong ("timeMillis");
		m_LocalTimeStart = Time.time;
		if (OnTimeManagerInit != null)
		{
			OnTimeManagerInit ();
		}
	}
	
	public long GetServerTime()
	{
		// For example, if the server sent 1000000 ms when Time.time was 10 and Time.time is now
		// 12.5, this returns 1002500.
		return m_ServerTime + (long)((Time.time - m_LocalTimeStart)*1000);
	}
}
