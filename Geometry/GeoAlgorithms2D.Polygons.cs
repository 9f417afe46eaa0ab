using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Polygonize;
using OpenTK;

namespace ZalmeVan.Geometry
{
    public static partial class GeoAlgorithms2D
    {
        /// <summary>The counter-clockwise angle from direction a to direction b, in degrees in [0, 360).</summary>
        public static double AngleBetweenD(Vector2d a, Vector2d b)
        {
            double angle = RadianToDegree(AngleBetweenR(a, b));
            return angle < 0 ? angle + 360 : angle;
        }

        /// <summary>The area of the polygon, whichever way it turns.</summary>
        public static double Area(List<Vector2d> points)
        {
            return Math.Abs(PolygonArea(points));
        }

        /// <summary>The area centroid of the polygon (the mean of its points when it has no area).</summary>
        public static Vector2d Centroid(List<Vector2d> points)
        {
            double area = PolygonArea(points), cx = 0, cy = 0;
            if (Math.Abs(area) < 1e-12)
                return points.Aggregate(Vector2d.Zero, (sum, p) => sum + p) / Math.Max(1, points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                Vector2d a = points[i], b = points[(i + 1) % points.Count];
                double cross = a.X * b.Y - b.X * a.Y;
                cx += (a.X + b.X) * cross;
                cy += (a.Y + b.Y) * cross;
            }
            return new Vector2d(cx / (6 * area), cy / (6 * area));
        }

        /// <summary>vector turned about center by angle (radians), counter-clockwise.</summary>
        public static Vector2d RotateVector(double angle, Vector2d center, Vector2d vector)
        {
            return RotatePoint(center, vector, angle);
        }

        /// <summary>The lines joined into one geometry, noded where they cross.</summary>
        public static NetTopologySuite.Geometries.Geometry Add_lines_to_graph(List<NetTopologySuite.Geometries.Geometry> lines)
        {
            var factory = new GeometryFactory();
            return factory.BuildGeometry(lines).Union();
        }

        /// <summary>The polygons that the noded lines enclose.</summary>
        public static ICollection<NetTopologySuite.Geometries.Geometry> Polygonize(NetTopologySuite.Geometries.Geometry lines)
        {
            var polygonizer = new Polygonizer();
            polygonizer.Add(lines);
            return polygonizer.GetPolygons();
        }
    }
}
