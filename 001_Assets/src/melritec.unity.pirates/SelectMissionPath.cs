/*
 * Shows a mission route on the map by switching on its sprites one at a time over two seconds, in
 * order or in reverse, or by showing a prebuilt route with no animation. ShowPath and
 * ShowRevertedPath only set the per-sprite delay, the start index and a flag. Update then steps
 * through the sprites each frame, and both directions share m_CurTime and m_CurIndex.
 */
using UnityEngine;


namespace melritec.unity.pirates
{
	public class SelectMissionPath : MonoBehaviour
	{
		public static string MISSION_WIN_KEY = "MISSION_WIN";
		public static string BONUS_MISSION_WIN_KEY = "BONUS_MISSION_WIN";

		public static RegionTypes RegionSelected;

		public GameObject PathWithoutAnimation;

		public UISprite[] Path;

		private bool m_ShowPathAnimation = false;
		private bool m_ShowRevertedPathAnimation = false;

		private float m_CurTime = 0f;
		private float m_ItemTime = 0f;
		private float m_TotalTime = 2f;

		private int m_CurIndex = 0;

		public void ShowPath()
		{
			// The two seconds are split evenly, e.g. 4 sprites give 0.5 s between reveals.
			m_ItemTime = m_TotalTime / Path.Length;
			m_ShowPathAnimation = true;
		}

		public void ShowRevertedPath()
		{
			m_ItemTime = m_TotalTime / Path.Length;
			m_CurIndex = Path.Length - 1;
			m_ShowRevertedPathAnimation = true;
		}

		public void ShowPathWithoutAnimation()
		{
			PathWithoutAnimation.SetActive(true);
		}

		public void HidePath()
		{
			SetPathEnable(false);
		}

		private void SetPathEnable(bool state)
		{
			foreach (UISprite sprite in Path)
			{
				sprite.gameObject.SetActive(state);
			}
		}

		// Update is called once per frame
		private void Update ()
		{
			if (m_ShowPathAnimation)
			{
				m_CurTime += Time.deltaTime;
				if (m_CurTime >= m_ItemTime)
				{
					// Once the index passes the last sprite, the next elapsed interval clears the
					// flag and stops the animation.
					if (m_CurIndex < Path.Length)
					{
						Path[m_CurIndex].gameObject.SetActive(true);
						m_CurIndex++;
						m_CurTime = 0f;
					}
					else
					{
						m_ShowPathAnimation = false;
					}
				}
			}
			if (m_ShowRevertedPathAnimation)
			{
				m_CurTime += Time.deltaTime;
				if (m_CurTime >= m_ItemTime)
				{
					// Counts down from the last sprite; reaching -1 ends the reverse run on the
					// next interval.
					if (m_CurIndex >= 0)
					{
						Path[m_CurIndex].gameObject.SetActive(true);
						m_CurIndex--;
						m_CurTime = 0f;
					}
					else
					{
						m_ShowRevertedPathAnimation = false;
					}
				}
			}
		}
	}
}
