/*
 * Writes the map's cell grid to MapData.txt as one digit per cell, with one row per line. Five
 * structures at fixed centers are expanded to their cells by GetStructuresPoints and written as 8;
 * every other cell takes a digit from its obstacle type in MapManager.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using melritec.unity;
using melritec.unity.pirates;

public class CreateMapPoints
{
    public static void Save()
    {
        // The PiratePort and BuilderHut centers gain two extra cells each; Shipyard, HeroHouse and
        // Dock have no deltas entry and occupy only their center.
        var structurePoints = GetStructuresPoints(new Point(11, 7), StructureTypes.PiratePort);
        structurePoints.AddRange(GetStructuresPoints(new Point(15, 6), StructureTypes.Shipyard));
        structurePoints.AddRange(GetStructuresPoints(new Point(13, 3), StructureTypes.BuilderHut));
        structurePoints.AddRange(GetStructuresPoints(new Point(10, 5), StructureTypes.HeroHouse));
        structurePoints.AddRange(GetStructuresPoints(new Point(8, 10), StructureTypes.Dock));

        // Relative path, resolved against the process's working directory; an existing file is
        // overwritten.
        using (StreamWriter writer = new StreamWriter("MapData.txt"))
        {
            // Outer loop is Y and inner loop is X, so each text line is one row and cells are
            // looked up as (x, y).
            for (int i = 0; i < MapManager.Instance.MapSizeY; i++)
            {
                for (int j = 0; j < MapManager.Instance.MapSizeX; j++)
                {
                    // Structure cells take precedence over any obstacle type.
                    if (structurePoints.Contains(new Point(j, i)))
                    {
                        writer.Write(8);
                        continue;
                    }

                    switch (MapManager.Instance.GetCellObstacleType(new Point(j, i)))
                    {
                        case ObstacleType.None:
                            writer.Write(0);
                            break;
                        case ObstacleType.Build:
                            writer.Write(6);
                            break;
                        // Holes and hills share the code 1.
                        case ObstacleType.Hole:
                        case ObstacleType.Hill:
                            writer.Write(1);
                            break;
                        case ObstacleType.UnitPlacement:
                            writer.Write(7);
                            break;
                    }
                }
                writer.Write("\n");
            }
        }
    }

    /// <summary>
    /// Returns the center followed by one cell per offset in deltas, or just the center for types
    /// with no offsets.
    /// </summary>
    static List<Point> GetStructuresPoints(Point center, StructureTypes structureType)
    {
        List<Point> points = new List<Point>();

        points.Add(center);
        List<Point> p;
        if (!deltas.TryGetValue(structureType, out p))
            return points;
        Point c = Point.Zero;

        for (int i = 0; i < p.Count; i++)
        {
            c.X = center.X + p[i].X;
            c.Y = center.Y + p[i].Y;

            // From an odd center column, landing on an even column adds one to Y. Example:
            // PiratePort at (11, 7) with offset (1, 0) gives (12, 7), then (12, 8); offset (0, 1)
            // gives (11, 8) unchanged.
            if ((center.X % 2) != 0 && (c.X % 2) == 0)
                c.Y++;

            points.Add(c);
        }

        return points;
    }

    /// <summary>
    /// Extra cells per structure type, relative to the center, before the column adjustment above.
    /// </summary>
    static Dictionary<StructureTypes, List<Point>> deltas = new Dictionary<StructureTypes, List<Point>>
    {
        { StructureTypes.BuilderHut, new List<Point>
        {
            new Point(1, 0),
            new Point(0, 1)
        }},

        { StructureTypes.Storage, new List<Point>
        {
            new Point(0, 1),
            new Point(-1, 0)
        }},

        { StructureTypes.PiratePort, new List<Point>
        {
            new Point(1, 0),
            new Point(0, 1)
        }},

        { StructureTypes.ResourceDigger, new List<Point>
        {
            new Point(0, -1),
            new Point(1, -1)
        }},

        { StructureTypes.ResourceMiner, new List<Point>
        {
            new Point(1, -1),
            new Point(1, 0)
        }}
    };
}
