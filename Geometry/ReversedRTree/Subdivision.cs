using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Polygonize;
using OpenTK;

namespace ZalmeVan.Geometry.ReversedRTree
{
    /// <summary>
    /// The planar subdivision of the plot generation: the lines, noded where they cross, and the
    /// faces they enclose.
    /// </summary>
    public class Subdivision
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();
        private readonly NetTopologySuite.Geometries.Geometry _noded;

        private Subdivision(NetTopologySuite.Geometries.Geometry noded)
        {
            _noded = noded;
        }

        /// <summary>The subdivision of the lines; points closer than epsilon become one.</summary>
        public static Subdivision FromLines(Line2D[] lines, double epsilon)
        {
            LineString[] strings = lines.Where(l => l.Length > epsilon)
                .Select(l => Factory.CreateLineString(new[] { ToCoordinate(l.Start, epsilon), ToCoordinate(l.End, epsilon) }))
                .ToArray();
            return new Subdivision(Factory.CreateMultiLineString(strings).Union());
        }

        /// <summary>The subdivision of the polygons' outlines.</summary>
        public static Subdivision FromPolygons(IList<Vector2d[]> polygons, double epsilon)
        {
            return FromLines(polygons.SelectMany(p => GeoAlgorithms2D.ConnectPoints(true, p)).ToArray(), epsilon);
        }

        /// <summary>The bounded faces, each outline counter-clockwise without its closing point.</summary>
        public Vector2d[][] ToPolygons()
        {
            Polygonizer polygonizer = new Polygonizer();
            polygonizer.Add(_noded);
            return polygonizer.GetPolygons().Cast<Polygon>()
                .Select(face =>
                {
                    Vector2d[] ring = GeometryConverter.ToPoly2D(face.ExteriorRing.Coordinates).PointsFirstLoop;
                    if (GeoAlgorithms2D.PolygonArea(ring) < 0) Array.Reverse(ring);
                    return ring;
                })
                .ToArray();
        }

        private static Coordinate ToCoordinate(Vector2d v, double epsilon)
        {
            if (epsilon <= 0) return new Coordinate(v.X, v.Y);
            return new Coordinate(Math.Round(v.X / epsilon) * epsilon, Math.Round(v.Y / epsilon) * epsilon);
        }
    }
}
