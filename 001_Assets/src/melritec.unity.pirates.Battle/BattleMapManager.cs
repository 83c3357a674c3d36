/*
 * Tracks which battle object occupies each grid cell, and mirrors that occupancy into the map's
 * cell types by marking occupied cells Hill and freed cells None. A 2D array answers cell lookups,
 * a plain list holds each object once for type queries, and a dictionary keyed by object ID keeps
 * the extra cells a multi-cell object covers. InitGridObjs must run before any add, move or
 * remove, since it allocates all three stores sized to MapSizeX by MapSizeY.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects;
using System;
using System.Collections.Generic;

namespace melritec.unity.pirates.Battle
{
    public class BattleMapManager : MapManager
    {
        /// <summary>
        /// Assigned in Awake, so it refers to whichever instance woke last.
        /// </summary>
        public static BattleMapManager BattleInstance;

        protected BattleObjects.BattleObject[,] m_objects;
        protected List<BattleObjects.BattleObject> m_objectsPlain;
        /// <summary>
        /// Extra cells are absolute grid indices, not offsets from the main position.
        /// </summary>
        protected Dictionary<int, List<Point>> m_deltas;

        public BattleMapManager()
            : base()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            BattleInstance = this;
        }

        public override void InitGridObjs()
        {
            base.InitGridObjs();

            m_objects = new BattleObjects.BattleObject[MapSizeX, MapSizeY];
            m_objectsPlain = new List<BattleObject>();
            m_deltas = new Dictionary<int, List<Point>>();
        }

        public void AddObject(BattleObjects.BattleObject obj, Point idx)
        {
            // If the cell is taken, SetObject only logs, yet MapPosition is still set and the
            // object is still listed below.
            SetObject(obj, idx);
            obj.MapPosition = idx;

            if (!m_objectsPlain.Contains(obj))
            {
                m_objectsPlain.Add(obj);
            }
        }

        public void AddObject(BattleObject obj, Point idx, params Point[] deltas)
        {
            AddObject(obj, idx);

            foreach (Point delta in deltas)
            {
                // position of segment shouldn't be out of map bounds
                if (delta.X < 0 || delta.X >= MapSizeX || delta.Y < 0 || delta.Y >= MapSizeY)
                    continue;

                SetObject(obj, delta);
            }

            // Dictionary.Add throws if this ID already has an entry. All deltas are stored,
            // including out-of-bounds ones, which RemoveObject skips again.
            m_deltas.Add(obj.ID, new List<Point>(deltas));
        }

        public void SetObject(BattleObjects.BattleObject obj, Point idx)
        {
            // No bounds check here, so an index outside the grid throws rather than logging.
            if (m_objects[idx.X, idx.Y] != null)
            {
                Debug.LogError(String.Format("MapManager.AddObject: error, trying to place object {0} to cell ({1},{2}) already contains other object {3}", obj.name, idx.X, idx.Y, m_objects[idx.X, idx.Y].name));
                return;
            }

            m_objects[idx.X, idx.Y] = obj;
            m_map.CellsTypeRows[idx.X].Row[idx.Y] = ObstacleType.Hill;
        }

        public void MoveObject(BattleObjects.BattleObject obj)
        {
            // Target cell is derived from the object's current world position, so call this after
            // moving its transform.
            MoveObject(obj, GetCellIndexByPosition(obj.transform.position));
        }

        public void MoveObject(BattleObjects.BattleObject obj, Point idxNew)
        {
            // Only the cell at MapPosition moves; any delta cells stay where they were.
            if (m_objects[obj.MapPosition.X, obj.MapPosition.Y] != obj)
            {
                Debug.LogError(String.Format("MapManager.MoveObject: error, trying to move some object with incorrect position ({0},{1})", obj.MapPosition.X, obj.MapPosition.Y));
                return;
            }
            else if (m_objects[idxNew.X, idxNew.Y] != null)
            {
                Debug.LogError(String.Format("MapManager.MoveObject: error, trying to move some object from ({0},{1}) to cell ({2},{3}) already contains other object", obj.MapPosition.X, obj.MapPosition.Y, idxNew.X, idxNew.Y));
                return;
            }
            else if (m_map.CellsTypeRows[idxNew.X].Row[idxNew.Y] != ObstacleType.None && m_map.CellsTypeRows[idxNew.X].Row[idxNew.Y] != ObstacleType.Hole)
            {
                Debug.LogError(String.Format("MapManager.MoveObject: error, trying to move some object from ({0},{1}) to cell ({2},{3}) already contains obstacle", obj.MapPosition.X, obj.MapPosition.Y, idxNew.X, idxNew.Y));
                return;
            }

            // All checks run before any change, so a rejected move leaves the grid untouched.
            // Moving to its own cell, e.g. (3,4) to (3,4), fails the occupancy check above.
            m_objects[obj.MapPosition.X, obj.MapPosition.Y] = null;
            m_map.CellsTypeRows[obj.MapPosition.X].Row[obj.MapPosition.Y] = ObstacleType.None;

            m_objects[idxNew.X, idxNew.Y] = obj;
            m_map.CellsTypeRows[idxNew.X].Row[idxNew.Y] = ObstacleType.Hill;

            obj.MapPosition = idxNew; 
        }

        public void RemoveObject(BattleObjects.BattleObject obj, Point idx)
        {
            UnSetObject(obj, idx);
            // Runs even when UnSetObject logged a mismatch and left the cell as it was.
            m_objectsPlain.Remove(obj);

            if (m_deltas.ContainsKey(obj.ID))
            {
                foreach (Point delta in m_deltas[obj.ID])
                {
                    // segments out of map bounds were never placed
                    if (delta.X < 0 || delta.X >= MapSizeX || delta.Y < 0 || delta.Y >= MapSizeY)
                        continue;

                    UnSetObject(obj, delta);
                }
                m_deltas.Remove(obj.ID);
            }
        }

        public void UnSetObject(BattleObjects.BattleObject obj, Point idx)
        {
            if (m_objects[idx.X, idx.Y] != obj)
            {
                // The message shows the object's MapPosition, which may differ from idx when a
                // delta cell is being cleared.
                Debug.LogError(String.Format("MapManager.RemoveObject: error, trying to remove some object with incorrect position ({0},{1})", obj.MapPosition.X, obj.MapPosition.Y));
                return;
            }

            m_objects[idx.X, idx.Y] = null;
            m_map.CellsTypeRows[idx.X].Row[idx.Y] = ObstacleType.None;
        }

        public void RemoveObject(BattleObjects.BattleObject obj)
        {
            RemoveObject(obj, obj.MapPosition);
        }

        public BattleObjects.BattleObject GetObjectByCellIndex(Point idx)
        {
            return m_objects[idx.X, idx.Y];
        }

        public List<BattleObjects.BattleObject> GetObjectsByType(ObjectTypes objType)
        {
            List<BattleObjects.BattleObject> objs = new List<BattleObject>();

            // Builds a new list on each call by a linear scan, keeping insertion order.
            foreach (var obj in m_objectsPlain)
            {
                if (obj.ObjectType == objType)
                {
                    objs.Add(obj);
                }
            }

            return objs;
        }
    }
}
