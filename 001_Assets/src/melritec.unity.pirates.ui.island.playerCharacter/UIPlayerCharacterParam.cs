/*
 * Shows one hero parameter as a value label and a progress bar that animates toward a new fill.
 * Setting the base or bonus value rewrites the label and restarts a half-second lerp from the
 * bar's current fill. Update advances that lerp each frame until the duration runs out.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
	public class UICharacterParam : UnityEngine.MonoBehaviour
	{
		private float m_TotalTime = 0.5f;

		[HeaderAttribute("Labels")]
		public UILabel ParamName;
		public UILabel ParamValue;
		[HeaderAttribute("Buttons")]
		public UIButtonClick ButtonAddValue;
		public UIButtonClick ButtonInfo;
		[HeaderAttribute("Other")]
		public UISprite ProgressBar;

		public CharacterData.HeroParams ParamType {get; set;}

		private int m_CurParamValue = 0;
		private int m_CurBonusParamValue = 0;

		private const string m_PatternWithBonus = "{0}[00FF00]+{1}[-]/{2}";
		private const string m_PatternNoBonus = "{0}/{1}";

		private float m_CurTime = 0;
		private float m_From;
		private float m_To;
		private bool m_IsUpdatingBar = false;

		public void SetParamValue(int paramValue)
		{
			m_CurParamValue = paramValue;
			UpdateParamValue();
			UpdateBar();
		}

		public void SetBonusParamValue(int bonusParamValue)
		{
			m_CurBonusParamValue = bonusParamValue;
			UpdateParamValue();
			UpdateBar();
		}

		private void UpdateParamValue()
		{
			// The bonus is shown only when positive: base 6 with bonus 3 gives "6+3/15" with the
			// bonus in NGUI green, while a zero or negative bonus gives "6/15".
			ParamValue.text = m_CurBonusParamValue > 0 ? 
								string.Format(m_PatternWithBonus, m_CurParamValue, m_CurBonusParamValue, 15) :
								string.Format(m_PatternNoBonus, m_CurParamValue, 15);
		}

		private void UpdateBar()
		{
			// Starting from the current fill lets a new value interrupt a running animation
			// without a jump.
			m_From = ProgressBar.fillAmount;
			// Fill is base plus bonus over 15, so base 6 and bonus 3 give 9/15 = 0.6.
			m_To = (m_CurParamValue + m_CurBonusParamValue) / 15f;
			m_CurTime = 0;
			m_IsUpdatingBar = true;
		}

		private void Update()
		{
			if(m_IsUpdatingBar)
			{
				m_CurTime += Time.deltaTime;
				ProgressBar.fillAmount = Mathf.Lerp(m_From, m_To, m_CurTime / m_TotalTime);
				if(m_CurTime >= m_TotalTime)
				{
					// Sets the exact target and stops the per-frame work once the duration has
					// elapsed.
					ProgressBar.fillAmount = m_To;
					m_IsUpdatingBar = false;
				}
			}
		}
	}
}
