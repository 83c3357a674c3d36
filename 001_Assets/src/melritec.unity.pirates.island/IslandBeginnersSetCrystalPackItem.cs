/*
 * A time-limited starter crystal pack in the island shop that follows the shared starter pack
 * timer on IslandUIManager. Start subscribes to the timer's step and elapsed events only while
 * time remains, and otherwise disables the item at once. Expiry routes to DisableItem, and
 * OnDestroy removes both handlers.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.island
{
	public class IslandBeginnersSetCrystalPackItem : IslandCrystalPackItem 
	{
		#region MonoMethods
		protected override void Start ()
		{
			base.Start ();
            int timeDelta = (int)(IslandUIManager.Instance.StartGameServerTime - GameSettings.Instance.Player.PlayerCharacter.CreateAccountDate) / 1000;
            int timeLeft = Mathf.RoundToInt(Mathf.Max(CrystallPacksData.GetCrystallPackData(CrystallPacksData.CrystalPackTypes.Android_Pack_Starter).AvailableSeconds - timeDelta - Time.time, 0f));
			// A CurTime of zero or less means the offer is over, so no events are subscribed.
			if (IslandUIManager.Instance.StarterPackTimer.CurTime > 0f)
			{
				UpdateTimer(IslandUIManager.Instance.StarterPackTimer.CurTime);
				IslandUIManager.Instance.OnStarterPackTimerStep += UpdateTimer;
				IslandUIManager.Instance.OnStarterPackTimerElapsed += TimeElapsed;
			}
			else
			{
				DisableItem();
			}
		}
		
		protected void OnDestroy()
		{
			// Removing handlers that were never added is harmless, so this runs whether or not
			// Start subscribed.
			IslandUIManager.Instance.OnStarterPackTimerStep -= UpdateTimer;
			IslandUIManager.Instance.OnStarterPackTimerElapsed -= TimeElapsed;
		}
		#endregion

		#region Event Handler
		public void ButtonClickHandler(object sender)
		{
			// A button click goes straight to the inherited purchase handler.
			OnTreasureBuy();
		}
		#endregion

		public virtual void DisableItem()
		{
			Name.alpha = 1f;
			Icon.alpha = 1f;
			if (AmountLabel != null)
			{
				AmountLabel.alpha = 1f;
			}
			if (CostIcon != null)
			{
				CostIcon.alpha = 1f;
			}
			if (CostLabel != null)
			{
				CostLabel.alpha = 1f;
			}
			isActive = false;
		}
		
		#region Timer
		private void UpdateTimer(float time)
		{
		}

		private void TimeElapsed()
		{
			DisableItem();
		}
		#endregion
	}
}
