/*
 * Idle input state that only reacts to selection. By the object's owner, it switches InputManager
 * to the player or enemy selection state and hands the object to that state. Clicks and unselect
 * do nothing.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.Battle.Inputs
{
    public class NonSelectState : IInputState
    {
        private readonly InputManager m_InputManager;

        public NonSelectState(InputManager inputManager)
        {
            m_InputManager = inputManager;
        }

        #region Implementation of IInputState

        public void SelectObject(BattleObject obj)
        {
            if (obj.GetPlayer().ItsMe())
                m_InputManager.SetState(m_InputManager.SelectPlayerObjectState);
            else
                m_InputManager.SetState(m_InputManager.SelectEnemyObjectState);

            // The call goes back through InputManager to the state just set; without the SetState
            // above, it would recurse into this method.
            m_InputManager.SelectObject(obj);
        }

        public void UnselectObject()
        {
        }

        public void ClickDown(Vector3 point)
        {
        }

        public void ClickUp(Vector3 point)
        {
        }

        #endregion
    }
}
