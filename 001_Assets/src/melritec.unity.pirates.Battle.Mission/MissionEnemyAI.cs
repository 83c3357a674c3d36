/*
 * Sets up a battle against a computer-controlled opponent on top of the shared mission setup. On a
 * fresh battle (round zero or less) it moves the camera to the unit-placement cell furthest along
 * z, zooms in, and unlocks camera and attack input once the queued camera actions finish. Each
 * player that is not the local one gets automatic control and a camera move queued toward its
 * first living ship. Bought-time replies take crystals from both the battle player and the stored
 * player resources and refresh the timer panel; a helper reports wins and losses to analytics.
 */
using System.Collections.Generic;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Bonuses;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.analytics;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Mission
{
	public abstract class MissionEnemyAI : BaseMission {

		public UIButtonClick ScreenShotDisableUIButton;

		public override void CreateMission(ISFSObject data){
			// Battle is set by the base setup, so the base call must come before Battle.Round is
			// read.
			base.CreateMission(data);

			if(this.Battle.Round <= 0){
				// At least one unit-placement cell must exist, since islands[0] is read directly.
				List<Point> islands = MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement);
				Vector3 islcenterPos = MapManager.Instance.GetPositionByCellIndex(islands[0]);

				
				// Starts from the first cell and keeps whichever position has the largest z; cells
				// at z 3, 7 and 5 end on the one at 7.
				foreach (Point p in islands)
				{
					Vector3 pos = MapManager.Instance.GetPositionByCellIndex(p);
					if(pos.z > islcenterPos.z)
						islcenterPos = pos;
				}
				
				// Moves the target one unit back along z, so the camera aims just short of the
				// furthest placement cell.
				islcenterPos.z -= 1;
				CameraManager.Instance.AddActionMove(islcenterPos, 0.5f,0f);
				CameraManager.Instance.AddActionZoom(20, 1.0f, null);
				// EnableCamera runs after the queued move and zoom have played out, so input stays
				// locked during the opening sequence.
				CameraManager.Instance.OnCamActionsExecuteDelayExpired += this.EnableCamera;
                CameraManager.Instance.LaunchCameraActions();
			}
		}
		
		protected override BattlePlayer CreatePlayer(SFSObject data)
		{
			BattlePlayer player = base.CreatePlayer(data);
			// Only opponents are handled here; the local player keeps manual control.
			if(!player.ItsMe())
			{
				foreach(var s in player.GetShips().Values)
				{
					// Ships with no health are skipped; the break queues at most one move per
					// opponent, and none if every ship is sunk.
					if(s.CurrentHealth > 0)
					{
						CameraManager.Instance.AddActionMove(s.transform.position, 1.0f,0f);
						break;
					}
				}
				
				this.AddAutoControl(player, new AIManagerSkills());
			}
			return player;
		}


        protected override void EnterToBattle(ISFSObject data, BattlePlayer player)
        {
            base.EnterToBattle(data, player);

            // After entering, the camera zooms back to its standard height, and input is unlocked
            // the same way as in the opening sequence.
            CameraManager.Instance.AddActionZoom(CameraManager.CameraHeight, 0.5f, null);
            CameraManager.Instance.OnCamActionsExecuteDelayExpired += this.EnableCamera;
            CameraManager.Instance.LaunchCameraActions();
        }

        void TimeUpRecived(SFSObject data)
        {
            TimeUp(data);
        }

        protected override void TimeUp(ISFSObject data)
        {
            // A NoResources reply only logs, and a reply flagged battleWasEnd changes nothing.
            if (!data.ContainsKey("NoResources"))
            {
                // The info panel must be a UITimerInfoBuyTime here, otherwise the cast throws
                // InvalidCastException.
                UITimerInfoBuyTime timerInfoBuy = (UITimerInfoBuyTime)this.m_InfoUI;

                if (!data.ContainsKey("battleWasEnd"))
                {
                    int playerID = data.GetInt("playerID");
                    int endTimer = data.GetInt("leftTime");
                    int useAmountLeft = data.GetInt("useAmountLeft");
                    int crystalForRush = data.GetInt("crystalCost");

                    BattlePlayer player = this.Battle.GetPlayer(playerID);
                    player.RemoveCrystals(crystalForRush);
                    // The stored crystal count is clamped at zero: with 5 crystals and a cost of 8
                    // it becomes 0.
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = Mathf.Max(GameSettings.Instance.Player.PlayerResources.CrystalMoney - crystalForRush, 0);
                    timerInfoBuy.TimeBought(endTimer, useAmountLeft);
                }
            }
            else
            {
                Debug.Log("NoResources for buy time");
            }
        }

        void EnableCamera()
        {
            CameraManager.BlockMoving = false;
            CameraManager.BlockRotation = false;
            CameraManager.BlockZooming = false;

            if (UIAttackUnitSelection.AttackSelectionInstance != null)
            {
                UIAttackUnitSelection.AttackSelectionInstance.EnableInput = true;
            }
        }

        void ScreenShotHandler(object sender)
        {
            // The main UI and the info panel are toggled together, so both are always shown or
            // hidden as a pair.
            if (m_MainUI.ShowUI)
            {
                m_MainUI.ShowUI = false;
                this.m_InfoUI.gameObject.SetActive(false);
            }
            else
            {
                m_MainUI.ShowUI = true;
                this.m_InfoUI.gameObject.SetActive(true);
            }
        }

        protected void TrackMissionAnalytics(MissionActions.FinishResult result, AnalyticsEvents.AnalyticsSubEventTypes subEventType1, AnalyticsEvents.AnalyticsSubEventTypes subEventType2)
        {
            // Only wins and losses are tracked; any other result sends no event.
            if (result == MissionActions.FinishResult.BattleWin)
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleWin), AnalyticsEvents.SubEventName(subEventType1), AnalyticsEvents.SubEventName(subEventType2));
            } else if (result == MissionActions.FinishResult.BattleLose)
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleLost), AnalyticsEvents.SubEventName(subEventType1), AnalyticsEvents.SubEventName(subEventType2));
            }
        }

    }
}
