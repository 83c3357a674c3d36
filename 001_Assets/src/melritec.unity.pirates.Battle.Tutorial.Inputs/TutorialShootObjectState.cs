/*
 * Follow-up tutorial input state that records the first object it is given without showing
 * anything. On a second selection of the same ID, it passes the object to the enemy-selection
 * state and simulates a click there. Unselecting clears the ship panel, the hex grid and both
 * tutorial helpers.
 */
using UnityEngine;

using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.island.tutorial;

namespace melritec.unity.pirates.Battle.Tutorial.Inputs
{
	public class TutorialShootObjectState : IInputState
	{
		private InputManager	m_InputManager;
		private BattleObject	m_SelectedObj;

		public TutorialShootObjectState(InputManager inputManager)
		{
			m_InputManager = inputManager;
		}

		public void SelectObject(BattleObject obj)
		{
			// When entered from TutorialSelectShootObjectState, this branch stores the object
			// straight away, so the player's next tap on it triggers the hand-off below.
			if (m_SelectedObj == null)
			{
				m_SelectedObj = obj;
			}
            else if (obj.ID == m_SelectedObj.ID)
            {
                m_InputManager.UnselectObject();

				m_InputManager.SetState(m_InputManager.SelectEnemyObjectState);
				m_InputManager.SelectObject(obj);
                m_InputManager.ClickDown(Vector3.zero);
            }
		}

		public void UnselectObject()
		{
            m_SelectedObj = null;

            MainUI.Instance.HideShipUI();
            m_InputManager.HexController.ClearSelectionHexGrid();

            TutorialUtils.Instance.HideTutorialMovingObject();
            TutorialUtils.Instance.HideTutorialGirl();
		}

		public void ClickDown(Vector3 point)
		{
		}
		public void ClickUp(Vector3 point)
		{
		}
	}
}
