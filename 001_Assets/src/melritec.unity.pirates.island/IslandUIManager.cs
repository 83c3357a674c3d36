/*
 * Slides a UI screen in and out with iTween, shrinks it on narrow aspect ratios, and locks island
 * input while it is shown. A screen calls Init to lock island and player input, reset its
 * transform to a start offset and scale it, then MoveScreenOnStart or MoveScreenOnStartInShop to
 * animate in. MoveScreenOnEnd or MoveScreenOnEndInShop animates it out and, on completion,
 * destroys the screen or its parent and restores input. When AddUICount was called first, the
 * shared WindowsController.UICount tracks counted screens, so island UI input comes back only
 * after that count drops to zero.
 */
namespace melritec.unity.pirates.island
{
	using UnityEngine;
using melritec.unity.iTweens;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using System.Collections.Generic;
	using melritec.unity.pirates.message;

	/// <summary>Moves and scales UI screens.</summary>
	public class UIScreenTools : MonoBehaviour
	{
		/// <summary>
		/// When true, this screen joins WindowsController's shared open-screen count; only
		/// AddUICount sets it, so it must run before Init or the opening is not counted while the
		/// closing still decrements.
		/// </summary>
		bool m_uiCount = false;

		float m_MoveTime = 0.5f;

		/// <summary>
		/// m_x is the x that MoveScreenOnEnd slides the screen out to; m_y and m_z are the start
		/// height and depth used by the overloads that take no position.
		/// </summary>
		float m_x = 650;
		float m_y = 950;
		float m_z = 2000;

		public void Init()
		{
			Init(m_y, m_z, 1.7f);
		}

		public void Init(float minScale)
		{
			Init(m_y, m_z, minScale);
		}

		public void Init(float yPosition, float zPosition, float minScale)
		{
			if(IslandUIManager.Instance != null)
				IslandUIManager.Instance.DisableInputAndAllUI = true;

			if(PlayerIslandManager.Instance != null)
				PlayerIslandManager.Instance.DisableInput = true;

			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = new Vector3(0, yPosition, zPosition);
			Scale(minScale);
			// Paired with the decrement in MoveComplete; the shop entry path increments in
			// MoveScreenOnStartInShop instead, so counting there as well would count one screen
			// twice.
			if (m_uiCount) {
				WindowsController.Instance.UICount += 1;
			}
		}

		/// <summary>
		/// Unlike the three-argument overload, this one leaves the input flags and UICount
		/// untouched and only resets position and scale.
		/// </summary>
		public void Init(float yPosition, float zPosition, float minScale, bool state)
		{
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = new Vector3(0, yPosition, zPosition);
			Scale(minScale);
		}

		public void MoveScreenOnStart()
		{
			MoveTo(new Vector3(0, 0, transform.localPosition.z), iTween.EaseType.easeOutBack);
		}

		public void MoveScreenOnStartInShop(float yPos, iTween.EaseType type)
		{
			if (m_uiCount) {
				WindowsController.Instance.UICount += 1;
			}
			MoveTo(new Vector3(0, yPos, transform.localPosition.z), type);
		}

		public void MoveScreenOnEnd()
		{
			// The callback is looked up by name on gameObject when the tween ends, so renaming
			// OnComplete silently stops teardown and input restore.
			MoveTo(new Vector3(m_x, 0, transform.localPosition.z), iTween.EaseType.easeInBack, "OnComplete");
		}

		public void MoveScreenOnEndInShop(float yPox, iTween.EaseType type)
		{
			// Keeps the current x and ends in OnCompleteWithParent, which destroys the parent
			// object, so the screen must have a parent.
			MoveTo(new Vector3(transform.localPosition.x, yPox, transform.localPosition.z), type, "OnCompleteWithParent");
		}

		void MoveTo(Vector3 pos, iTween.EaseType easeType)
		{
			AudioManager.Instance.Play(AudioManager.Instance.OpenWindowSound);
			iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", m_MoveTime, "islocal", true, "easetype", easeType));
		}

		void MoveTo(Vector3 pos, iTween.EaseType easeType, string onCompleteFunction)
		{
			AudioManager.Instance.Play(AudioManager.Instance.OpenWindowSound);
			iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", m_MoveTime, "islocal", true, "easetype", easeType,
				"oncomplete", onCompleteFunction, "oncompletetarget", gameObject));
		}

		public void Scale(float minNotScaleSize)
		{
			if(minNotScaleSize == 0)
				return;
			
			// Scales down only when the screen is narrower than minNotScaleSize, for example
			// 1024x768 gives 1.333, and with 1.7 the factor is 1.333 / 1.7 ≈ 0.784; Init resets
			// localScale to one first, so the factor does not stack across calls.
			float f = (float)Screen.width / (float)Screen.height;
			if (f < minNotScaleSize) {
				float m_scaleFactor = f / minNotScaleSize;
				transform.localScale = new Vector3(transform.localScale.x * m_scaleFactor, transform.localScale.y * m_scaleFactor, transform.localScale.z * m_scaleFactor);
			}
		}

		private void OnComplete()
		{
			MoveComplete();
			Destroy(gameObject);
		}

		private void OnCompleteWithParent()
		{
			MoveComplete();
			Destroy(gameObject.transform.parent.gameObject);
		}

		void MoveComplete()
		{
			if (m_uiCount) {
				WindowsController.Instance.WindowsList.Remove (gameObject);
				WindowsController.Instance.UICount -= 1;
				// Counted screens re-enable island UI input only once the last counted one has
				// closed.
				if (WindowsController.Instance.UICount <= 0) {
					IslandUIManager.Instance.DisableInputAndAllUI = false;
				}
				// Player input is restored on every close, even while other counted screens stay
				// open.
				if(PlayerIslandManager.Instance != null)
					PlayerIslandManager.Instance.DisableInput = false;
			} else {
				IslandUIManager.Instance.DisableInputAndAllUI = false;
				if(PlayerIslandManager.Instance != null)
					PlayerIslandManager.Instance.DisableInput = false;
			}
		}

		public void AddUICount()
		{
			m_uiCount = true;
		}
	}
}
