/*
 * Defines a defensive bomb building whose per-level stats come from a static table shared by all
 * instances, and which must be filled before any instance wakes. On wake, the current and next
 * level rows fill the base class's cost, time and resource fields. Repair cost and repair time
 * both scale with the health missing from the current level's maximum. The upgrade and info panels
 * show only damage. The file also declares a small serializable pair of a parameter name and a
 * unit count.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    /// <summary>
    /// Marked Serializable so Unity can serialize its public fields.
    /// </summary>
    [Serializable]
    public class UnitsPossibleToBuild
    {
        public string ParamName;
        public int PossibleBuidUnitCount;
    }

    public class SmallBomb : IslandBuilding
    {
        /// <summary>
        /// Holds one row per level, where level N is stored at index N-1.
        /// </summary>
        private static melritec.unity.pirates.playerData.tables.structures.SmallBombUpgradesData[] m_SmallBombbUpgradesData;
        private melritec.unity.pirates.playerData.tables.structures.SmallBombUpgradesData m_CurrentUpgrade;

        public bool NextGradeIsAvaliable
        {
            get { return CurLevel < m_SmallBombbUpgradesData.Length; }
        }

        public melritec.unity.pirates.playerData.tables.structures.SmallBombUpgradesData CurrentUpgrade
        {
            get { return m_CurrentUpgrade; }
        }
        
        public playerData.tables.structures.SmallBombUpgradesData MaxUpgrade
        {
            get { return GetSmallBombUpgradeData(m_SmallBombbUpgradesData.Length); }
        }
        
        public playerData.tables.structures.SmallBombUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetSmallBombUpgradeData(CurLevel + 1);
                }

                return null;
            }
        }

        /// <summary>
        /// Replaces any earlier table with rows built from the given list, in list order.
        /// </summary>
        public static void SetSmallBombUpgradesData(List<ISFSObject> data)
        {
            m_SmallBombbUpgradesData = new melritec.unity.pirates.playerData.tables.structures.SmallBombUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject structure in data)
            {
                // C# evaluates the index++ target before the constructor arguments, so element 0
                // receives level 1, element 1 receives level 2, and so on.
                m_SmallBombbUpgradesData[index++] = new melritec.unity.pirates.playerData.tables.structures.SmallBombUpgradesData(structure, index);
            }
        }

        public static playerData.tables.structures.SmallBombUpgradesData GetSmallBombUpgradeData(int level)
        {
            // Levels are 1-based, so level 0 or a level above the row count throws an out-of-range
            // exception.
            return m_SmallBombbUpgradesData[level - 1];
        }
        
        public override void OnAwake()
        {
            base.OnAwake();
            m_CurrentUpgrade = GetSmallBombUpgradeData(CurLevel);
            m_BuildCost = CurrentUpgrade.BuildCost;
            m_BuildTime = CurrentUpgrade.BuildTime;
            // At the top level, the upgrade fields are not assigned here and keep their base
            // values.
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
                m_NextGrade = NextGradeIsAvaliable;
            }
            
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }

        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetSmallBombUpgradeData(CurLevel);   
        }

        protected override void CreateMainMenu()
        {
            if (m_menuList.Count > 0)
            {
                return;
            }

            base.CreateMainMenu();
            SetMainMenuPosition();
        }

        public override int GetRepairCost()
        {
            // The cost is the base gold multiplied by the missing fraction of health; for example,
            // base 100 at 50 of 200 health gives 100 * 0.75 = 75.
            return (int) Math.Round(CurrentUpgrade.RepairGoldBase * (1.0f - ((float) m_CurHealth / CurrentUpgrade.Health)));
        }

        public override int GetRepairTime(int healthFromData = -1)
        {
            // A zero or negative repair rate returns 0 before the division below can run.
            if (CurrentUpgrade.RepairPerSeconds <= 0)
            {
                return 0;
            }

            // Passing -1 means the building's current health is used instead of a supplied value.
            var h = healthFromData == -1 ? m_CurHealth : healthFromData;
            // For example, 200 max health, 50 current health and a rate of 3 per second gives 150
            // / 3 = 50 seconds.
            var repaitTime = System.Math.Round((double)(CurrentUpgrade.Health - h) / CurrentUpgrade.RepairPerSeconds);
            return (int) repaitTime;
        }

        public override void RepairComplete(int id, int currentHealth)
        {
            base.RepairComplete(id, currentHealth);
            // Restores the building to the full health of its current level after the base
            // completion logic runs.
            m_CurHealth = CurrentUpgrade.Health;
        }

        public override GameObject ShowDebris()
        {
            // The debris prefab keeps the building's x and z position and uses a fixed height of
            // 0.02.
            return Instantiate(PrefabsLibrary.Instance.GetBuidlingDebris(2, 0, CurBuildingType),
                new Vector3(transform.position.x, 0.02f, transform.position.z),
                Quaternion.identity);
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            var bu = base.ShowUpgradeInfo(sender);
            bu.ShowBuildingUpgrade(this, new[] { BuildingParamTypes.Attack }, 
                new[] { CurrentUpgrade.Damage },
                new[] { NextUpgrade.Damage },
                new[] { MaxUpgrade.Damage }); 
            return bu;
        }
        
        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            // The damage value fills both the current and limit columns.
            return new BuildingInfo.InfoParams(new[] { BuildingParamTypes.Attack },
                new[] { CurrentUpgrade.Damage },
                new[] { CurrentUpgrade.Damage });
        }
    }
}
