/*
 * Input state for the tutorial step where the player must pick a ship twice. The first
 * SelectObject starts the tutorial on the object, marks its cell, centres the camera and stores
 * it. Selecting the same ID again hands control to SelectPlayerObjectState, forwards the object
 * and a click, then raises OnObjectSelect. Selecting a different object does nothing.
 * UnselectObject clears the visuals and the stored object, so the next selection starts over.
 */
using UnityEngine;
using UnityEngine.UI;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.Battle.Tutorial.Inputs
{
	public class TutorialSelectMoveObjectState : IInputState
    {
        public delegate void ObjectSelectHandler(BattleObject obj);
        public event ObjectSelectHandler OnObjectSelect;

        /// <summary>
        /// Separate from the other tutorial state's flag; after the first start, later starts pass
        /// 10 instead of 0.
        /// </summary>
        public static bool BlackoutShowed = false;

        private InputManager m_InputManager;
        private BattleObject m_SelectedObject;

        public TutorialSelectMoveObjectState(InputManager inputManager)                 //Constructor
        {
            m_InputManager = inputManager;
        }

        public void SelectObject(BattleObject obj)
        {
            if (m_SelectedObject == null)
            {
                TutorialScreen.Instance.StartTutorial(obj.gameObject, RelativeDirections.Top, (BlackoutShowed) ? 10 : 0);
                BlackoutShowed = true;
                m_InputManager.HexController.ShowSelectionHexGrid(HexType.Tutorial, obj.MapPosition);
                CameraManager.Instance.MoveCameraToPosition(obj.transform.position);
                m_SelectedObject = obj;
            }
            else if (obj.ID == m_SelectedObject.ID)
            {
                m_InputManager.UnselectObject();
                m_InputManager.SetState(m_InputManager.SelectPlayerObjectState);
                m_InputManager.SelectObject(obj);
                // Runs after the state switch and selection, with the zero vector as the point.
                m_InputManager.ClickDown(Vector3.zero);
                if (OnObjectSelect!=null){OnObjectSelect(obj);}
                
            }
        }

        public void UnselectObject()
        {
            m_InputManager.HexController.ClearSelectionHexGrid();
            TutorialUtils.Instance.HideTutorialMovingObject();
            TutorialUtils.Instance.HideTutorialGirl();
            TutorialScreen.Instance.StopTutorial();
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
