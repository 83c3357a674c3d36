/*
 * Runs a player-versus-player battle on top of the enemy-AI mission behaviour. CreateMission sets
 * up the hex grid, lets the base class build the battle, frees the unit-placement cells after the
 * first round, and creates the local player's objectives. Unless the data carries "revange", it
 * also hooks the unit-selection events that show or hide the next-enemy button. Objective status
 * changes are sent to the info panel's stars, and the panel's observation timer starts the battle.
 * FinishBattle applies the PvP rewards to the local player's stored resources, updates
 * achievements and analytics, and then hands over to the base finish.
 */
using melritec.unity.pirates.Battle.BattleObjects.BonusBox;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.HUD;
using melritec.unity.pirates.Battle.UI.HUD.Attack;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.Battle.UI.UIResultPanels;
using melritec.unity.pirates.Battle.UI.UIResultPanels.PanelsElements;
using melritec.unity.pirates.Battle.UI.Character.Params;
using melritec.unity.pirates.Common;
using melritec.unity.pirates.Data;
using melritec.unity.pirates.Multiplayer;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.UI.Character.Params;
using melritec.unity.pirates.Battle.UI.UIElements;
using melritec.unity.pirates.ui.shipManager;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Deadwood;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.ObjectClickState;
using melritec.unity.pirates.Battle.SFSRequests;
using melritec.unity.pirates.Battle.Objectives;
using melritec.unity.pirates.Battle.Common;
using melritec.unity.pirates.Battle.FieldObjects;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.analytics;

namespace melritec.unity.pirates.Battle.Mission
{
    public class PvPMission : MissionEnemyAI
    {
        /// <summary>
        /// Observation length passed to the info panel in ShowMissionInfo; it is static, so every
        /// PvP mission shares it.
        /// </summary>
        private static int m_OBSERVED_TIME = 30;

        public PvPMission() {}

		public override void CreateMission(ISFSObject data)
		{
			// Cell geometry is set first, then the grid objects are built, and both happen before
			// the base mission setup runs.
			HexagonCell.Init (HexagonOrientation.Flat, 1.44f);
			MapManager.Instance.InitGridObjs ();

			base.CreateMission (data);

			// From the second round on, cells still marked for unit placement become plain cells,
			// so the placement zones only exist in round zero.
			if (Battle.Round > 0)
			{
				List<Point> spawnCells = MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement);

				foreach (var spawnPoint in spawnCells)
				{
					MapManager.Instance.SetCellObstacleType(spawnPoint, ObstacleType.None);
				}
			}

			//initializing objectives
			var player = Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID);
			// The objectives are built for the local player, found by the ID stored in
			// GameSettings.
			CreateObjectives(player, Battle.Objectives);

			// For a "revange" battle the main UI begins at once, and the selection-event
			// subscriptions below are skipped.
			if (data.ContainsKey("revange") == true)
			{
				m_MainUI.BeginBattle();
				return;
			}

			// The subscriptions are made only when a unit-selection panel instance exists.
			if (UIAttackUnitSelection.AttackSelectionInstance != null)
			{
				UIAttackUnitSelection.AttackSelectionInstance.OnAddUnitToScene += AttackSelectionInstance_OnAddUnitToScene;
				UIAttackUnitSelection.AttackSelectionInstance.OnRemoveUnitFromScene += AttackSelectionInstance_OnRemoveUnitFromScene;
			}
		}

        protected override BattlePlayer CreatePlayer(SFSObject data)
        {
            BattlePlayer player = base.CreatePlayer(data);

            // For each opponent, a ship is brightened when its sail colour equals the colour that
            // ShipCustomizer gives one of the local player's units for that unit's sail colour and
            // ship type.
            if (player.ItsMe() == false)
            {
                var ships = player.GetShips();
                foreach (var ship in ships.Values)
                {
                    foreach (var pUnits in GameSettings.Instance.Player.PlayerUnits.Values)
                    {
                        if (ShipCustomizer.GetSailColorByID(pUnits.sailColor, pUnits.shipType) == ship.GetSailColor())
                        {
                            var color = ship.GetSailColor();
                            // Multiplying a Color scales alpha as well, so alpha is reset to 1
                            // afterwards. For example, (0.2, 0.1, 0.4, 1) becomes (0.432, 0.216,
                            // 0.864, 2.16) and then gets alpha 1.
                            color *= 2.16f;
                            color.a = 1.0f;
                            ship.SetSailColor(color);
                        }
                    }
                }  
            }

            return player;
        }

        protected override void TimeUp(ISFSObject data)
        {
            // The crystal balance is taken before the base TimeUp so that the amount the base call
            // spends can be worked out afterwards.
            int playerCrystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney;

            base.TimeUp(data);

            // Balance before minus balance after. For example, 120 before and 100 after gives 20,
            // which is logged as crystals used to buy time in PvP. A zero or negative difference
            // is not logged.
            int crystalsUsed = playerCrystals - GameSettings.Instance.Player.PlayerResources.CrystalMoney;

            if (crystalsUsed > 0)
                Analytics.TrackAnalytics(
                    AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
            AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BuyTime), AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvP.ToString(), crystalsUsed.ToString());
        }

        #region AttackUnitSelection callbacks
        private void AttackSelectionInstance_OnAddUnitToScene(int obj)
		{
			// A value above zero hides the next-enemy button.
			if (obj > 0)
			{
				(m_MainUI as PvPUI).ButtonNextEnemy.gameObject.SetActive (false);
			}
        }

		private void AttackSelectionInstance_OnRemoveUnitFromScene(int obj)
		{
            // The button comes back only when the value is zero and the battle has not begun.
            // After the observation timer sets IsBattleBegun, it stays hidden.
            if (obj == 0 && !Battle.IsBattleBegun)
            {
				(m_MainUI as PvPUI).ButtonNextEnemy.gameObject.SetActive (true);
            }
        }
		#endregion AttackUnitSelection callbacks

		// UI "My Info"
		protected override BaseUIInfo ShowMissionInfo(ISFSObject data, string[] objectives, int duration)
		{
			// The panel is created as a child of ParentRoot and filled from the server data, using
			// the "winReward" gold, rum and trophy values, the "loseReward" trophy value and
			// "timeUpCount".
			GameObject obj = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);
			UIPvPInfo missionInfo = obj.GetComponent<UIPvPInfo>();

			ISFSObject winReward = data.GetSFSObject("winReward");
			int gold = winReward.GetInt("gold");
			int rum = winReward.GetInt("rum");
			int trophyWin = winReward.GetInt("trophy");

			ISFSObject loseReward = data.GetSFSObject("loseReward");
			int trophyLose = loseReward.GetInt("trophy");

			int timeUpCount = data.GetInt("timeUpCount");

			// The handler is attached before ShowInfo starts the panel with the observation
			// length.
			missionInfo.OnObservTimeElapsed += missionInfo_OnObservTimeElapsed;
			missionInfo.ShowInfo(objectives, gold, rum, trophyWin, trophyLose, duration, m_OBSERVED_TIME, timeUpCount);

			return missionInfo;
		}

        private void missionInfo_OnObservTimeElapsed()
        {
            // The flag is set before BeginBattle, and from then on the remove-unit handler no
            // longer re-shows the next-enemy button.
            Battle.IsBattleBegun = true;
            m_MainUI.BeginBattle();
        }

		protected override IUICharacterParams GetPlayerParams(BattlePlayer player)
		{
			// The local player gets player-style parameters and every other player gets
			// enemy-style parameters, both keyed by avatar ID.
			if (player.ItsMe())
			{ 
				return new UIPlayerCharacterParams(player.AvatarID);
			}
			else
			{ 
				return new UIEnemyCharacterParams(player.AvatarID);
			}
		}

		// Finish UI "Everything Result"
		protected override void FinishBattle(ISFSObject data, MissionActions.FinishResult result, MissionActions.FinishReason reason,
                                             UIResultScreen resultScreen)
		{
			switch (result)
			{
				case (MissionActions.FinishResult.BattleWin):
					{
						ISFSObject rewardData = data.GetSFSObject("winReward");

						int gold = rewardData.GetInt("gold");
						int rum = rewardData.GetInt("rum");
						int trophy = rewardData.GetInt("trophy");

						// The result screen shows the base reward, and any league bonus is shown
						// separately below. The local gold and rum totals include both.
						resultScreen.SetPVPReward(true, gold, rum, trophy);

						// league bonus
						if (data.ContainsKey("leagueReward") == true)
                        {
							ISFSObject leagueReward = data.GetSFSObject("leagueReward");

							int leagueGold = leagueReward.GetInt("goldReward");
							int leagueRum = leagueReward.GetInt("rumReward");

							// For example, gold 100 with a league bonus of 20 shows 100 plus a
							// bonus of 20, while 120 goes to achievements and resources.
							gold += leagueGold;
							rum += leagueRum;

							resultScreen.SetPVPBonusReward(leagueGold, leagueRum);
                        }

						//achivements
						AchivementData.AddProgressToAchivement(AchivementTypes.SuccessfulPirate, gold);
						AchivementData.AddProgressToAchivement(AchivementTypes.Conquer, trophy);

						//stars
						int stars = data.GetInt("takenStars");
						resultScreen.ShowStars(stars);

						// Gold and rum are added locally and capped at the player's maximums. For
						// example, 950 held, 120 won and a maximum of 1000 gives 1000. Trophies
						// have no cap.
						GameSettings.Instance.Player.PlayerResources.Gold = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Gold + gold,
							GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
                        Analytics.TrackCurrencyAccrualAnalytics(gold,
                            "gold",
                            Analytics.AccuralTypes.Earned);

						GameSettings.Instance.Player.PlayerResources.Rum = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Rum + rum,
							GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum);
						Analytics.TrackCurrencyAccrualAnalytics(rum,
                            "rum",
                            Analytics.AccuralTypes.Earned);

                        GameSettings.Instance.Player.PlayerResources.Trophy = GameSettings.Instance.Player.PlayerResources.Trophy + trophy;

						// Counts one more PvP win in the player's mission data.
						GameSettings.Instance.Player.PlayerMissionsData.PvPMissionOpen = GameSettings.Instance.Player.PlayerMissionsData.PvPMissionOpen + 1;

						//Invader achievement
						var players = data.GetSFSArray("playersData");
						// The scan stops at the local player's entry. Invader progress is added
						// only if none of that player's ships is destroyed.
						foreach (SFSObject playerData in players)
                        {
							var playerId = playerData.GetInt("id");
							var player = Battle.GetPlayer(playerId);

							if (player.ItsMe())
							{
								bool isShipDestroyed = false;
								foreach (var ship in player.GetShips().Values)
                                {
									if (ship.IsDestroyed())
                                    {
										isShipDestroyed = true;
										break;
                                    }
                                }

								if (isShipDestroyed == false)
								{
									AchivementData.AddProgressToAchivement(AchivementTypes.Invader);
								}
								break;
							}
                        }
                        
						break;
					}

				case (MissionActions.FinishResult.BattleLose):
					{
						ISFSObject rewardData = data.GetSFSObject("loseReward");

						int trophy = rewardData.GetInt("trophy");

						// The loss appears on the screen as a negative trophy count.
						resultScreen.SetPVPReward(false, 0, 0, -trophy);

						// Trophies never go below zero. For example, holding 10 and losing 15
						// leaves 0.
						GameSettings.Instance.Player.PlayerResources.Trophy = Mathf.Max(GameSettings.Instance.Player.PlayerResources.Trophy - trophy,
							0);

						break;
					}

				case (MissionActions.FinishResult.Draw):
					{
						// A draw shows no reward and leaves the stored resources unchanged.
						resultScreen.SetPVPReward(false, 0, 0, 0);

						break;
					}

			}

			// Analytics are logged for every result before the base class finishes the battle.
			TrackMissionAnalytics(result, AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvP);

			base.FinishBattle(data, result, reason, resultScreen);
		}

		#region Objectives

		protected void CreateObjectives(BattlePlayer player, string[] objectives)
		{
            // One objective is created per name, bound to the player's battle and the player. The
            // handler is attached before Initalize, so it receives any status change raised from
            // then on.
            foreach (var objectiveName in objectives)
            {
                BattleObjective objectiveObj = null;

				switch (objectiveName)
                {
                    case ("KillAllUnits"):
                        objectiveObj = new KillAllUnitsObjective(player.PlayerBattle, player);
                        break;

                    case ("SaveAllUnits"):
                        objectiveObj = new SaveAllUnitsObjective(player.PlayerBattle, player);
                        break;

                    case ("DestroyBuilding"):
                        objectiveObj = new DestroyBuildingObjective(player.PlayerBattle, player);
                        break;
                }

                objectiveObj.OnObjectiveStatusChanged += objective_OnObjectiveStatusChanged;
                objectiveObj.Initalize();
            }
        }

        /// <summary>
        /// Each objective status becomes a star state on the PvP info panel, keyed by the objective
        /// type name. Statuses other than these three are ignored.
        /// </summary>
        void objective_OnObjectiveStatusChanged(MissionObjectiveTypes objectiveType, MissionObjectiveStatus status)
        {
            var pvpInfo = m_InfoUI as UIPvPInfo;

            switch (status)
            {
                case (MissionObjectiveStatus.CantComplete):
                    pvpInfo.ObtainStar(UITimerAndStarsInfo.ObtainStarsTypes.Unobtain, objectiveType.ToString());
                    break;
                case (MissionObjectiveStatus.Succeeded):
                    pvpInfo.ObtainStar(UITimerAndStarsInfo.ObtainStarsTypes.ObtainStar, objectiveType.ToString());
                    break;
                case (MissionObjectiveStatus.Failed):
                    pvpInfo.ObtainStar(UITimerAndStarsInfo.ObtainStarsTypes.LostStar, objectiveType.ToString());
                    break;
            }
        }
        #endregion
    }
}
