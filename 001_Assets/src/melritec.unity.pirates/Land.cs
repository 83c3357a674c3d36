/*
 * Holds an island piece's type and its cell offsets, and turns those offsets into map cells for
 * placement checks and obstacle marking. PossibleToPlace turns the offsets into the footprint and
 * surrounding delta cells for a candidate tile and accepts the tile only when every cell is free
 * in MapManager.Instance. SetToMap marks the footprint at MapPosition as Hill on the given map,
 * dropping cells outside its bounds. Both conversions apply the same column-parity correction:
 * moving from an odd column into an even one shifts Y down by one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
    public class Land : MonoBehaviour
    {
        public MapManager p;

        public LandTypes LandType;

        public Point MapPosition;

        /// <summary>
        /// Offsets relative to the placement tile: PointUnpass gives the island's own blocked cells
        /// and PointsDelta the neighbouring cells that must also be empty.
        /// </summary>
        public List<RandomCell> PointUnpass = new List<RandomCell>();
        public List<RandomCell> PointsDelta = new List<RandomCell>();

        /// <summary>
        /// Absolute map cells kept for gizmo drawing; m_pointsUnpass is filled by SetToMap.
        /// </summary>
        List <Point> m_pointsUnpass = new List<Point> ();
        List <Point> m_pointsDelta = new List<Point> ();

        public enum LandTypes
        {
            Tropics_3way,
            Tropics_3way_v2,
            Tropics_3way_v3,
            Tropics_2_2,
            Tropics_2_2v2,
            Tropics_2_2v3,
            Tropics_2_3,
            Tropics_flower_waterful,
            Tropics_flower,
            Tropics_2_3v2,
            Tropics_2_3v3,
            Volcano_3way,
            Volcano_3way_crystals,
            Volcano_3way_golem,
            Volcano_3way_pyramid,
            Volcano_2x2,
            Volcano_2x2_fiery_crystals,
            Volcano_2x2_trees,
            Volcano_2x3,
            Volcano_2x3_ore_mine,
            Volcano_2x3_pyramid,
            Volcano_2x3_volcano_nest,
            Volcano_empty_flower,
            Volcano_flower,
            Volcano_flower_aztec_tower,
            Volcano_flower_pyramid_large,
            Volcano_flower_pyramid_medium,
            Volcano_flower_skull_cave,
            Volcano_flower_volcano_active,
            Tropics_island_big,
            Tropics_island_bone,
            Volcano_island_big,
            Volcano_island_bone,
            TutorialIsland,            
            Arctic_island_2x2,
            Arctic_island_2x2_crystals,
            Arctic_island_2x2_snowman,
            Arctic_island_2x3,
            Arctic_island_2x3_igloo,
            Arctic_island_2x3_sword,
            Arctic_island_3way,
            Arctic_island_3way_crystals,
            Arctic_island_3way_trees,
            Arctic_island_big,
            Arctic_island_bone,
            Arctic_island_flower,
            Arctic_island_flower_grot,
            Arctic_island_flower_pyramid,
            /// <summary>
            /// Max follows the last type, so its numeric value equals the 48 types before it.
            /// </summary>
            Max
        };

        /// <summary>
        /// Return list of unpass points for island placed on tile point
        /// </summary>
        /// <returns>The unpass points.</returns>
        /// <param name="point">Target tile point</param>
        public List<Point> GetUnpassPoints(Point point)
        {
            // The origin tile is always the first footprint cell and stands in for PointUnpass[0],
            // which the loop skips; an empty PointUnpass still yields the origin alone.
            var notNullUnpass = new List<Point>();
            notNullUnpass.Add(point);
            for (var i = 1; i < PointUnpass.Count; i++)
            {
                var newPoint = new Point(notNullUnpass[0].X + PointUnpass[i].X, notNullUnpass[0].Y + PointUnpass[i].Y);

                // Parity correction, for example origin (3,5) with offset (1,0) gives (4,5) and,
                // since 3 is odd and 4 even, becomes (4,6); offset (2,1) gives (5,6) and stays
                // unchanged.
                if(notNullUnpass[0].X % 2 != 0 && newPoint.X % 2 == 0)
                    newPoint.Y += 1;

                notNullUnpass.Add(newPoint);
            }
          
            return notNullUnpass;
        }
       
        public List<Point> GetDeltaPoints(Point point)
        {
            var deltaPoints = new List<Point>();

            // Unlike the footprint, every entry is used here, including index 0, and an empty
            // PointsDelta gives an empty list.
            for (var i = 0; i < PointsDelta.Count; i ++)
            {
                var deltaMapPoint = new Point(point.X + PointsDelta[i].X, point.Y + PointsDelta[i].Y);

                if(point.X % 2 != 0 && deltaMapPoint.X % 2 == 0)
                    deltaMapPoint.Y += 1;
                
                deltaPoints.Add(deltaMapPoint);
            }

            return deltaPoints;
        }

        /// <summary>
        /// Check is possible to set island on the map
        /// </summary>
        /// <returns><c>true</c>, if we can setup island, <c>false</c> otherwise.</returns>
        /// <param name="p">Target tile point.</param>
        public bool PossibleToPlace(Point p)
        {
            // The parameter p hides the field p here.
            var unpassPointsList = GetUnpassPoints(p);
            var notNullDeltaMapPoints = GetDeltaPoints(p);
            return CheckPointsToPlace(unpassPointsList, notNullDeltaMapPoints);
        }

        /// <summary>
        /// Marks the island's unpass points as obstacles on the MapManager object
        /// </summary>
        /// <param name="mapManager">Map manager.</param>
        public void SetToMap(MapManager mapManager)
        {
            // Stored so OnDrawGizmos can show the cells marked by the last call.
            m_pointsUnpass = GetUnpassPoints (MapPosition);
            for(int i = 0; i < m_pointsUnpass.Count; i++)
            {
                // Cells outside 0 to MapSizeX-1 and 0 to MapSizeY-1 are skipped, so an island at
                // the map edge is only partly marked.
                if(m_pointsUnpass[i].X >= 0)
                    if(m_pointsUnpass[i].Y >= 0)
                        if(m_pointsUnpass[i].X < mapManager.MapSizeX)
                            if(m_pointsUnpass[i].Y < mapManager.MapSizeY)
                                mapManager.SetCellObstacleType(m_pointsUnpass[i], ObstacleType.Hill);
            }
        }

        /// <summary>
        /// Checks that all given points are free on the map
        /// </summary>
        /// <param name="unpassPointsList">Unpass points to check.</param>
        /// <param name="landDelta">Delta points to check.</param>
        private bool CheckPointsToPlace(List<Point> unpassPointsList, List<Point> landDelta)
        {
            // Returns false at the first occupied cell and true when both lists are empty; it
            // checks MapManager.Instance, not the map passed to SetToMap.
            for(var i = 0; i < unpassPointsList.Count; i++)
            {
                if(MapManager.Instance.GetCellObstacleType(unpassPointsList[i]) != ObstacleType.None)
                    return false;
            }

            for(var i = 0; i < landDelta.Count; i++)
            {
                if(MapManager.Instance.GetCellObstacleType(landDelta[i]) != ObstacleType.None)
                    return false;
            }

            return true;
        }

        private void OnDrawGizmos()
        {
            if(MapManager.Instance != null)
            {
                Gizmos.color = Color.green;
                for(int i=0; i < m_pointsUnpass.Count; i++)
                {
                    // Green spheres show the footprint from the last SetToMap; red ones draw
                    // m_pointsDelta.
                    Gizmos.DrawSphere(MapManager.Instance.GetPositionByCellIndex(m_pointsUnpass[i]), 1f);    
                }

                Gizmos.color = Color.red;
                for(int i=0; i < m_pointsDelta.Count; i++)
                {
                    Gizmos.DrawSphere(MapManager.Instance.GetPositionByCellIndex(m_pointsDelta[i]), 1f);    
                }
            }
        }
    }
}
