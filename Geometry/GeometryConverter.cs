using System;
using System.Linq;
using NetTopologySuite.Geometries;
using OpenTK;

namespace ZalmeVan.Geometry
{
    /// <summary>Conversions between the project's geometry and NetTopologySuite's.</summary>
    public static class GeometryConverter
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        /// <summary>The line as a LineString, its coordinates rounded to that many decimals (-1: not rounded).</summary>
        public static LineString ToLineString(Line2D line, int decimals)
        {
            Func<double, double> round = v => decimals < 0 ? v : Math.Round(v, decimals);
            return Factory.CreateLineString(new[]
            {
                new Coordinate(round(line.Start.X), round(line.Start.Y)),
                new Coordinate(round(line.End.X), round(line.End.Y))
            });
        }

        /// <summary>The closed outline through the points as a polygon.</summary>
        public static Polygon ToPolygon(Vector2d[] points)
        {
            return Factory.CreatePolygon(points.Concat(new[] { points[0] }).Select(v => new Coordinate(v.X, v.Y)).ToArray());
        }

        /// <summary>The ring of coordinates as a polygon, without a repeated closing point.</summary>
        public static Poly2D ToPoly2D(Coordinate[] coordinates)
        {
            int count = coordinates.Length > 1 && coordinates[0].Equals2D(coordinates[coordinates.Length - 1]) ? coordinates.Length - 1 : coordinates.Length;
            return new Poly2D(coordinates.Take(count).Select(c => new Vector2d(c.X, c.Y)).ToArray());
        }
    }
}
