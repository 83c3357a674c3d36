/*
 * Holds one pending callback and runs it when the player acts: on any left click, on a click whose
 * raycast hits the Ship with a given ID, or once a defence unit selection screen instance exists.
 * StartWaitMouseClick and StartToWaitUnitSelect arm the flags that Update checks, and finishing
 * either click task destroys this whole GameObject. WaitPlaceShipToDefence polls in a coroutine
 * instead and leaves the object alive.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.ui.island;
using System;
using System.Collections;
using System.Collections.Generic;


namespace melritec.unity.pirates.island
{
    public class TipEntity : MonoBehaviour
    {
        private bool m_WaitMouseClick = false;
        private bool m_WaitUnitSelect = false;
        /// <summary>
        /// Stays -1 until StartToWaitUnitSelect sets the ship ID that must be clicked.
        /// </summary>
        private int m_UnitID = -1;

        private Action m_OnTaskFinish = null;
        private Action<Ship> m_OnUnitTaskFinish = null;

        void Update()
        {
            if (m_WaitMouseClick && Input.GetMouseButtonDown(0))
            {
                if (!m_WaitUnitSelect)
                {
                    m_WaitMouseClick = false;

                    if (m_OnTaskFinish != null)
                    {
                        m_OnTaskFinish();
                        // Cleared after the call so the callback runs only once.
                        m_OnTaskFinish = null;
                    }

                    TaskFinished();
                }
                else
                {
                    // A click that hits no ship or a ship with another ID does nothing, and the
                    // wait goes on.
                    Ship unit = GetUnitOrNull();

                    if (unit != null && unit.ID == m_UnitID)
                    {
                        if (m_OnUnitTaskFinish != null)
                        {
                            m_OnUnitTaskFinish(unit);
                            m_OnUnitTaskFinish = null;
                        }

                        TaskFinished();
                    }
                }
            }
        }

        public void StartToWaitUnitSelect(int unitId, Action<Ship> onUnitTaskFinish)
        {
            m_OnUnitTaskFinish = onUnitTaskFinish;
            m_UnitID = unitId;
            m_WaitUnitSelect = true;
            // Both flags are needed: Update checks for a click first and only then takes the unit
            // branch.
            m_WaitMouseClick = true;
        }

        public void WaitPlaceShipToDefence(Action onTaskFinish)
        {
            m_OnTaskFinish = onTaskFinish;

            StartCoroutine(m_WaitPlaceShipToDefence());
        }

        private IEnumerator m_WaitPlaceShipToDefence()
        {
            // Checks once per frame until the selection screen's static instance has been created.
            while (UIDefenceUnitSelection.UIDefenceUnitSelectionInstance == null)
                yield return null;

            if (m_OnTaskFinish != null)
            {
                m_OnTaskFinish();
                m_OnTaskFinish = null;
            }
        }

        public void StartWaitMouseClick(Action onTaskFinish)
        {
            m_OnTaskFinish = onTaskFinish;
            m_WaitMouseClick = true;
        }

        private void TaskFinished()
        {
            Destroy(gameObject);
        }

        private Ship GetUnitOrNull()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            // Only the nearest collider on the ray is checked, so a ship behind another collider
            // is not found.
            if (Physics.Raycast(ray, out hit))
            {
                GameObject obj = hit.collider.gameObject;
                Ship unit = obj.GetComponent<Ship>();

                if (obj != null && unit != null)
                {
                    return unit;
                }
            }

            return null;
        }
    }
}
