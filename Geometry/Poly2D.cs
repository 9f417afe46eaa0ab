using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using OpenTK;

namespace ZalmeVan.Geometry
{
    /// <summary>A closed polygon given by its points.</summary>
    [Serializable]
    public class Poly2D
    {
        public Poly2D(params Vector2d[][] loops)
        {
            Points = loops;
        }

        public Poly2D(Poly2D source) : this(source.Points.Select(loop => (Vector2d[])loop.Clone()).ToArray())
        {
        }

        /// <summary>The loops of the polygon: its outline first, then its holes.</summary>
        public Vector2d[][] Points { get; set; }

        /// <summary>The points of the polygon's outline, in order.</summary>
        public Vector2d[] PointsFirstLoop => Points[0];

        /// <summary>The points of the outline, as the polygon's edges run through them.</summary>
        public IEnumerable<Vector2d> EdgesV => PointsFirstLoop;

        /// <summary>The area of the outline less its holes.</summary>
        public double Area => Math.Abs(GeoAlgorithms2D.PolygonArea(PointsFirstLoop)) - Points.Skip(1).Sum(loop => Math.Abs(GeoAlgorithms2D.PolygonArea(loop)));

        /// <summary>The edges of the closed outline, from each point to the next.</summary>
        public List<Line2D> Edges => GeoAlgorithms2D.ConnectPoints(true, PointsFirstLoop).ToList();

        public double Left => PointsFirstLoop.Min(p => p.X);
        public double Right => PointsFirstLoop.Max(p => p.X);
        public double Bottom => PointsFirstLoop.Min(p => p.Y);
        public double Top => PointsFirstLoop.Max(p => p.Y);

        /// <summary>The centroid of the outline.</summary>
        public Vector2d Center => GeoAlgorithms2D.Centroid(PointsFirstLoop.ToList());

        /// <summary>Where the polygon stands (its center); setting it moves the whole polygon there.</summary>
        public Vector2d Position
        {
            get { return Center; }
            set
            {
                Vector2d move = value - Center;
                Points = Points.Select(loop => loop.Select(p => p + move).ToArray()).ToArray();
            }
        }

        /// <summary>Turns the polygon about its center by angle (radians), counter-clockwise.</summary>
        public void Rotate(double angle)
        {
            Vector2d center = Center;
            Points = Points.Select(loop => loop.Select(p => GeoAlgorithms2D.RotatePoint(center, p, angle)).ToArray()).ToArray();
        }

        public Poly2D Clone()
        {
            return new Poly2D(this);
        }

        /// <summary>True when q lies inside the outline or on it.</summary>
        public bool ContainsPoint(Vector2d q)
        {
            bool inside = false;
            Vector2d[] p = PointsFirstLoop;
            for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
            {
                if (new Line2D(p[j], p[i]).DistanceToPoint(q) < 1e-9)
                    return true;
                if ((p[i].Y > q.Y) != (p[j].Y > q.Y) && q.X < (p[j].X - p[i].X) * (q.Y - p[i].Y) / (p[j].Y - p[i].Y) + p[i].X)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// Moves the outline outwards by distance (inwards when it is negative), with mitred
        /// corners; false, and no change, when nothing is left.
        /// </summary>
        public bool Offset(double distance)
        {
            var grown = GeometryConverter.ToPolygon(PointsFirstLoop).Buffer(distance, new BufferParameters { JoinStyle = NetTopologySuite.Operation.Buffer.JoinStyle.Mitre, MitreLimit = 10 }) as Polygon;
            if (grown == null || grown.IsEmpty)
                return false;
            Vector2d[] ring = GeometryConverter.ToPoly2D(grown.ExteriorRing.Coordinates).PointsFirstLoop;
            if (Math.Sign(GeoAlgorithms2D.PolygonArea(ring)) != Math.Sign(GeoAlgorithms2D.PolygonArea(PointsFirstLoop)))
                Array.Reverse(ring);
            Points = new[] { ring };
            return true;
        }
    }
}
