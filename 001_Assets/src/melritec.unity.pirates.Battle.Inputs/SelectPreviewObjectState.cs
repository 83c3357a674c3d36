/*
 * Redirects a selection to a remembered object. It switches to the non-select state and selects
 * PrevSelection if that object is still alive; otherwise it selects the given object, which
 * becomes the new PrevSelection. Clicks and unselects are ignored.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.Inputs {
	public class SelectPreviewObjectState : IInputState {
		private readonly InputManager m_InputManager;
		private BattleObjects.BattleObject m_PrevSelection;

		public SelectPreviewObjectState(InputManager inputManager) {
			m_InputManager = inputManager;
		}

		public BattleObjects.BattleObject PrevSelection {
			get { return m_PrevSelection; }
			set { m_PrevSelection = value; }
		}

		public void SelectObject(BattleObjects.BattleObject obj) {
			m_InputManager.SetState(m_InputManager.NonSelectState);
			if (PrevSelection != null && !PrevSelection.IsDestroyed()) {
				m_InputManager.SelectObject(PrevSelection);
				m_InputManager.ClickDown(Vector3.zero);
			} else {
				PrevSelection = obj;
				m_InputManager.SelectObject(obj);
				m_InputManager.ClickDown(Vector3.zero);
			}
		}

		public void UnselectObject() {
			return;
		}

		public void ClickDown(Vector3 point) {
			return;
		}

		public void ClickUp(Vector3 point) {
			return;
		}
	}
}
