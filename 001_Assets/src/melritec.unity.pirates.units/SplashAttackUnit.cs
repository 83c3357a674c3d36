/*
 * Base for units whose splash ability is decided by subclasses through CanSplashAttack, which is
 * checked once in Start and stored in isSkillOpen. It can also list enemy ids around a hit target.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.units
{
    public class SplashAttackUnit : Unit
    {
        public int SplashDmgPercent;
        public int SplashRadius = 1;

        protected override void Start()
        {
            base.Start();
            isSkillOpen = CanSplashAttack();
        }

        protected virtual bool CanSplashAttack()
        {
            return false; 
        }

        /// <summary>
        /// Collects the ids of living objects of another faction in the cells within SplashRadius
        /// of the target's position, leaving out the target itself.
        /// </summary>
        public List<int> GetSplashTargetsIdsInRange(BaseObject target)
        {
            List<int> SplashTargetsInRange = new List<int>();
            Point[] neighbors = MapManager.Instance.GetCellNeighborsIndexes(target.MapPosition, SplashRadius);

            for (int i = 0; i < neighbors.Length; i++)
            {
                BaseObject unit = MapManager.Instance.GetObjectByCellIndex(neighbors[i]);
                if (unit != null && !unit.IsDead && this.factionId != unit.factionId && unit != target)
                {
                    SplashTargetsInRange.Add(unit.Id);
                }
            }
            return SplashTargetsInRange;
        }
    } 
}
