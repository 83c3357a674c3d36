/*
 * Animates a building's health bar from a starting value up to its maximum over five seconds, then
 * destroys the debris and health bar and fires the completion callbacks. InitRepair stores the
 * objects and callbacks and adds the instance to a static list shared by all instances; nothing
 * moves until the static StartRepair flags every listed instance and empties the list. Each
 * flagged instance then interpolates health in Update and, once the time runs out, calls
 * EndRepairing, which ends by destroying this component.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.global;

namespace melritec.unity.pirates.island
{
    public class StructureRepairingManager : MonoBehaviour
    {
        public delegate void RepairingDelegate();
        public delegate void RepairingDelegateWhenConstruction(IslandBuilding building, BuildingData buildingData);

        /// <summary>
        /// Length of the repair animation in seconds; health reaches the maximum when m_CurTime
        /// reaches this.
        /// </summary>
        private float m_Time = 5f;

        private bool m_StartRepair = false;
        private float m_CurTime = 0f;
        private float m_CurHealth = 0;
        private int m_MaxHealth = 0;
        private int m_InitHealth = 0;

        private GameObject m_Debris = null;
        private HealthBarController m_HealthBarController = null;

        private IslandBuilding m_Building = null;
        private BuildingData m_BuildingData;

        /// <summary>
        /// Instances registered by InitRepair that are still waiting for StartRepair.
        /// </summary>
        private static List<StructureRepairingManager> m_RepairingBuildings = new List<StructureRepairingManager>();

        public event RepairingDelegateWhenConstruction OnEndRepairingAnimationWhenConstruction = null;
        public event RepairingDelegate OnEndRepairingAnimation = null;
        public event RepairingDelegate OnEndConstructionWhenRepairing = null; 

        public void InitRepair(GameObject debris, HealthBarController healthBarController, int curHealth, int maxHealth, 
            RepairingDelegate onEndRepairingAnimation, RepairingDelegateWhenConstruction onEndRepairingAnimationWhenConstruction, IslandBuilding building, BuildingData buildingData)
        {
            m_Debris = debris;
            m_HealthBarController = healthBarController;
            m_InitHealth = curHealth;
            m_MaxHealth = maxHealth;
            OnEndRepairingAnimation = onEndRepairingAnimation;
            OnEndRepairingAnimationWhenConstruction = onEndRepairingAnimationWhenConstruction;
            m_Building = building;
            m_BuildingData = buildingData;

            // The bar shows the starting health at once, before StartRepair is called.
            m_HealthBarController.SetHealth(m_InitHealth, m_MaxHealth);

            m_RepairingBuildings.Add(this);
        }

        public static void StartRepair()
        {
            for (int i = 0; i < m_RepairingBuildings.Count; ++i)
                m_RepairingBuildings[i].m_StartRepair = true;

            // Emptying the list means a later StartRepair only starts instances registered after
            // this call.
            m_RepairingBuildings.Clear();
        }

        private void EndRepairing()
        {
            Destroy(m_Debris.gameObject);
            Destroy(m_HealthBarController.gameObject);

            if (OnEndRepairingAnimation != null)
                OnEndRepairingAnimation();

            if (OnEndRepairingAnimationWhenConstruction != null)
                OnEndRepairingAnimationWhenConstruction(m_Building, m_BuildingData);

            if (OnEndConstructionWhenRepairing != null)
                OnEndConstructionWhenRepairing();

            // Only this component is removed; its GameObject stays.
            Destroy(this);
        }

        private void Update()
        {
            if (m_StartRepair)
            {
                // Example: start 40, max 100, 2.5 of 5 seconds gone gives 40 + 60 * 0.5 = 70.
                m_CurHealth = Mathf.Lerp(m_InitHealth, m_MaxHealth, m_CurTime / m_Time);

                m_HealthBarController.SetHealth((int)m_CurHealth, m_MaxHealth);

                m_CurTime += Time.deltaTime;

                if (m_CurTime >= m_Time)
                {
                    // EndRepairing destroys this component, so Update does not run for it again.
                    EndRepairing();
                }
            }
        }
    }
}
