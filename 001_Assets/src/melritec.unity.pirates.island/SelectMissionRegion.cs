/*
 * Sets up one region of the mission map from the player's progress. LoadData consumes the one-shot
 * win flag, marks finished missions, moves the drawn path, selects the next mission through
 * SelectCurrentMission, and then opens the bonus missions whose unlocking single mission is
 * finished. Progress is SingleMissionsOpen plus BossMissionsOpen, which is both the count of
 * finished entries and the index of the next one in SingleMissions.
 */
using UnityEngine;

using System.Collections.Generic;

namespace melritec.unity.pirates.island
{
	public class SelectMissionRegion : MonoBehaviour
	{
		public RegionTypes RegionType;
		public ScrollMap ScrollMapManager;
		public DrawPath Path;
		public List<BaseMissionItem> SingleMissions = new List<BaseMissionItem>();
		public List<BonusMissionItem> BonusMissions = new List<BonusMissionItem>();

		public void SetActive()
		{
			ScrollMapManager.SetActive = true;
		}

		public void LoadData()
		{
			int m_WinIndex = -1;
			// The flag is deleted once read, so the win presentation happens on one load only.
			bool m_ShowWin = (PlayerPrefs.GetInt(SelectMissionPath.MISSION_WIN_KEY,0) > 0)?true:false;
			if (m_ShowWin)
				PlayerPrefs.DeleteKey(SelectMissionPath.MISSION_WIN_KEY);

			if (RegionType == GameSettings.Instance.Player.PlayerMissionsData.RegionType)
			{
				int lastMissionIndex = GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen + GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen;
				if (!m_ShowWin)
					Path.Segment = lastMissionIndex;
				else
				{
					// After a win, the path starts one segment back, and Next advances it to the
					// new mission.
					Path.Segment = lastMissionIndex - 1;
					Path.Next();
				}
				for (int i = 0; i < SingleMissions.Count; i++)
				{
					if (!m_ShowWin)
					{
						if (i < GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen + GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen)
						{
							SingleMissions[i].SetFinish();
						}
					}
					else
					{
						// Both branches finish the same entries, and the win branch also records
						// the newest finished entry in m_WinIndex.
						if (i < GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen + GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen - 1)
						{
							SingleMissions[i].SetFinish();
						}
						else if (i < GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen + GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen)
						{
							SingleMissions[i].SetFinish();
							m_WinIndex = i;
						}
					}
				}
			}
			SelectCurrentMission();
			for (int i = 0; i < BonusMissions.Count; i++)
			{
				// Maps a bonus mission's opening single mission to a SingleMissions index. With
				// region 1, 10 missions per region, OpenAtSingleMission 13 and one boss open, the
				// index is 13 - 10 + 1 - 1 = 3. Bonus data is keyed from 1, hence i + 1.
				if (SingleMissions[ playerData.RegionData.BonusMissionsData[RegionType][i + 1].OpenAtSingleMission - (int)RegionType * playerData.RegionData.SINGLE_MISSIONS_IN_REGION_COUNT + GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen - 1 ].IsFinish)
				{
					if (m_ShowWin && playerData.RegionData.BonusMissionsData[RegionType][i + 1].OpenAtSingleMission - 1 == m_WinIndex)
					{
						BonusMissions[i].ShowAnimation = m_ShowWin;
					}
					BonusMissions[i].SetOpen();
					BonusMissions[i].MissionIndex = i + 1;
				}
			}
		}

		public void SelectCurrentMission()
		{
			// There are three cases. The player's unfinished current region selects the next
			// mission. An earlier or finished region shows every mission as finished. Any other
			// region reports as closed.
			if (RegionType == GameSettings.Instance.Player.PlayerMissionsData.RegionType && !GameSettings.Instance.Player.PlayerMissionsData.RegionFinished)
			{
				SingleMissions[GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen + GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen].Select();
				int index = GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen + GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen;
				if (SingleMissions[index].gameObject.GetComponent<BossMissionItem>() != null)
				{
					// MissionIndex is 1-based within its kind, so a boss item counts boss missions
					// and a single item counts single missions.
					SingleMissions[index].MissionIndex = GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen + 1;
				}
				else
				{
					SingleMissions[index].MissionIndex = GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen + 1;
				}
				SingleMissions[index].ShowInfo();
			}
			else if (RegionType < GameSettings.Instance.Player.PlayerMissionsData.RegionType || GameSettings.Instance.Player.PlayerMissionsData.RegionFinished)
			{
				Path.Segment = SingleMissions.Count;
				for (int i = 0; i < SingleMissions.Count; i++)
				{
					SingleMissions[i].SetFinish();
				}
				SingleMissions[SingleMissions.Count - 1].MissionIndex = -1;
				if (GameSettings.Instance.Player.PlayerMissionsData.RegionFinished)
				{
					SingleMissions[SingleMissions.Count - 1].ShowInfo();
				}
			}
			else
			{
				SelectMission.Instance.ShowInfoRegionIsClosed();
			}
		}

		public void SetBonusMissionsOpened()
		{
			// Opens every bonus mission without checking progress, using the same 1-based indices
			// as LoadData.
			for (int i = 0; i < BonusMissions.Count; i++)
			{
				BonusMissions[i].SetOpen();
				BonusMissions[i].MissionIndex = i + 1;
			}
		}
	}
}
