/*
 * Adds a row of star slots to the buy-time panel, each showing one objective outcome as an
 * obtained, lost or unobtained star. ShowInfo hides every star before the base setup. ObtainStar
 * then fills the slots from index 0 upward, one per call, labelling obtained and lost stars with
 * the localized objective text.
 */
using melritec.unity.pirates;
using melritec.unity.iTweens;
using melritec.unity.pirates.timer;
using TMPro;
using UnityEngine;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public abstract class UITimerAndStarsInfo : UITimerInfoBuyTime {
		public enum ObtainStarsTypes
		{
			ObtainStar = 0,
			LostStar,
			Unobtain
		}
		
		public GameObject[] Stars;
		public UILabel[] StarLabels;
		
		public GameObject[] LostStars;
		public UILabel[] LostStarLabels;

		public GameObject[] UnobtainedStars;
		
		/// <summary>
		/// Index of the next slot to fill. It only grows and ShowInfo does not reset it, so each
		/// star array needs at least as many entries as there are ObtainStar calls.
		/// </summary>
		private int m_ObtainedStars;
		
		public override void ShowInfo(MissionTypes missionType, string[] objectives, int goldReward, int battleTimeSec, int timeUpCount)
		{
			DisableStars();
            base.ShowInfo(missionType, objectives, goldReward, battleTimeSec, timeUpCount);
		}
		
		protected void DisableStars()
		{
			for (int i = 0; i < Stars.Length; i++)
			{
				Stars[i].SetActive(false);
			}
			for (int i = 0; i < LostStars.Length; i++)
			{
				LostStars[i].SetActive(false);
			}
			for (int i = 0; i < UnobtainedStars.Length; i++)
			{
				UnobtainedStars[i].SetActive(false);
			}
		}
		
		public void ObtainStar(ObtainStarsTypes obtainType, string objective)
		{
			switch (obtainType) 
			{	
				case ObtainStarsTypes.ObtainStar:
                    // The localization key is the objective name followed by "Objective", e.g.
                    // "Sink" gives "SinkObjective".
                    StarLabels[m_ObtainedStars].text = LocalizationManager.GetText(string.Format("{0}Objective", objective));
					Stars[m_ObtainedStars].SetActive(true);
					break;
				case ObtainStarsTypes.LostStar:
                    LostStarLabels[m_ObtainedStars].text = LocalizationManager.GetText(string.Format("{0}Objective", objective));
					LostStars[m_ObtainedStars].SetActive(true);
					break;
				case ObtainStarsTypes.Unobtain:
					UnobtainedStars[m_ObtainedStars].SetActive(true);
					break;
			}	
			
			m_ObtainedStars++;
		}
	}
}
