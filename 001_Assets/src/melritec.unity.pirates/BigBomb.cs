/*
 * Bomb that, when set off, also hits enemy objects on the cells around its own tiles. DestroyBomb
 * holds off destruction if either a splash target or an enemy on the bomb's tiles exists.
 * BlowBombReciveHandler later applies the splashTargets damage, then the base handler does the
 * rest.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using System.Collections.Generic;

namespace melritec.unity.pirates
{
    public class BigBomb : Bomb
    {
        public int BlowRadius = 1;

        public override void DestroyBomb(Unit.EndOfTaskDelegate endDestroyHandler, Unit unit, TaskType tt)
        {
            m_EndDestroyHandler = endDestroyHandler;
            m_Unit = unit;
            m_TaskType = tt;
            BaseObject unitInRadius = GetTargetInRadius();
            int[] splashTargets = GetSplashTargetIDs();
            // With nothing to hit, the base path runs; its own check finds nothing too, so the
            // bomb is destroyed at once.
            if((splashTargets != null && splashTargets.Length > 0) || unitInRadius != null)
            {
                m_ReuestSended = true;
            }
            else
            {
                base.DestroyBomb(endDestroyHandler, unit, tt);
            }
        }

        /// <summary>
        /// Neighbors of every occupied tile go into a set, so a shared cell counts once. The bomb's
        /// own tiles are then removed, leaving only the surrounding ring. Bombs and objects of the
        /// bomb's faction are skipped.
        /// </summary>
        int[] GetSplashTargetIDs()
        {
            List<int> ids = new List<int>();
            HashSet<Point> areaIndexes = new HashSet<Point>();
            foreach(Point index in OccupiedTiles)
            {
                areaIndexes.UnionWith(MapManager.Instance.GetCellNeighborsIndexesAttackable(index, BlowRadius, 0, UnitShootType.Ground));
            }

            foreach (Point i in OccupiedTiles)
            {
                areaIndexes.Remove(i);
            }


            foreach (Point index in areaIndexes)
            {
                BaseObject b = IslandMapManager.IslandInstance.GetObjectByCellIndex(index);
                if(b != null && b.objType != ObjectType.Bomb && b.factionId != factionId)
                    ids.Add(b.Id);
            }

            return ids.ToArray();
        }

        protected override void BlowBombReciveHandler(SFSObject data)
        {
            if (data.ContainsKey("splashTargets"))
            {
                ISFSObject subData = data.GetSFSObject("splashTargets");
                string[] keys = subData.GetKeys();
                for(int i = 0; i < keys.Length; i++)
                {
                    // Keys are object IDs written as strings; each value is the damage for that
                    // object.
                    int id = int.Parse(keys[i]);
                    int dmg = subData.GetInt(keys[i]);
                    BaseObject target = SceneManager.Instance.GetObjectById(id);
                    TakeBombDamage(target, dmg);
                }
            }
            base.BlowBombReciveHandler(data);
        }
    }
}
