/*
 * Runs the client side of an online player-versus-player battle. It reports the battle start to
 * analytics and builds the pre-battle info panel from the server's reward data. When the battle
 * finishes, it copies the server-sent rum and crystal totals into the player's resources and
 * applies the win, lose or draw rewards to the result screen. CreateMission and the data-only
 * FinishBattle call the base mission first. The result-screen FinishBattle calls the base mission
 * last, after resources and analytics are updated.
 */
using UnityEngine;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.HUD;
using melritec.unity.pirates.Battle.UI.HUD.Attack;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI.UIInfo;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.SFSRequests;
using melritec.unity.pirates.Battle.Objectives;
using melritec.unity.pirates.Data;
using melritec.unity.pirates.playerData;
using melritec.unity.analytics;

public class MultiplayerMission : melritec.unity.pirates.Battle.Mission.BaseMultiplayerMission
{
	public MultiplayerMission()
	{
	}

	public override void CreateMission(ISFSObject data)
	{
		base.CreateMission(data);

        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart),
         AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypeOnlinePvP));
    }

	// UI "My Info"
	protected override melritec.unity.pirates.Battle.UI.UIInfo.BaseUIInfo ShowMissionInfo(ISFSObject data, string[] objectives, int duration)
	{
		// The panel is instantiated under ParentRoot and handed to SetMultiplayerUIInfo before any
		// values are shown on it.
		GameObject obj = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);
		UIMultiplayerInfo ui = obj.GetComponent<UIMultiplayerInfo>();
		SetMultiplayerUIInfo(ui);

		// The local player's ID, as a string, is the key into the per-player trophy table inside
		// winReward.
		string playerID = GameSettings.Instance.Player.PlayerCharacter.ID.ToString();

		ISFSObject winReward = data.GetSFSObject("winReward");
		ISFSObject winTrophies = winReward.GetSFSObject("trophyRewards");
		int gold = winReward.GetInt("gold");
		int trophyWin = winTrophies.GetInt(playerID);

		ISFSObject loseReward = data.GetSFSObject("loseReward");
		ISFSObject losetTrophies = data.GetSFSObject("trophyRewards");
		int trophyLose = 0;

		// trophyLose is the sum of the trophies every other player in the table would win: entries
		// {me: 12, other: 9} give trophyWin 12 and trophyLose 9.
		var keys = winTrophies.GetKeys();
		foreach (var key in keys)
		{
			if (key != playerID)
			{
				trophyLose += winTrophies.GetInt(key);
			}
		}

		int placeShipsTime = data.GetInt("placeShipsTime");
		long createBattleDate = data.GetLong("createBattleDate");

		ui.ShowInfo(objectives, gold, trophyWin, trophyLose, duration, placeShipsTime, createBattleDate);

		return ui;
	}

	// Finish UI "My Info"
	protected override void FinishBattle(ISFSObject data)
	{
		base.FinishBattle(data);

		// The resources block is optional, and when present rum is overwritten with the server's
		// total rather than added to.
		if (data.ContainsKey("resources"))
		{
			ISFSObject obj = data.GetSFSObject("resources");

			GameSettings.Instance.Player.PlayerResources.Rum = obj.GetInt("rum");

			if (obj.ContainsKey("crystals"))
			{
				// The old crystal count is kept so analytics receives only the gain: 10 before and
				// 25 from the server records 15 earned.
				int crystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
				GameSettings.Instance.Player.PlayerResources.CrystalMoney = obj.GetInt("crystals");

                Analytics.TrackCurrencyAccrualAnalytics(
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney - crystals,
                    "crystals",
                    Analytics.AccuralTypes.Earned);
			}
		}
	}

	// Finish UI "Everything Result"
	protected override void FinishBattle(ISFSObject data, MissionActions.FinishResult result, MissionActions.FinishReason reason,
	                                     UIResultScreen resultScreen)
	{
		// Logs the whole server payload before any reward is applied.
		Debug.Log(data.GetDump());

		switch (result)
		{
			case (MissionActions.FinishResult.BattleWin):
			{
				ISFSObject rewardData = data.GetSFSObject("winReward");

				int gold = rewardData.GetInt("gold");
				int trophy = rewardData.GetInt("trophy");

				string items = string.Empty;

				// Each item entry is parsed by name into InventoryItemType and added to the
				// inventory; Enum.Parse throws if the name is not a member. items ends holding the
				// last entry's type, and that is what the result screen receives.
				if (rewardData.ContainsKey("items"))
				{
					ISFSArray itemsArr = rewardData.GetSFSArray("items");
					foreach (SFSObject itemObj in itemsArr)
					{
						items = itemObj.GetUtfString("itemType");
						InventoryItemType itemid =
							(InventoryItemType)System.Enum.Parse(typeof(InventoryItemType), items);
						int count = itemObj.GetInt("count");
						GameSettings.Instance.Player.PlayerInventory.AddItem(itemid, count);
					}
				}
				// Gold is added but capped at MaxGold, so 900 plus 200 with a cap of 1000 leaves
				// 1000, while trophies are added without a cap.
				GameSettings.Instance.Player.PlayerResources.Gold = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Gold + gold,
					GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
				GameSettings.Instance.Player.PlayerResources.Trophy = GameSettings.Instance.Player.PlayerResources.Trophy + trophy;

                // Counts one more won multiplayer mission.
                GameSettings.Instance.Player.PlayerMissionsData.MultiplayerMissionOpen =
                    GameSettings.Instance.Player.PlayerMissionsData.MultiplayerMissionOpen + 1;

                resultScreen.SetMultiplayerReward(gold, trophy, items);

				AchivementData.AddProgressToAchivement(AchivementTypes.SuccessfulPirate, gold);
				AchivementData.AddProgressToAchivement(AchivementTypes.Conquer, trophy);

                Analytics.TrackCurrencyAccrualAnalytics(gold, 
                    "gold", 
                    Analytics.AccuralTypes.Earned);

                break;
			}

			case (MissionActions.FinishResult.BattleLose):
			{
				ISFSObject rewardData = data.GetSFSObject("loseReward");
				int trophy = rewardData.GetInt("trophy");

					// Lost trophies are subtracted and floored at zero: 5 minus 8 leaves 0, while
					// the screen still shows -8.
					GameSettings.Instance.Player.PlayerResources.Trophy = Mathf.Max(GameSettings.Instance.Player.PlayerResources.Trophy - trophy,
						0);

					resultScreen.SetMultiplayerReward(0, -trophy, string.Empty);

					break;
			}

			case (MissionActions.FinishResult.Draw):
			{
				// A draw changes no resources and shows zero rewards.
				resultScreen.SetMultiplayerReward(0, 0, string.Empty);
					
				break;
			}
		}

		// Analytics is tracked for every result before the base mission finishes the result
		// screen.
		TrackMissionAnalytics(result, AnalyticsEvents.AnalyticsSubEventTypes.BattleTypeOnlinePvP);

		base.FinishBattle(data, result, reason, resultScreen);
	}
}
