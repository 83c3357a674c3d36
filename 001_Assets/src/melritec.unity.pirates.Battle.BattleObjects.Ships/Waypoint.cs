using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    public static class Waypoint
    {
        // Catmull-Rom spline through the points, each span cut into the given number of pieces; ends are kept.
        public static void CatmullRom(Vector3[] points, out Vector3[] path, int pieces)
        {
            int last = points.Length - 1;
            path = new Vector3[last * pieces + 1];
            for (int span = 0; span < last; span++)
            {
                Vector3 p0 = points[Mathf.Max(span - 1, 0)];
                Vector3 p1 = points[span];
                Vector3 p2 = points[span + 1];
                Vector3 p3 = points[Mathf.Min(span + 2, last)];
                for (int k = 0; k < pieces; k++)
                {
                    float t = (float)k / pieces;
                    path[span * pieces + k] = 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (3 * p1 - p0 - 3 * p2 + p3) * t * t * t);
                }
            }
            path[last * pieces] = points[last];
        }
    }
}
