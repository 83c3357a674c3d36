/*
 * Acts as the static hub for guild bonuses. It stores bonus definitions and contribution
 * requirements from server arrays, tracks which bonuses are active, and runs their countdowns
 * through an ActiveBonusesTimeController component on the GameSettings object. Active bonuses
 * arrive in two ways. RequestForActiveBonuses returns a full list, which replaces the table and
 * fires a one-shot callback. The handler registered in the static constructor receives single
 * updates, and it also starts a timer and activates a guild bonus building when the island UI
 * exists. Time left is computed from the server time captured at game start plus the local time
 * elapsed since then. Contribution cooldowns are saved per bonus in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using melritec.unity.pirates.player.interfaces;
using melritec.unity.pirates.player.mainCharacter;
using melritec.unity.pirates.player.ship;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace melritec.unity.pirates.playerData
{
	public static class GuildBonusesData
	{
		public enum GuildBonusTypes
		{
			IncreaseShipDamage,
			IncreaseShipDefence,
			ShipRepairAccelerate,
			Max,
		}

		public enum ContributionClass
		{
			Resources,
			Items
		}

		/// <summary>
		/// Members are parsed from the "contributionType" string, so renaming a member breaks rows
		/// that still use the old name. Gold and Rum are set to -2 and -1, which places Board at 0
		/// and numbers the remaining members upward from there.
		/// </summary>
		public enum ContributionType
		{
			Gold = -2,
			Rum = -1,
			//RESOURCES
			Board,
			Rivet,
			MetalSheet,
			Rope,
			Hawser,
			Chain,
			GoldenPlate,
			//ITEMS
			Lantern,
			Canvas,
			Mast,
			Powder,
			Pipe,
			Lens,
			Jewel,
			BigRope,
			Nails,
			Saw,
			LifeBuoy,
			Hook,
			SteeringWheel,
			MetalWithARivet,
			SailAndMast,
			Sulfur,
			Anchor,
			Tarpaulin,
			BigCannon,
			//new dlc items
			Torch,
			ClawHammer,
			ScrewBolt,
			ScrewNut,
			Wrench,
			NutBolt,
			NitrateCrystals,
			Bowl,
			WoodenPestle,
			Saltpeter,
			ToolBox,
			Scissors,
			Scale,
			Ramrod,
			Сannonball,
			Mold,
			Pliers,
			ScorchedBoard,
			GoldenSheet,
			Cannon,
			Sapphire,
			Basalt,
			PieceOfIce,
			RuneStone,
			DragonSpirit,
			VampireSpirit,
			DragonWings,
			Bones,
			MagicCannonball,
			Frostbolt,
			Reel,
			Skull,
			DragonRune,
			VampireRune,
			Spyglass,
			GoldenSpyglass,
			Talisman,
			Amulet,
			Hammer,
			BookOfWisdom,
			TradeAgreement,
			Chisel,
			BasaltSpyglass,
			BookOfWisdom2,
			TradeAgreement2,
			GlaciersSpyglass,
			IcyAmulet,
			Jointer,
			BookOfChill,

            ScrollOfRunes,
        }

		/// <summary>
		/// Invoked once after the next full active-bonus list arrives and then set to null, so a
		/// listener has to subscribe again before each request.
		/// </summary>
		public static Action OnAciveBonusesReceived;
		/// <summary>
		/// Set to true when a full list has been received, and back to false by
		/// RemoveActiveBonuses.
		/// </summary>
		public static bool ActiveBonusesReceived = false;

		private static Dictionary<int, GuildBonusData> m_GuildBonusDataTable = new Dictionary<int, GuildBonusData>();
		private static List<ContributionData> m_ContributionDataTable = new List<ContributionData>();
		/// <summary>
		/// Active bonuses keyed by bonus id; GetBonusLeftTime divides the elapsed time since
		/// ActivateTime by 1000 to get seconds.
		/// </summary>
		private static Dictionary<int, ActiveBonusData> m_ActiveBonuses = new Dictionary<int, ActiveBonusData>();

		/// <summary>
		/// Prefix for the PlayerPrefs keys; the bonus id is appended, so bonus 7 uses
		/// "LastContributeTime7".
		/// </summary>
		private const string m_LAST_CONTRIBUTE_TIME_KEY = "LastContributeTime";

		/// <summary>
		/// Runs on the first access to this class, so the update handler is registered only then.
		/// GameSettings.Instance and its Player must already exist at that point.
		/// </summary>
		static GuildBonusesData()
		{
			GameSettings.Instance.Player.SetUpdateBonusContributionHandler(UpdateBonusContributionHandler);
		}

		private static void UpdateBonusContributionHandler(SFSObject data)
		{
			UnityEngine.Debug.LogWarning("HANDLER "+data.GetDump());
			// Removes any earlier entry first so that the Add in SetActiveBonusData cannot throw
			// on the same id. An update without activateTime therefore only ends the bonus
			// locally.
			if (m_ActiveBonuses.ContainsKey(data.GetInt("bonusID")))
			{
				m_ActiveBonuses.Remove(data.GetInt("bonusID"));
			}

			if (data.ContainsKey("activateTime"))
			{
				ActiveBonusData bonus = SetActiveBonusData(data);
				// Without the island UI there is no start-time reference, so the bonus is stored
				// but no timer or building is started; SetActiveBonusTimers can start its timer
				// later.
				if (IslandUIManager.Instance != null)
				{
					AddTimer(bonus.ID, GetBonusLeftTime(IslandUIManager.Instance.StartGameServerTime, IslandUIManager.Instance.StartGameLocalTotalMiliseconds, bonus.ID, bonus.ActivateTime));
					// Stops at the first guild bonus structure whose ActivateBonus returns true,
					// so only one building takes the bonus.
					foreach (IslandBuilding building in IslandManager.Instance.BuildingsInScene.Values)
					{
						if (building is GuildBonusStructures)
						{
							GuildBonusStructures guildBonusStructure = building.GetComponent<GuildBonusStructures>();
							if (guildBonusStructure.ActivateBonus(bonus.ID))
							{
								break;
							}
						}
					}
				}
			}
		}

		#region Public Methods

		/// <summary>
		/// Replaces all definitions; a repeated id throws from Add.
		/// </summary>
		public static void SetGuildBonusesData(ISFSArray data)
		{
			m_GuildBonusDataTable.Clear();
			foreach (SFSObject element in data)
			{
				GuildBonusData guilBonus = new GuildBonusData(element);
				m_GuildBonusDataTable.Add(guilBonus.Id, guilBonus);
			}
		}

		/// <summary>
		/// Returns null for an unknown id. GetBonusLeftTime and LocalCanContribute use the result
		/// directly, so the definitions must be loaded before either is called.
		/// </summary>
		public static GuildBonusData GetGuildBonusesData(int bonusID)
		{
            if (m_GuildBonusDataTable.ContainsKey(bonusID))
            {
                return m_GuildBonusDataTable[bonusID];
            }
            return null;
		}

		public static void SetContributionData(ISFSArray data)
		{
			m_ContributionDataTable.Clear();
			foreach (SFSObject element in data)
			{
				ContributionData contribution = new ContributionData(element);
				m_ContributionDataTable.Add(contribution);
			}
		}

		/// <summary>
		/// Scans every row and returns a new array with those whose StructureID equals upgradeID;
		/// the array is empty when none match.
		/// </summary>
		public static ContributionData[] GetContributionData(int upgradeID)
		{
			List<ContributionData> tmp = new List<ContributionData>();
			foreach (ContributionData data in m_ContributionDataTable)
			{
				if (data.StructureID == upgradeID)
				{
					tmp.Add(data);
				}
			}

			return tmp.ToArray();
		}

		public static void RequestForActiveBonuses()
		{
			// The server reply is handled by GuildActiveBonusesReceived.
			GameSettings.Instance.Player.RequestGuildBonuses(GuildActiveBonusesReceived);
		}

		#endregion 
		#region Private Mathods
		private static void GuildActiveBonusesReceived(SFSObject data)
		{
			Debug.Log("ACTIVE BONUSES \n" + data.GetDump());
			ActiveBonusesReceived = true;
			// Clearing before the loop makes each reply a full replacement of the active set.
			m_ActiveBonuses.Clear();

			ISFSArray bonusesData = data.GetSFSArray("bonusesData");
			if (bonusesData != null)
			{
				foreach (SFSObject bonusData in bonusesData)
				{
					SetActiveBonusData(bonusData);
				}
			}

			if (OnAciveBonusesReceived != null)
			{
				OnAciveBonusesReceived();
				OnAciveBonusesReceived = null;
			}
		}

		private static ActiveBonusData SetActiveBonusData(SFSObject data)
		{
			ActiveBonusData data1 = new ActiveBonusData(data);
			// Add throws if the id is already active, so callers clear the table or remove the
			// entry first.
			m_ActiveBonuses.Add(data1.ID, data1);
			return data1;
		}

		public static ActiveBonusData GetAciveBonus(int bonusID)
		{
            if (m_ActiveBonuses.ContainsKey(bonusID))
            {
                return m_ActiveBonuses[bonusID];
            }
            return null;
			
		}

		/// <summary>
		/// Resets the active state, then removes the timers of every controller on GameSettings and
		/// destroys it. The next AddTimer then creates a fresh controller.
		/// </summary>
		public static void RemoveActiveBonuses()
		{
			ActiveBonusesReceived = false;
			m_ActiveBonuses.Clear();
			ActiveBonusesTimeController[] controllers = GameSettings.Instance.GetComponents<ActiveBonusesTimeController>();
			for (int i = 0; i < controllers.Length; i++)
			{
				controllers[i].RemoveTimers();
				UnityEngine.Object.Destroy(controllers[i]);
			}
		}

		/// <summary>
		/// Starts a countdown for each active bonus. serverTime and startGameTotalMiliseconds must
		/// be captured at the same moment: the second one is local Unix milliseconds.
		/// </summary>
		public static void SetActiveBonusTimers(long serverTime, long startGameTotalMiliseconds)
		{
			foreach (ActiveBonusData bonus in m_ActiveBonuses.Values)
			{
				AddTimer(bonus.ID, GetBonusLeftTime(serverTime, startGameTotalMiliseconds, bonus.ID, bonus.ActivateTime));
			}
		}

		/// <summary>
		/// Does nothing when no controller exists yet, which is the case until the first timer has
		/// been added.
		/// </summary>
		public static void SubsribeForTimerStepEvent(int bonusID, melritec.unity.pirates.timer.Timer.TimeElapsedHandler onStep)
		{
			ActiveBonusesTimeController bonusController = GameSettings.Instance.GetComponent<ActiveBonusesTimeController>();
			if (bonusController != null)
			{
				bonusController.SubsribeForTimerStepEvent(bonusID, onStep);
			}
		}

		public static void UnsribeFromTimerStepEvent(int bonusID, melritec.unity.pirates.timer.Timer.TimeElapsedHandler onStep)
		{
			ActiveBonusesTimeController bonusController = GameSettings.Instance.GetComponent<ActiveBonusesTimeController>();
			if (bonusController != null)
			{
				bonusController.UnsribeFromTimerStepEvent(bonusID, onStep);
			}
		}

		public static void SubsribeForTimerElaspsedEvent(int bonusID, melritec.unity.pirates.timer.Timer.TimeElapsedHandler onStep)
		{
			ActiveBonusesTimeController bonusController = GameSettings.Instance.GetComponent<ActiveBonusesTimeController>();
			if (bonusController != null)
			{
				bonusController.SubsribeForTimerElaspsedEvent(bonusID, onStep);
			}
		}

		public static void UnsribeFromTimerElaspsedEvent(int bonusID, melritec.unity.pirates.timer.Timer.TimeElapsedHandler onStep)
		{
			// Returns quietly when GameSettings.Instance is null; the other three subscribe and
			// unsubscribe methods do not check this.
			if (GameSettings.Instance == null)
			{
				return;
			}
			ActiveBonusesTimeController bonusController = GameSettings.Instance.GetComponent<ActiveBonusesTimeController>();
			if (bonusController != null)
			{
				bonusController.UnsribeFromTimerElaspsedEvent(bonusID, onStep);
			}
		}

		/// <summary>
		/// Returns whole seconds left. The current server time is estimated as serverTime plus the
		/// local milliseconds elapsed since startGameTotalMiliseconds, and the time elapsed since
		/// activation is subtracted from the duration. Example: duration 3600 s, activateTime
		/// 1,000,000, serverTime 1,500,000 and 100,000 ms local elapsed give a current time of
		/// 1,600,000, so 600 s have elapsed and 3000 s are left. The result goes negative once the
		/// bonus has expired.
		/// </summary>
		private static int GetBonusLeftTime(long serverTime, long startGameTotalMiliseconds, int id, long activateTime)
		{
			int leftTime = 0;
			long timeLastOnServer = (activateTime + GetGuildBonusesData(id).BonusDurationSec * 1000);
			// Local Unix milliseconds in UTC, the same scale as startGameTotalMiliseconds.
			long localTotalMiliseconds = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
			long localEllapsed = (localTotalMiliseconds - startGameTotalMiliseconds); 
			long currentTime = serverTime + localEllapsed;
			long ellaspedTime = (currentTime - activateTime);
			// Integer division drops partial seconds, so 600,999 ms counts as 600 s.
			leftTime = GetGuildBonusesData(id).BonusDurationSec - (int)(ellaspedTime / 1000);
			return leftTime;
		}

		public static bool BonusTimeIsElasped(int id, long activateTime)
		{
			int leftTime = GetBonusLeftTime(IslandUIManager.Instance.StartGameServerTime, IslandUIManager.Instance.StartGameLocalTotalMiliseconds, id, activateTime);
			// A result of exactly zero counts as elapsed.
			return leftTime <= 0;
		}

		/// <summary>
		/// Adds the controller to the GameSettings object on first use and reuses it afterward.
		/// </summary>
		private static void AddTimer(int bonusID, int time)
		{
			ActiveBonusesTimeController timeController = GameSettings.Instance.GetComponent<ActiveBonusesTimeController>();
			if (timeController == null)
			{
				timeController = GameSettings.Instance.gameObject.AddComponent<ActiveBonusesTimeController>();
			}
			timeController.AddTimer(bonusID, time);
		}
		#endregion

		public static void SaveLocalTime(int bonusID)
		{
			// Saves local clock time, not UTC, as a tick count string for each bonus id.
			PlayerPrefs.SetString(m_LAST_CONTRIBUTE_TIME_KEY+bonusID, DateTime.Now.Ticks.ToString());
		}

		public static bool LocalCanContribute(int bonusID)
		{
			long ticks;
			// A missing value, a value that does not parse, or -1 all allow a contribution.
			if (!long.TryParse(PlayerPrefs.GetString(m_LAST_CONTRIBUTE_TIME_KEY + bonusID, string.Empty), out ticks) || ticks == -1)
			{
				return true;
			}

			DateTime lastContributeTime = new DateTime(ticks);
			// The value is in seconds and is compared with BonusDurationSec. With a 3600 s
			// duration and 3599.5 s passed, the method returns false; it returns true only after
			// more than 3600 s.
			double ticksPassed = (DateTime.Now - lastContributeTime).TotalSeconds;
			int maxContirbuteTime = GetGuildBonusesData(bonusID).BonusDurationSec;
			return ticksPassed > maxContirbuteTime;
		}
	}

	/// <summary>
	/// The definition of one guild bonus, read from a server object; Type is parsed from the
	/// "bonusType" name and throws on an unknown name.
	/// </summary>
	public class GuildBonusData
	{
		public int MaxContributionTime;
		public int Id;
		public int MaxContributions;
		public int BonusResumptionSec;
		public int BonusDurationSec;
		public int ContributionPercent;
		public GuildBonusesData.GuildBonusTypes Type;

		public GuildBonusData(SFSObject data)
		{
			MaxContributionTime = data.GetInt("maxContributionTime");
			Id = data.GetInt("id");
			MaxContributions = data.GetInt("maxContributions");
			BonusResumptionSec = data.GetInt("bonusResumptionSec");
			BonusDurationSec = data.GetInt("bonusDurationSec");
			ContributionPercent = data.GetInt("contributionPercent");
			Type = (GuildBonusesData.GuildBonusTypes)Enum.Parse(typeof(GuildBonusesData.GuildBonusTypes), data.GetUtfString("bonusType"));
		}
	}

	/// <summary>
	/// One contribution requirement: how much of which resource or item a bonus structure needs.
	/// GetContributionData groups these rows by StructureID.
	/// </summary>
	public class ContributionData
	{
		public int Id;
		public int Amount;
		public int StructureID;
		public GuildBonusesData.ContributionClass Class;
		public GuildBonusesData.ContributionType Type;

		public ContributionData(SFSObject data)
		{
			Id = data.GetInt("id");
			Amount = data.GetInt("contributionAmount");
			StructureID = data.GetInt("bonusStructureID");
			Class = (GuildBonusesData.ContributionClass)Enum.Parse(typeof(GuildBonusesData.ContributionClass), data.GetUtfString("contributionClass"));
			Type = (GuildBonusesData.ContributionType)Enum.Parse(typeof(GuildBonusesData.ContributionType), data.GetUtfString("contributionType"));
		}
	}

	/// <summary>
	/// Pairs a bonus id with its activation time, the same value GetBonusLeftTime counts from.
	/// </summary>
	public class ActiveBonusData
	{
		public int ID;
		public long ActivateTime;

		public ActiveBonusData(SFSObject data)
		{
			ID = data.GetInt("bonusID");
			ActivateTime = data.GetLong("activateTime");
		}
	}

	/// <summary>
	/// Static tournament reward state, where -1 means no reward or position is recorded.
	/// </summary>
	public class GuildTournamentData : MonoBehaviour
	{
		private static int m_TournamentReward = -1;
		private static int m_TournamentPosition = -1;
		private static long m_TournamentFinishTime = -1;
		private static Dictionary<int, int> m_TournamentRewards = new Dictionary<int, int>();

		#region Public methods
		public static void SetTournamentData(ISFSArray data)
		{
		}
			
		public static bool HasRewards()
		{
            // All three conditions are needed: the player is in a guild, the position is above 0
            // and the reward is at least 0.
            return GameSettings.Instance.Player.IsInGuild && m_TournamentPosition > 0 && m_TournamentReward >= 0;
		}

		public static void ObtainReward()
		{
			m_TournamentReward = -1;
			m_TournamentPosition = -1;
		}

		public static int GetRewards()
		{
			return m_TournamentReward;
		}

		public static int GetPosition()
		{
			return m_TournamentPosition;
		}

		/// <summary>
		/// A non-empty array resets the reward to 0, then adds up every rewardAmount and keeps the
		/// position from the last row. Rows (3, 100) and (3, 50) give position 3 and reward 150. An
		/// empty array leaves the previous values unchanged.
		/// </summary>
		public static void SetTournamentReward(ISFSArray data)
		{
			if (data.Count > 0)
			{
				m_TournamentReward = 0;
			}

			foreach (SFSObject element in data)
			{
				m_TournamentPosition = element.GetInt("position");
				m_TournamentReward += element.GetInt("rewardAmount");
			}
		}

		public static int GetTournamentReward(int index)
		{
			// Returns -1 for any index that is not in the table.
			if (m_TournamentRewards.ContainsKey(index))
			{
				return m_TournamentRewards[index];
			}
			else
			{
				return -1;
			}
		}

		public static long GetTournamentLeftTime(long serverTime)
		{
			// Converts the millisecond difference to whole seconds.
			long leftTime = (m_TournamentFinishTime - serverTime) / 1000;
			return leftTime;
		}
		#endregion
	}
}
