using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
    // Offset grid of HexagonCell (odd columns shifted down), worked in cube coordinates.
    [Serializable]
    public class HexagonMap
    {
        [Serializable]
        public class CellsTypeRow
        {
            public ObstacleType[] Row;
        }

        [Serializable]
        public class HexRow
        {
            public HexagonCell[] Row;
        }

        public int iCount;
        public int jCount;
        public CellsTypeRow[] CellsTypeRows;
        public HexRow[] HexRows;

        public HexagonMap(int iCount, int jCount, HexagonOrientation orientation, float side)
        {
            HexagonCell.Init(orientation, side);
            this.iCount = iCount;
            this.jCount = jCount;
            CellsTypeRows = new CellsTypeRow[iCount];
            HexRows = new HexRow[iCount];
            for (int i = 0; i < iCount; i++)
            {
                CellsTypeRows[i] = new CellsTypeRow { Row = new ObstacleType[jCount] };
                HexRows[i] = new HexRow { Row = new HexagonCell[jCount] };
                for (int j = 0; j < jCount; j++)
                {
                    HexRows[i].Row[j] = new HexagonCell(i, j);
                }
            }
        }

        public static int HexMapDistance(int i1, int j1, int i2, int j2)
        {
            int di = i1 - i2;
            int dz = (j1 - (i1 - (i1 & 1)) / 2) - (j2 - (i2 - (i2 & 1)) / 2);
            return Math.Max(Math.Abs(di), Math.Max(Math.Abs(dz), Math.Abs(di + dz)));
        }

        public static bool CanPassCell(UnitMoveType moveType, ObstacleType type)
        {
            switch (type)
            {
                case ObstacleType.Hill:
                case ObstacleType.Build:
                    return false;
                case ObstacleType.Hole:
                    return moveType == UnitMoveType.Fly || moveType == UnitMoveType.FlyButIgnoreUnits;
                default:
                    return true;
            }
        }

        // Cells with excludeRadius < distance <= radius.
        public List<HexagonCell> GetCellArea(int i, int j, int radius, int excludeRadius, bool onlyFree)
        {
            List<HexagonCell> res = new List<HexagonCell>();
            for (int x = Math.Max(i - radius, 0); x <= Math.Min(i + radius, iCount - 1); x++)
            {
                for (int y = Math.Max(j - radius, 0); y <= Math.Min(j + radius, jCount - 1); y++)
                {
                    int dist = HexMapDistance(i, j, x, y);
                    if (dist > excludeRadius && dist <= radius && (!onlyFree || CellsTypeRows[x].Row[y] == ObstacleType.None))
                    {
                        res.Add(HexRows[x].Row[y]);
                    }
                }
            }
            return res;
        }

        // Cells a unit starting at (i,j) reaches in at most radius steps, nearest first.
        public List<HexagonCell> GetCellAreaReachable(int i, int j, int radius, UnitMoveType moveType)
        {
            List<HexagonCell> res = new List<HexagonCell>();
            int[,] steps = new int[iCount, jCount];
            steps[i, j] = 1;
            Queue<HexagonCell> queue = new Queue<HexagonCell>();
            queue.Enqueue(HexRows[i].Row[j]);
            while (queue.Count > 0)
            {
                HexagonCell cell = queue.Dequeue();
                if (steps[cell.I, cell.J] > radius)
                    continue;
                foreach (HexagonCell next in GetCellArea(cell.I, cell.J, 1, 0, false))
                {
                    if (steps[next.I, next.J] == 0 && CanPassCell(moveType, CellsTypeRows[next.I].Row[next.J]))
                    {
                        steps[next.I, next.J] = steps[cell.I, cell.J] + 1;
                        res.Add(next);
                        queue.Enqueue(next);
                    }
                }
            }
            return res;
        }

        public List<HexagonCell> GetFovCellArea(int i, int j, int radius, int excludeRadius, bool onlyFree, UnitShootType shootType)
        {
            List<HexagonCell> res = GetCellArea(i, j, radius, excludeRadius, onlyFree);
            res.RemoveAll(cell => !CellsHaveLOS(i, j, cell.I, cell.J, shootType));
            return res;
        }

        // Artillery fires over everything; flat fire is stopped by what even a flyer can't cross.
        public bool CellsHaveLOS(int i1, int j1, int i2, int j2, UnitShootType shootType)
        {
            return shootType == UnitShootType.Artillery || CellsHaveLOS(i1, j1, i2, j2, UnitMoveType.Fly);
        }

        // The cells between the two centres (ends excluded) must be passable.
        public bool CellsHaveLOS(int i1, int j1, int i2, int j2, UnitMoveType moveType)
        {
            Vector2 from = HexRows[i1].Row[j1].Center;
            Vector2 to = HexRows[i2].Row[j2].Center;
            int dist = HexMapDistance(i1, j1, i2, j2);
            for (int k = 1; k < dist; k++)
            {
                Vector2 pt = Vector2.Lerp(from, to, (float)k / dist);
                HexagonCell cell = FindCellByPosition(pt.x, pt.y);
                if (cell != null && !CanPassCell(moveType, CellsTypeRows[cell.I].Row[cell.J]))
                    return false;
            }
            return true;
        }

        public HexagonCell FindCellByPosition(float x, float y)
        {
            float q = (x - 2 * HexagonCell.H) / HexagonCell.Part;
            float r = (y - HexagonCell.Height / 2) / HexagonCell.Height - q / 2;
            float s = -q - r;
            int qi = Mathf.RoundToInt(q);
            int ri = Mathf.RoundToInt(r);
            int si = Mathf.RoundToInt(s);
            float dq = Mathf.Abs(qi - q), dr = Mathf.Abs(ri - r), ds = Mathf.Abs(si - s);
            if (dq > dr && dq > ds)
                qi = -ri - si;
            else if (dr > ds)
                ri = -qi - si;
            int i = qi;
            int j = ri + (qi - (qi & 1)) / 2;
            if (i < 0 || j < 0 || i >= iCount || j >= jCount)
                return null;
            return HexRows[i].Row[j];
        }
    }
}
