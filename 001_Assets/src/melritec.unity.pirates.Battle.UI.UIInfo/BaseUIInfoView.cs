/*
 * Battle info panels. BaseUIInfo fills the objective and reward labels and destroys its GameObject
 * on Close. BaseUIMultiplayerInfo adds a progress bar and three countdowns, each a Timer component
 * added to the same GameObject. The unit-placement countdown starts only after the server reports
 * its time, so the remaining seconds account for the time already spent since the battle was
 * created. The turn countdown is reused across turns and, only on the local player's turn,
 * requests the next round when it runs out; the reconnection countdown temporarily replaces the
 * turn label.
 */
using UnityEngine;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows;
using TMPro;
using System;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.Battle.UI.UIInfo
{
	public abstract class BaseUIInfo : MonoBehaviour
	{
		public TextMeshPro 	TitleText;
		public UILabel		ObjectiveTitle;
		public UILabel		ObjectiveText;
		public UILabel		RewardLabel;
		public UILabel		RewardMoney;
		public Vector3		WindowSlideOffset;

		public abstract void HideUIInfo (long endBattleDate);
		
		public void ShowInfo(string[] objectives, int goldReward)
		{
			RewardLabel.text		= LocalizationManager.GetText("RewardText");
			RewardMoney.text		= goldReward.ToString();
			ObjectiveTitle.text 	= LocalizationManager.GetText("ObjectiveTitle");

			string objText = string.Empty;
			// Joins the localized texts one per line. For example, {"Kill","Survive"} reads the
			// keys KillObjective and SurviveObjective as two lines; an empty array leaves the text
			// empty.
			foreach(string obj in objectives)
			{
				if (objText != string.Empty)
				{
					objText += "\n"; 
				}

				objText += LocalizationManager.GetText(obj + "Objective"); 
			}

			ObjectiveText.text		= objText;
		}

		public virtual void Close()
		{
			Destroy(gameObject);
		}
	}

	public class BaseUIMultiplayerInfo : UITimerInfo
	{
		public UISprite		ProgressBG;
		public UISprite		ProgressFG;
		public UILabel		ProgressText;

		public UILabel		TurnLeftTimeLabel;

		public UILabel		BattleLabel;
		public UILabel		ReconectionTimeLabel;

		/// <summary>
		/// Turn length in seconds, passed to each turn timer's Init.
		/// </summary>
		private int			m_TurnTime = 20;
		private int			m_PlaceShipsTime;
		private string		m_TurnStr = string.Empty;

		private long		m_CreateBattleDate;

		private float		m_TimeOnPause;

        private Timer		m_TurnTimer;
		private Timer		m_PlaceUnitTimer;
		private Timer		m_ReconectionTimer;

		public void ShowInfo(string[] objectives, int goldReward, int battleTimeSec, int placeShipsTime, long createBattleDate)
		{
			ShowInfo(objectives, goldReward, battleTimeSec);

			TitleText.text = LocalizationManager.GetText("SinglePlayerTitle");
			
			SetProgress( 0.0f );

			m_PlaceShipsTime		= placeShipsTime;
			m_CreateBattleDate	= createBattleDate;
		}

		private void ServerTimeRecived( Sfs2X.Entities.Data.SFSObject data )
		{
			long curTime = data.GetLong( "timeMillis" );
			
			// Remaining time is the placement time minus whole seconds since creation: 60 -
			// (1025500 - 1000000)/1000 = 60 - 25 = 35 seconds.
			StartPlaceUnitTimer( m_PlaceShipsTime - (int)((curTime - m_CreateBattleDate) / 1000));
		}

		public void SetProgress( float progress )
		{
			// Below 5% the foreground is hidden. Its width is progress times the background width,
			// so 0.5 of 200 gives 100, shown as 50%.
			if ( progress < 0.05f )
			{
				ProgressFG.gameObject.SetActive( false );
			}
			else
			{
				ProgressFG.gameObject.SetActive( true );
			}
			
			ProgressFG.SetDimensions( Mathf.RoundToInt( progress * ProgressBG.localSize.x ), (int)ProgressBG.localSize.y );
			
			ProgressText.text = Mathf.RoundToInt( progress * 100 ) + "%";
		}

		public override void HideUIInfo (long endBattleDate)
		{
			base.HideUIInfo (endBattleDate);

			StopPlaceUnitsTimer();
		}
		
		public override void Close()
		{
			if(m_TurnTimer != null)
				StopTurnTimer();

			if(m_PlaceUnitTimer != null)
				StopPlaceUnitsTimer();

			base.Close();
		}

		#region  TIMERS

		public void StartTurnTimer(bool playerTurn)
		{
			if (m_TurnTimer == null)
			{
				m_TurnTimer = gameObject.AddComponent<Timer>();
			}
			
			// The same timer is reused each turn: it is stopped and ResetEvents is called before
			// handlers are added again.
			m_TurnTimer.StopCountdown();
			
			m_TurnTimer.ResetEvents();

			// Only the local player's timeout triggers the next-round request.
			if (playerTurn)
			{
				m_TurnTimer.OnTotalTimeElapsed += turnTimer_OnTotalTimeElapsed;
			}

			TurnLeftTimeLabel.color = playerTurn ? new Color32(139, 221, 62, 255) : new Color32(233, 50, 50, 255);
			m_TurnStr = playerTurn ? LocalizationManager.GetText("MultiplayerTurnPlayer") : LocalizationManager.GetText("MultiplayerTurnEnemy");

			TurnLeftTimeLabel.text = string.Format(m_TurnStr, m_TurnTime);
			
			m_TurnTimer.OnStep += turnTimer_OnStep;
			m_TurnTimer.Init(m_TurnTime);
			
			m_TurnTimer.StartCountdown();
		}
		
		public void StopTurnTimer()
		{
			// Stop, pause and resume all need a prior StartTurnTimer call, since m_TurnTimer is
			// created there.
			m_TurnTimer.StopCountdown();
		}

		public void PauseTurnTimer()
		{
			m_TimeOnPause = m_TurnTimer.CurTime;
			
			m_TurnTimer.StopCountdown();
		}
		
		public void ResumeTurnTimer()
		{
			// Restarts from the time saved by PauseTurnTimer. Without a prior pause it uses the
			// last saved value, which is 0 at first.
			m_TurnTimer.Init( m_TimeOnPause );
			m_TurnTimer.StartCountdown();
		}
		
		private void turnTimer_OnStep(Timer sender)
		{
			TurnLeftTimeLabel.text = string.Format(m_TurnStr, sender.CurTime);
		}
        
		private void turnTimer_OnTotalTimeElapsed(Timer sender)
		{ 
			// Skipped while movement input is off, for example while a bonus purchase awaits
			// confirmation. Otherwise it clears windows, markers and selection, blocks selection
			// and asks for the next round.
			if(InputManager.Instance.EnableMovingInput)
			{
				WindowsManager.Instance.DisableAllWindows();
				
				MarkersController.Instance.ClearMarkers();
				InputManager.Instance.UnselectObject();
				InputManager.Instance.SetState( InputManager.Instance.BlockSelectState );
				InputManager.Instance.SelectObject(null);
				
				GameSettings.Instance.Player.RequestStartNextRound();
			}
		}

		public void StartPlaceUnitTimer()
		{
			GameSettings.Instance.Player.RequestServerTime(ServerTimeRecived);
		}

		private void StartPlaceUnitTimer(int leftSeconds)
		{
			// Adds a fresh Timer component on each call. The first step is shown at once rather
			// than after the first tick.
			m_PlaceUnitTimer = gameObject.AddComponent<Timer>();
			
			m_PlaceUnitTimer.OnStep += placeUnitTimer_OnStep;
			m_PlaceUnitTimer.OnTotalTimeElapsed += placeUnitTimer_OnTotalTimeElapsed;
			
			m_PlaceUnitTimer.Init( leftSeconds );
			
			m_PlaceUnitTimer.StartCountdown();

			placeUnitTimer_OnStep( m_PlaceUnitTimer );
		}

        private void placeUnitTimer_OnStep(Timer sender)
        {
			var span = new TimeSpan(0, 0, (int)sender.CurTime);
			// TimeSpan prints hh:mm:ss, and dropping the first three characters leaves mm:ss, so
			// 95 seconds gives 01:35.
			TimerLabel.text = span.ToString().Remove(0, 3);
		}

		private void placeUnitTimer_OnTotalTimeElapsed(Timer sender)
		{
			StopPlaceUnitsTimer();

			// Leaves the battle only if the ship placement manager still exists and is enabled
			// when time runs out.
			if(UIShipManager.Instance != null && UIShipManager.Instance.enabled)
			{
				GameSettings.Instance.Player.RequestExitFromBattle();
			}
		}

		public void StopPlaceUnitsTimer()
		{
            if (m_PlaceUnitTimer != null)
            {
                m_PlaceUnitTimer.StopCountdown();
                Destroy(m_PlaceUnitTimer);
            }
		}

		public void RemovePlaceUnitsTimerTimeElapsedEvent()
		{
			m_PlaceUnitTimer.OnTotalTimeElapsed -= placeUnitTimer_OnTotalTimeElapsed;
		}

		#region RECONECTION

		public void StartReconectionTimer(int time)
		{
            if (m_ReconectionTimer == null)
            {
                m_ReconectionTimer = gameObject.AddComponent<Timer>();
            }

            m_ReconectionTimer.StopCountdown();
            
            m_ReconectionTimer.ResetEvents();

            m_ReconectionTimer.OnStep += reconectionTimer_OnStep;
            m_ReconectionTimer.Init(time);

            m_ReconectionTimer.StartCountdown();

			BattleLabel.text = LocalizationManager.GetText("PvPDisconectedTitle");

			reconectionTimer_OnStep(m_ReconectionTimer);

			// The turn label is hidden while waiting for reconnection and shown again by
			// StopReconectionTimer.
			TurnLeftTimeLabel.gameObject.SetActive(false);
		}

		public void StopReconectionTimer()
		{
			m_ReconectionTimer.StopCountdown();

			Destroy(m_ReconectionTimer);

			BattleLabel.text = string.Empty;
			ReconectionTimeLabel.text = string.Empty;

			TurnLeftTimeLabel.gameObject.SetActive(true);
		}

		private void reconectionTimer_OnStep(Timer sender)
        {
			ReconectionTimeLabel.text = string.Format(LocalizationManager.GetText("PvPDisconectedLeft"), sender.CurTime);
		}

		private void reconectionTimer_OnTotalTimeElapsed(Timer sender)
		{
			StopReconectionTimer();
		}
		
		#endregion 

		#endregion
	}
}
