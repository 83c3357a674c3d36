/*
 * Input state that blocks map clicks while an object is selected. Selecting turns
 * EnableMovingInput off, unselecting turns it back on, and clicks are ignored. InputManager starts
 * in this state.
 */
using melritec.unity.pirates.Battle.BattleObjects;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Inputs
{
    public class BlockSelectState : IInputState
    {
        private readonly InputManager m_InputManager;

        public BlockSelectState(InputManager inputManager)
        {
            m_InputManager = inputManager;
        }

        #region Implementation of IInputState

        public void SelectObject(BattleObject obj)
        {
            m_InputManager.EnableMovingInput = false;
        }

        public void UnselectObject()
        {
            // While moving input is off, InputManager.processMouseClick returns before any
            // raycast.
            m_InputManager.EnableMovingInput = true;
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
