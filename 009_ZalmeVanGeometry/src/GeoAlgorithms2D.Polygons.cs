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

        /// <summary>The convex hull of the points, counter-clockwise.</summary>
        public static List<Vector2d> ConvexHullFromPoints(IEnumerable<Vector2d> points)
        {
            return ConvexHull(points);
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
