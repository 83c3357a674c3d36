/*
 * Tracks achievements in two lists indexed by the integer value of AchivementTypes. One is a
 * static table of three-level thresholds and rewards loaded from the server; the other is the
 * per-player progress list in GameSettings. SetAchivementsData must run before
 * SetPlayerAchivementsData, because the second sizes the player list from the first. Progress
 * updates raise levels through the thresholds and count rewards that can be claimed. They also
 * queue value updates so that only one server request is outstanding at a time. CollectReward
 * claims one level's reward and recounts the notification badge.
 */
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Entities.Data;

using melritec.unity.pirates.island;
using melritec.unity.pirates.quality;
using melritec.unity.gameservices;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.playerData
{
	public class AchivementData 
	{
		/// <summary>
		/// One entry per achievement type, in the order of the server array, so an entry's position
		/// must equal its enum value.
		/// </summary>
		public static List<AchivementParamsData> AchivementsParamsDataList = new List<AchivementParamsData>();
		
		/// <summary>
		/// Despite its name, a counter: the number of achievements with at least one unclaimed
		/// reward, shown on the notification badge.
		/// </summary>
		public static int IsNewAchivements;

		public AchivementTypes AchivementType;
		public int CurAchivementProgress;
		
		/// <summary>
		/// Number of thresholds reached, from 0 up to AchivementMaxLevel; ClaimReward counts
		/// reached levels whose reward has not been claimed.
		/// </summary>
		public int Level;

		public int ClaimReward;

		/// <summary>
		/// Base of a block of three ids per type (0, 3, 6 and so on); adding Level picks the id
		/// that a sync entry is keyed by.
		/// </summary>
		public int GoogleID;

		public AchivementData(AchivementTypes achivementType, int curAchivementValue, int level, int claimReward, int googleID)
		{
			AchivementType = achivementType;
			CurAchivementProgress = curAchivementValue;
			Level = level;
			ClaimReward = claimReward;

			GoogleID = googleID;
		}

		/// <summary>
		/// Example output: "60|2|1", saved to PlayerPrefs by CollectReward.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("{0}|{1}|{2}", CurAchivementProgress, Level, ClaimReward);
		}

		#region set achivements

		public static bool IsLoaded = false;

		/// <summary>
		/// ShowBar flag per server entry position: the i-th value goes to the i-th parsed
		/// achievement.
		/// </summary>
		private static bool[] m_AchivementsBar = new bool[] 
		{ 
			true, true, true, false, false, true, true, true, false, true, true, true, true, true, false, true, true, true, true, false
		};
		
		/// <summary>
		/// Clears the table first, so a reload replaces it. Only the first three comma-separated
		/// values are used, fewer than three throws, and the maximum level is always 3.
		/// </summary>
		public static void SetAchivementsData(ISFSArray data)
		{
			int i=0;
			
			if(AchivementsParamsDataList.Count > 0)
			{
				AchivementsParamsDataList.Clear();
			}
			
			foreach(SFSObject achivement in data)
			{
				AchivementTypes achivementType = (AchivementTypes)System.Enum.Parse(typeof(AchivementTypes), achivement.GetUtfString("achivementType"));
				
				string[] progressLevels = (achivement.GetUtfString("reachValues")).Split(',');
				string[] rewardLevels = (achivement.GetUtfString("rewardValues")).Split(',');
				
				int[] achivementProgressLevels = new int[] { int.Parse(progressLevels[0]), int.Parse(progressLevels[1]), int.Parse(progressLevels[2]) };
				int[] achivementRewardLevels = new int[] { int.Parse(rewardLevels[0]), int.Parse(rewardLevels[1]), int.Parse(rewardLevels[2]) };
				
				AchivementsParamsDataList.Add(new AchivementParamsData(achivementType, 
				                                                       achivementProgressLevels, 
				                                                       achivementRewardLevels,
				                                                       3,
				                                                       m_AchivementsBar[i]));

				i++;
			}
		}

		public static void SetPlayerAchivementsData(ISFSArray data)
		{
			int googleID = 0;

			for(int i = 0; i < AchivementsParamsDataList.Count; i++)
			{
				// Default entries come first, so every type has a slot before the server values
				// overwrite the ones it sends.
				GameSettings.Instance.Player.PlayerAchivements.Add(new AchivementData((AchivementTypes)i, 0, 0, 0, googleID));

				googleID += 3;
			}
			
			foreach(SFSObject achivementData in data)
			{
				AchivementTypes achivementType = (AchivementTypes)System.Enum.Parse(typeof(AchivementTypes), achivementData.GetUtfString("achivementType"));
                int curValue = achivementData.GetInt("value");

				int level = 0;
                int claimReward = achivementData.GetInt("rewardTakenLevel");
				
				// The level counts leading thresholds met: with thresholds 10, 50, 100 and a value
				// of 60 the level is 2, and the loop stops at 100.
				for(int i = 0; i < AchivementsParamsDataList[(int)achivementType].AchivementProgressLevels.Length; i++)
				{
					if(curValue >= AchivementsParamsDataList[(int)achivementType].AchivementProgressLevels[i])
					{
						level++;
					}
					else
					{
						break;
					}
				}

				// Claimable rewards are reached levels minus those already taken: level 2 with
				// rewardTakenLevel 1 leaves 1, which adds to the badge count.
				claimReward = level - claimReward;

				if(claimReward > 0)
				{
					IsNewAchivements++;
				}

				GameSettings.Instance.Player.PlayerAchivements[(int)achivementType] = new AchivementData(achivementType, curValue, level, claimReward, GameSettings.Instance.Player.PlayerAchivements[(int)achivementType].GoogleID);
			}

			IsLoaded = true;
		}
		#endregion


		#region update achivement
		/// <summary>
		/// Adds a delta to the stored progress and applies the total through
		/// SetProgressToAchivement.
		/// </summary>
		public static void AddProgressToAchivement(AchivementTypes achivementType, int state)
		{
			AchivementData achData = GameSettings.Instance.Player.PlayerAchivements[(int)achivementType];

			SetProgressToAchivement(achivementType, achData.CurAchivementProgress + state);
		}
		public static void AddProgressToAchivement(AchivementTypes achivementType)
		{
			AddProgressToAchivement(achivementType, 1);
		}

		/// <summary>
		/// Sets absolute progress; it is ignored once the achievement is complete or when state is
		/// 0.
		/// </summary>
		public static void SetProgressToAchivement(AchivementTypes achivementType, int state)
		{
			if(GameSettings.Instance.Player.PlayerAchivements[(int)achivementType].AchivementComplete() 
			   || state == 0)
			{
				return;
			}

			AchivementData achData = GameSettings.Instance.Player.PlayerAchivements[(int)achivementType];
			int curState = achData.CurAchivementProgress;
			
			achData.CurAchivementProgress = state;

			bool levelUp = false;

			int curLevel = achData.Level;

			// Climbs from the current level while thresholds are met. Example with thresholds 10,
			// 50, 100, level 0 and state 60: levels 1 and 2 are reached, ClaimReward rises by 2,
			// and the loop breaks at 100.
			for(int i = achData.Level; i < AchivementsParamsDataList[(int)achData.AchivementType].AchivementMaxLevel; i++)
			{
				if(achData.CurAchivementProgress >= AchivementsParamsDataList[(int)achData.AchivementType].AchivementProgressLevels[i])
				{
					if(achData.Level < AchivementsParamsDataList[(int)achData.AchivementType].AchivementMaxLevel)
					{
						achData.Level++;
						levelUp = true;

						// The badge count rises only for a type's first pending reward, because
						// ClaimReward is incremented after this check.
						if(achData.ClaimReward == 0)
						{
							IsNewAchivements++;
						}

						// The notification is shown only while IslandManager.Instance exists.
						if(IslandManager.Instance != null)
						{
							IslandUIManager.Instance.ShowAchivementsNotification(IsNewAchivements);
						}

						if(achData.Level >= AchivementsParamsDataList[(int)achData.AchivementType].AchivementMaxLevel)
						{
							// On reaching the top level, progress is clamped to the last
							// threshold: with a last threshold of 100, a value of 130 becomes 100.
							achData.CurAchivementProgress = AchivementsParamsDataList[(int)achData.AchivementType].AchivementProgressLevels[achData.Level - 1];
						}
					}
					else if(achData.Level == AchivementsParamsDataList[(int)achData.AchivementType].AchivementMaxLevel)
					{
						achData.Level = AchivementsParamsDataList[(int)achData.AchivementType].AchivementMaxLevel;
						achData.CurAchivementProgress = AchivementsParamsDataList[(int)achData.AchivementType].AchivementProgressLevels[achData.Level];
					}

					achData.ClaimReward++;
				}
				else
				{
					break;
				}
			}

			// Nothing is synced or sent unless progress rose above its previous value.
			if(achData.CurAchivementProgress > curState)
			{
				if(achData.Level == AchivementsParamsDataList[(int)achData.AchivementType].AchivementMaxLevel)
				{
					// At the top level the value sent to the server is clamped to the last
					// threshold as well.
					state = AchivementsParamsDataList[(int)achData.AchivementType].AchivementProgressLevels[achData.Level - 1];
				}

				if(GameServiceManager.IsConnected())
				{
					Dictionary<int, int> newAchivementsData = new Dictionary<int, int>();

					if(achData.Level == curLevel)
					{
						// Percentage of the next threshold: progress 25 against a threshold of 50
						// gives 50. When the level rose, the id of the level just completed is
						// also reported at 100.
						newAchivementsData.Add(achData.GoogleID + achData.Level, (int)(100f * achData.CurAchivementProgress / achData.GetAchivementLevelValue()) );
					}
					else if(achData.Level > curLevel)
					{
						newAchivementsData.Add(achData.GoogleID + achData.Level,  (int)(100f * achData.CurAchivementProgress / achData.GetAchivementLevelValue()) );
						newAchivementsData.Add(achData.GoogleID + achData.Level - 1,  100);
					}

					if(newAchivementsData.Count > 0)
					{
						SyncAchivements(newAchivementsData);
					}
				}

				AchivementToServer newAch = new AchivementToServer(achivementType, state);

				// The head of the queue is the request awaiting its reply. With an empty queue the
				// update is sent now; otherwise it waits until OnUpAchivementValueReceived reaches
				// it.
				if(m_AchivementsToServer.Count == 0)
				{
					m_AchivementsToServer.Enqueue(newAch);

					GameSettings.Instance.Player.RequestUpAchivementValue(OnUpAchivementValueReceived, achivementType, state);
				}
				else
				{
					m_AchivementsToServer.Enqueue(new AchivementToServer(achivementType, state));
				}
			}
		}

		private static Queue<AchivementToServer> m_AchivementsToServer = new Queue<AchivementToServer>();
		private static AchivementToServer achToS;

		private static void SyncAchivements(Dictionary<int, int> achivementData)
		{
		}
		/// <summary>
		/// Drops the answered head, then peeks at the next entry and hands it to
		/// GameSettings.Instance.Wait with this same callback, so that reply removes it in turn.
		/// </summary>
		private static void OnUpAchivementValueReceived(Sfs2X.Entities.Data.SFSObject data)
		{
			m_AchivementsToServer.Dequeue();

			if(m_AchivementsToServer.Count > 0)
			{
				achToS = m_AchivementsToServer.Peek();
				
				GameSettings.Instance.StartCoroutine(GameSettings.Instance.Wait(achToS, OnUpAchivementValueReceived));
			}
		}

		/// <summary>
		/// Reads the level from the player's stored entry for this type rather than from this
		/// instance.
		/// </summary>
		public bool AchivementComplete()
		{
			return GameSettings.Instance.Player.PlayerAchivements[(int)AchivementType].Level >= 
				AchivementsParamsDataList[(int)AchivementType].AchivementMaxLevel;
		}

		#endregion


		#region collect reward

		/// <summary>
		/// Decrements ClaimReward locally without waiting for the reply, recounts the badge over
		/// all entries and persists ToString under "Ach" plus the type number, for example "Ach4".
		/// </summary>
		public void CollectReward()
		{
			GameSettings.Instance.Player.RequestGetAchivementReward(GetAchivementRewardReceived, AchivementType);

			ClaimReward--;

			IsNewAchivements = 0;

			foreach(AchivementData achData in GameSettings.Instance.Player.PlayerAchivements)
			{
				if(achData.ClaimReward > 0)
				{
					IsNewAchivements++;
				}
			}

			if(IsNewAchivements > 0)
			{
				IslandUIManager.Instance.ShowAchivementsNotification(IsNewAchivements);
			}
			else
			{
				IslandUIManager.Instance.DestroyAchivementsNotification();
			}

			UnityEngine.PlayerPrefs.SetString("Ach" + (int)AchivementType, this.ToString());
		}

		private void GetAchivementRewardReceived(SFSObject data)
		{
			// Takes the crystal balance from the server value instead of adding to the local one.
			GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

            IslandUIManager.Instance.UpdateUIResources();

            IslandAchievementsScreen.Instance.AchivementCollectRewardHandler();
		}
		#endregion

		#region get current achivement value

		/// <summary>
		/// Threshold of the next level, or the last threshold once maxed: with 10, 50, 100, level 1
		/// gives 50 and level 3 gives 100.
		/// </summary>
		public int GetAchivementLevelValue()
		{
			int value = 0;

            if (Level < AchivementsParamsDataList[(int)AchivementType].AchivementMaxLevel)
            {
                value = AchivementsParamsDataList[(int)AchivementType].AchivementProgressLevels[Level];
            }
            else
            {
                value = AchivementsParamsDataList[(int)AchivementType].AchivementProgressLevels[AchivementsParamsDataList[(int)AchivementType].AchivementMaxLevel - 1];
            }

			return value;
		}

        public int GetAchivementLevelValue(int achivementLevel)
        {
            int value = 0;

            if (achivementLevel < AchivementsParamsDataList[(int)AchivementType].AchivementMaxLevel)
            {
                value = AchivementsParamsDataList[(int)AchivementType].AchivementProgressLevels[achivementLevel];
            }
            else
            {
                value = AchivementsParamsDataList[(int)AchivementType].AchivementProgressLevels[AchivementsParamsDataList[(int)AchivementType].AchivementMaxLevel - 1];
            }

            return value;
        }

		/// <summary>
		/// Reward of the next level, or the last reward once maxed.
		/// </summary>
		public int GetAchivementReward()
		{
            if (Level >= AchivementsParamsDataList[(int)AchivementType].AchivementMaxLevel)
            {
                return AchivementsParamsDataList[(int)AchivementType].AchivementRewardLevels[AchivementsParamsDataList[(int)AchivementType].AchivementMaxLevel - 1];
            }
            else
            {
			    return AchivementsParamsDataList[(int)AchivementType].AchivementRewardLevels[Level];
            }
		}

        /// <summary>
        /// Not clamped, so achivementLevel must be 0 to 2.
        /// </summary>
        public int GetAchivementReward(int achivementLevel)
        {
            return AchivementsParamsDataList[(int)AchivementType].AchivementRewardLevels[achivementLevel];
        }

        public int GetLastLevel()
        {
            return AchivementsParamsDataList[(int)AchivementType].AchivementMaxLevel;
        }

		public bool GetBarState()
		{
			return AchivementsParamsDataList[(int)AchivementType].ShowBar;
		}
		#endregion

		#region GameServiceApi

		public static void SynchAchievementsCallBack(int result, Dictionary<int, int> achievements)
		{			
			UnityEngine.Debug.Log("SynchAchievementsCallBack");
			UnityEngine.Debug.Log(result);
		}

		public static void ShowAchievementsCallBack(int result)
		{
			UnityEngine.Debug.Log("ShowAchievementsCallBack");
			UnityEngine.Debug.Log(result);
		}

		public static Dictionary<int, int> AchivementsToDictionary()
		{
			Dictionary<int, int> achData = new Dictionary<int, int>();
			
			UnityEngine.Debug.Log("11111111111111 AchivementsToDictionary");
			return achData;
		}
		#endregion
	}

	/// <summary>
	/// Server-defined row: index i of each array holds the threshold and reward for reaching level
	/// i + 1.
	/// </summary>
	public class AchivementParamsData
	{
		public AchivementTypes AchivementType;
		
		public int[] AchivementProgressLevels;
		public int[] AchivementRewardLevels;
		public int AchivementMaxLevel;

		public bool ShowBar;
		
		public AchivementParamsData(AchivementTypes achivementType, int[] achivementProgressLevels, int[] achivementRewardLevels, int ahivementMaxLevel, bool showBar)
		{
			AchivementType = achivementType;
			AchivementProgressLevels = achivementProgressLevels;
			AchivementRewardLevels = achivementRewardLevels;
			AchivementMaxLevel = ahivementMaxLevel;

			ShowBar = showBar;
		}
	}

	/// <summary>
	/// A pending server update pairing a type with the progress value to send.
	/// </summary>
	public class AchivementToServer
	{
		public AchivementTypes AchivementType;
		public int AchivementState;
		
		public AchivementToServer(AchivementTypes achivementType, int achivementState)
		{
			AchivementType = achivementType;
			AchivementState = achivementState;
		}
	}
}
