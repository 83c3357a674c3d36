using System.Collections.Generic;

namespace melritec.unity.pirates
{
    public class PathManager
    {
        public Point StartPointMap;
        public Point TargetPointMap;
        public UnitMoveType MoveType;
        public List<Point> Steps = new List<Point>();

        private HexagonMap m_Map;

        public PathManager(HexagonMap map)
        {
            m_Map = map;
        }

        // Shortest path by breadth-first search; Steps runs from the target back to the start (Ship.Move walks it from the end), empty when there is none.
        public void Calculate()
        {
            Steps.Clear();
            Point[,] from = new Point[m_Map.iCount, m_Map.jCount];
            bool[,] seen = new bool[m_Map.iCount, m_Map.jCount];
            Queue<Point> queue = new Queue<Point>();
            seen[StartPointMap.X, StartPointMap.Y] = true;
            queue.Enqueue(StartPointMap);
            while (queue.Count > 0)
            {
                Point pt = queue.Dequeue();
                if (pt == TargetPointMap)
                {
                    for (; pt != StartPointMap; pt = from[pt.X, pt.Y])
                    {
                        Steps.Add(pt);
                    }
                    Steps.Add(StartPointMap);
                    return;
                }
                foreach (HexagonCell cell in m_Map.GetCellArea(pt.X, pt.Y, 1, 0, false))
                {
                    if (!seen[cell.I, cell.J] && HexagonMap.CanPassCell(MoveType, m_Map.CellsTypeRows[cell.I].Row[cell.J]))
                    {
                        seen[cell.I, cell.J] = true;
                        from[cell.I, cell.J] = pt;
                        queue.Enqueue(new Point(cell.I, cell.J));
                    }
                }
            }
        }
    }
}
