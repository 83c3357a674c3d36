/*
 * Popup contract: message popups take an onComplete Action, and rate-me prompts take a callback
 * that receives a PopupManager.RatemeResult.
 */
using melritec.unity.pirates.playerData;
using System;

namespace melritec.unity.popup
{
	public interface iPopup
	{
		void ShowPopUp(string title, string message, Action onComplete);

		void ShowPopUp(string title, string message, string buttonOKText, Action onComplete);

		void ShowRateMe(Action<PopupManager.RatemeResult> onComplete);

		void ShowRateMe(string title, string message, Action<PopupManager.RatemeResult> onComplete);

		/// <summary>
		/// The fullest overload also sets the title, the message and the texts for rating,
		/// reminding and declining.
		/// </summary>
		void ShowRateMe(string title, string message, string rateStr, string remindStr, string declineSte, Action<PopupManager.RatemeResult> onComplete);
	}
}
