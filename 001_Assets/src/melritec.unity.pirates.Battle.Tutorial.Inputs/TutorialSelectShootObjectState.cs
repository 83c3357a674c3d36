/*
 * Tutorial input state that walks the player through picking a target object. The first selection
 * points the tutorial at the object, moves the camera to it and draws the tutorial hex grid around
 * its map position. Selecting the same object again hands it to the enemy-selection state and
 * simulates a click there. It then switches to a new TutorialShootObjectState and selects the
 * object in that state too. BlackoutShowed is static, so its value carries over between instances.
 */
using UnityEngine;

using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.Missions;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.missions.data;

namespace melritec.unity.pirates.Battle.Tutorial.Inputs
{
	public class TutorialSelectShootObjectState : IInputState
	{
		private InputManager	m_InputManager;
		private BattleObject	m_SelectedObject;

        /// <summary>
        /// Static, so it outlives each state instance. The first StartTutorial call passes 0 as its
        /// last argument, and every later call passes 10.
        /// </summary>
        public static bool BlackoutShowed = false;

		public TutorialSelectShootObjectState(InputManager inputManager)
		{
			m_InputManager = inputManager;
		}

		public void SelectObject(BattleObject obj)
		{
			if (m_SelectedObject == null)
			{
				TutorialScreen.Instance.StartTutorial(obj.gameObject, RelativeDirections.Top, BlackoutShowed ? 10 : 0);
                BlackoutShowed = true;
                CameraManager.Instance.MoveCameraToPosition(obj.transform.position);
				m_InputManager.HexController.ShowSelectionHexGrid(HexType.Tutorial, obj.MapPosition);

				m_SelectedObject = obj;
			}
            else if (obj.ID == m_SelectedObject.ID)
            {
                m_InputManager.UnselectObject();

				// Order matters: the enemy-selection state must be active before SelectObject, and
				// ClickDown(Vector3.zero) then acts on that state with the object already
				// selected.
				m_InputManager.SetState(m_InputManager.SelectEnemyObjectState);
				m_InputManager.SelectObject(obj);
				m_InputManager.ClickDown(Vector3.zero);

				// The new tutorial state receives the same object as its first selection, which it
				// only records.
				m_InputManager.SetState(new TutorialShootObjectState(m_InputManager));
				m_InputManager.SelectObject(obj);
            }
		}

        public void UnselectObject()
        {
			m_InputManager.HexController.ClearSelectionHexGrid();
            // Clearing the selection makes the next SelectObject restart the tutorial pointer,
            // camera move and hex grid.
            m_SelectedObject = null;
        }

		public void ClickDown(Vector3 point)
		{
		}
		public void ClickUp(Vector3 point)
		{
		}
	}
}
