/*
 * Base class for pop-up menus over island objects, holding one button whose click callbacks are
 * added through AddHandler and one tracked glow effect.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
	public abstract class ObjectPopUpMenu : MonoBehaviour
	{
		public UIButtonClick Button;
		protected GameObject m_CurGlowEffect;

		public GameObject CurGlowEffect
		{
			get 
			{
				return m_CurGlowEffect;
			}

			set 
			{
				m_CurGlowEffect = value;
			}
		}

		public void AddHandler(UIButtonClick.MouseUpClickHeadler click)
		{
			Button.AddCallback(click);
		}

		/// <summary>
		/// Hides the previous glow before showing the new one, so only one glow stays lit, whereas
		/// the CurGlowEffect setter swaps the reference without toggling either.
		/// </summary>
		public void SetGlowEffect(GameObject glowEffect)
		{
			if (m_CurGlowEffect != null)
			{
				m_CurGlowEffect.gameObject.SetActive(false);
			}

			glowEffect.gameObject.SetActive(true);
			m_CurGlowEffect = glowEffect;
		}


	}
}
