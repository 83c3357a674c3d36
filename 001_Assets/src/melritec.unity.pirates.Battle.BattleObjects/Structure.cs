/*
 * A battle object for buildings that records its structure type and the extra map cells it
 * occupies. ShootShip.CanShoot reads these cells through GetDeltaPoints, which returns a new
 * array, so a structure can be hit from any of its cells. On destruction the base logic runs
 * first, then the destroy animation, debris and a building destruction sound.
 */
using sfs = Sfs2X.Entities.Data;
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects
{
    public class Structure : BattleObjectHealth
    {
        public AnimationManager AnimManager;

        private StructureTypes m_StructureType;
        /// <summary>
        /// Extra occupied cells, kept in the order they were added; duplicates are not filtered.
        /// </summary>
        private List<Point> m_DeltaPoints = new List<Point>();

        public StructureTypes StructureType { get { return m_StructureType; } }

        public virtual void Init(int id, StructureTypes structureType, ObjectTypes objectType, Point mapPt, int level, int health, int currentHealth, 
            int expForDestroy, bool objectiveReq)
        {
            Init(id, objectType, mapPt, level, health, currentHealth, expForDestroy, objectiveReq);
            m_StructureType = structureType;
        }

        public void AddDeltaPoint(Point pt)
        {
            m_DeltaPoints.Add(pt);
        }

        public Point[] GetDeltaPoints()
        {
            return m_DeltaPoints.ToArray();
        }

        /// <summary>
        /// The base destruction runs before the effects, which play at the structure's current
        /// position.
        /// </summary>
        protected override void DestroyTarget()
        {
            base.DestroyTarget();
            AnimManager.Destroy();
            AnimManager.ShowDebris(transform.position, true);
            AudioManager.Instance.Play(AudioManager.Instance.BuildingDestroySound);
        }

        public override AnimationManager GetAnimationManager()
        {
            return AnimManager;
        }
    }
}
