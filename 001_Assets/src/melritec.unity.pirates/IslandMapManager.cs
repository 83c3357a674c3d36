/*
 * Extends MapManager with an occupancy grid that holds at most one BaseObject per cell, plus a
 * flat list of all placed objects. AddObject, MoveObject and RemoveObject keep the grid, the list,
 * the cell obstacle types in m_map and each object's MapPosition in step with each other. When a
 * request breaks those rules they log an error and change nothing. InitGridObjs must run before
 * any of them, because it allocates the grid and the list.
 */
using System.Collections.Generic;
using melritec.unity.pirates.island;
using UnityEngine;

namespace melritec.unity.pirates
{
    /// <summary>
    /// Island map
    /// </summary>
    public class IslandMapManager : MapManager
    {
        public static IslandMapManager IslandInstance;

        /// <summary>
        /// Indexed [x, y] by cell; null means the cell holds no object.
        /// </summary>
        protected BaseObject[,] m_objects;

        /// <summary>
        /// Holds the same objects as the grid, in placement order, and is scanned by
        /// GetObjectsByType.
        /// </summary>
        protected List<BaseObject> m_objectsPlain;

        /// <summary>Awake().</summary>
        protected override void Awake()
        {
            base.Awake();

            IslandInstance = this;
        }

		/// <summary>Init grid objects.</summary>
        public override void InitGridObjs()
        {            
            base.InitGridObjs();

            // Sized from MapSizeX and MapSizeY after the base call. Calling this again discards
            // every registered object.
            m_objects = new BaseObject[MapSizeX, MapSizeY];
            m_objectsPlain = new List<BaseObject>();            
        }

        /// <summary>Add object (unit or some building).</summary>
        /// <param name="obj">Object.</param>
        /// <param name="idx">IDX.</param>
        public void AddObject(BaseObject obj, Point idx)
        {
            // An occupied cell is refused for every object type.
            if (m_objects[idx.X, idx.Y] != null)
            {
                Log.Error(string.Format("IslandMapManager.AddObject: error, trying to place object {0} to cell ({1},{2}) already contains other object {3}", obj.name,idx.X,idx.Y,m_objects[idx.X, idx.Y].name));
                return;
            }

            // A building may go on a cell whose obstacle type is already set, as long as no object
            // sits there. Other objects need the obstacle type to be None. Either way the cell's
            // obstacle type is overwritten with the object's ObstacleKind.
            if (obj.objType == ObjectType.Building)
            {
                if (m_objects[idx.X, idx.Y] != null)
                {
                    Log.Error(string.Format("IslandMapManager.AddObject: error, trying to place some Building object to cell ({0},{1}) already contains other object", idx.X, idx.Y));
                    return;
                }
                m_objects[idx.X, idx.Y] = obj;
                m_map.CellsTypeRows[idx.X].Row[idx.Y] = obj.ObstacleKind;
            }
            else
            {
                if (m_map.CellsTypeRows[idx.X].Row[idx.Y] != ObstacleType.None)
                {
                    Log.Error(string.Format("IslandMapManager.AddObject: error, trying to place object {0} to cell ({1},{2}) already contains obstacle {3}", obj.name, idx.X, idx.Y, m_map.CellsTypeRows[idx.X].Row[idx.Y]));
                    return;
                }
                m_objects[idx.X, idx.Y] = obj;
                m_map.CellsTypeRows[idx.X].Row[idx.Y] = obj.ObstacleKind;
            }

            // The Contains check keeps the flat list free of duplicates.
            if (!m_objectsPlain.Contains(obj))
            {
                m_objectsPlain.Add(obj);
            }
            // MapPosition is updated only after a successful placement.
            obj.MapPosition = idx;
        }

        /// <summary>
        /// The target cell comes from the object's current world position, so the transform must be
        /// moved first.
        /// </summary>
        public void MoveObject(BaseObject obj)
        {
            MoveObject(obj, GetCellIndexByPosition(obj.transform.position));
        }

        /// <summary>Move object (unit or some building).</summary>
        /// <param name="obj">Object.</param>
        /// <param name="idxNew">IDX new.</param>
        public void MoveObject(BaseObject obj, Point idxNew)
        {
            // The object must be registered at its recorded MapPosition. The target must be empty,
            // with obstacle type None or Hole. Example: moving from (2,3) to (4,3) clears (2,3) to
            // None, then writes the object and its ObstacleKind into (4,3).
            if (m_objects[obj.MapPosition.X, obj.MapPosition.Y] != obj)
            {
                Log.Error(string.Format("IslandMapManager.MoveObject: error, trying to move some object with incorrect position ({0},{1})", obj.MapPosition.X, obj.MapPosition.Y));
                return;
            }

            if (m_objects[idxNew.X, idxNew.Y] != null)
            {
                Log.Error(string.Format("IslandMapManager.MoveObject: error, trying to move some object from ({0},{1}) to cell ({2},{3}) already contains other object", obj.MapPosition.X, obj.MapPosition.Y,idxNew.X,idxNew.Y));
                return;
            }

            if (m_map.CellsTypeRows[idxNew.X].Row[idxNew.Y] != ObstacleType.None && m_map.CellsTypeRows[idxNew.X].Row[idxNew.Y] != ObstacleType.Hole)
            {
                Log.Error(string.Format("IslandMapManager.MoveObject: error, trying to move some object from ({0},{1}) to cell ({2},{3}) already contains obstacle", obj.MapPosition.X, obj.MapPosition.Y, idxNew.X, idxNew.Y));
                return;
            }

            m_objects[obj.MapPosition.X, obj.MapPosition.Y] = null;
            // The old cell is reset to None whatever obstacle type it held before the object
            // arrived, so a Hole under the object is not restored.
            m_map.CellsTypeRows[obj.MapPosition.X].Row[obj.MapPosition.Y] = ObstacleType.None;
                        
            m_objects[idxNew.X, idxNew.Y] = obj;
            m_map.CellsTypeRows[idxNew.X].Row[idxNew.Y] = obj.ObstacleKind;
            obj.MapPosition = idxNew;
        }

        /// <summary>Remove object (unit or some building).</summary>
        /// <param name="obj">Object.</param>
        /// <param name="idx">IDX.</param>
        public void RemoveObject(BaseObject obj, Point idx)
        {
            // Removes only if obj is the object stored at idx; the error message reports
            // obj.MapPosition, not idx.
            if (m_objects[idx.X, idx.Y] != obj)
            {
                Log.Error(string.Format("IslandMapManager.RemoveObject: error, trying to remove some object with incorrect position ({0},{1})", obj.MapPosition.X, obj.MapPosition.Y));
                return;
            }
            m_objects[idx.X, idx.Y] = null;
            m_objectsPlain.Remove(obj);
            // The cell goes back to None, and the removed object's MapPosition is left unchanged.
            m_map.CellsTypeRows[idx.X].Row[idx.Y] = ObstacleType.None;
        }

        public void RemoveObject(BaseObject obj)
        {
            RemoveObject(obj,obj.MapPosition);
        }

        /// <summary>Get BaseObject by idx.</summary>
        /// <returns>The object by cell index.</returns>
        /// <param name="idx">IDX.</param>
        public BaseObject GetObjectByCellIndex(Point idx)
        {
            // There is no bounds check, so an index outside the grid throws.
            return m_objects[idx.X, idx.Y];
        }

        /// <summary>Get objects by type.</summary>
        /// <returns>The objects of the type.</returns>
        /// <param name="objType">Object type.</param>
        public List<BaseObject> GetObjectsByType(ObjectType objType)
        {
            // A linear scan of the flat list that returns a new list in placement order, empty
            // when nothing matches.
            var obj = new List<BaseObject>();
            foreach (BaseObject ib in m_objectsPlain)
            {
                if (ib.objType == objType)
                {
                    obj.Add(ib);
                }
            }
            return obj;
        }
    }
}
