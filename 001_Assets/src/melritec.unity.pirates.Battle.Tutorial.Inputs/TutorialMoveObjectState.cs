/*
 * Input state for the tutorial step where the player must move a ship to one fixed cell. The first
 * SelectObject marks that cell with a tutorial hex, starts the tutorial pointer on it, centres the
 * camera and keeps the object; later calls do nothing. ClickDown sends the move only for a click
 * on that cell inside a Move or MoveShoot selection, then switches the manager to
 * BlockSelectState. UnselectObject hides the ship UI and tutorial visuals but leaves the stored
 * object set.
 */
using UnityEngine;
using UnityEngine.UI;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.Battle.Tutorial.Inputs
{
    public class TutorialMoveObjectState : IInputState
    {
        /// <summary>
        /// Static, so every instance shares it: once any tutorial start has run, later starts pass
        /// 10 instead of 0.
        /// </summary>
        public static bool BlackoutShowed = false;

        private InputManager m_InputManager;
        private Point m_MovePoint;
        private BattleObject m_SelectedObj;

        public TutorialMoveObjectState(InputManager inputManager, Point movePoint)              //Constructor
        {
            m_InputManager = inputManager;
            m_MovePoint = movePoint;
        }

        public void SelectObject(BattleObject obj)
        {
            if (m_SelectedObj == null)
            {
                Vector3 pos = MapManager.Instance.GetPositionByCellIndex(m_MovePoint);

                m_InputManager.HexController.ShowSelectionHexGrid(HexType.Tutorial ,m_MovePoint);
                GameObject tutorialHexs = GameObject.Find("SelectionGridsHexes");      //Show hexes for booting player to select one of them
                if (tutorialHexs != null)
                {
                    Transform tutorial = tutorialHexs.transform.Find("Tutorial");
                    TutorialScreen.Instance.StartTutorial(tutorial.gameObject, RelativeDirections.Top,(BlackoutShowed)?10:0);
                }
                // Set even when the hex container is not found.
                BlackoutShowed = true;

                CameraManager.Instance.MoveCameraToPosition(pos);
                m_SelectedObj = obj;
            }
        }

        public void UnselectObject()
        {
            MainUI.Instance.HideShipUI();
            m_InputManager.HexController.ClearSelectionHexGrid();
            TutorialUtils.Instance.HideTutorialMovingObject();
            TutorialUtils.Instance.HideTutorialGirl();
            TutorialScreen.Instance.StopTutorial();
        }

        public void ClickDown(Vector3 point)
        {
            Point cell = MapManager.Instance.GetCellIndexByPosition(point);

            if (m_MovePoint == cell && m_SelectedObj != null)
            {
                // The Unspecified check applies only to the Move test; the MoveShoot test is
                // evaluated on its own.
                if ((cell != Point.Unspecified && m_InputManager.HexController.checkIfPointInsideSelection(HexType.Move, cell)) || m_InputManager.HexController.checkIfPointInsideSelection(HexType.MoveShoot, cell))
                {
                    GameSettings.Instance.Player.RequestMove(m_SelectedObj.ID, cell);
                    m_InputManager.UnselectObject();
                    m_InputManager.SetState(m_InputManager.BlockSelectState);
                    m_InputManager.SelectObject(null);
                }
            }
        }

        public void ClickUp(Vector3 point)
        {

        }
    }
}
