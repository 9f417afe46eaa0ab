using System;
using OpenTK;

namespace ZalmeVan.Geometry
{
    /// <summary>A directed line segment from Start to End.</summary>
    [Serializable]
    public class Line2D
    {
        /// <summary>The segment of no length at the origin, returned where no line is found.</summary>
        public static readonly Line2D Empty = new Line2D();

        public Vector2d Start { get; set; }
        public Vector2d End { get; set; }

        public Line2D()
        {
        }

        public Line2D(Vector2d start, Vector2d end)
        {
            Start = start;
            End = end;
        }

        public Line2D(double x1, double y1, double x2, double y2)
            : this(new Vector2d(x1, y1), new Vector2d(x2, y2))
        {
        }

        /// <summary>End − Start.</summary>
        public Vector2d Vector => End - Start;

        public double Length => Vector.Length;

        /// <summary>The middle of the segment.</summary>
        public Vector2d Center => (Start + End) / 2;

        /// <summary>The direction of the line, in (−π, π].</summary>
        public double Angle => Math.Atan2(End.Y - Start.Y, End.X - Start.X);

        /// <summary>The unit vector from Start towards End.</summary>
        public Vector2d DirectionVectorStartEnd => Vector.Normalized();

        /// <summary>The unit vector from End towards Start.</summary>
        public Vector2d DirectionVectorEndStart => -Vector.Normalized();

        /// <summary>The intersection of this segment and another, with where it lies on each.</summary>
        public Line2DIntersection getLine2DIntersection(Line2D line)
        {
            return Line2DIntersection.Find(Start, End, line.Start, line.End);
        }

        /// <summary>True when the two segments meet.</summary>
        public bool Intersect(Line2D line)
        {
            return getLine2DIntersection(line).Exists;
        }

        /// <summary>The foot of q on the infinite line through this segment.</summary>
        public Vector2d Intersect(Vector2d q)
        {
            Vector2d v = Vector;
            double length2 = v.LengthSquared;
            if (length2 == 0) return Start;
            return Start + v * (Vector2d.Dot(q - Start, v) / length2);
        }

        /// <summary>
        /// Where q lies: Start or End when it is one of them, otherwise Left or Right of the line,
        /// or Before, Between or After along it when it lies on the line.
        /// </summary>
        public Line2DLocation Locate(Vector2d q)
        {
            if (q == Start) return Line2DLocation.Start;
            if (q == End) return Line2DLocation.End;
            Vector2d v = Vector, w = q - Start;
            double side = v.X * w.Y - v.Y * w.X;
            if (side > 0) return Line2DLocation.Left;
            if (side < 0) return Line2DLocation.Right;
            return Line2DIntersection.LocateCollinear(Start, End, q);
        }

        /// <summary>The distance from q to the nearest point of this segment.</summary>
        public double DistanceToPoint(Vector2d q)
        {
            Vector2d nearest = new Vector2d();
            return GeoAlgorithms2D.DistancePointToSegment(q, Start, End, ref nearest);
        }

        /// <summary>The shortest distance between the two segments; zero when they meet.</summary>
        public double DistanceToLine(Line2D line)
        {
            if (Intersect(line)) return 0;
            return Math.Min(Math.Min(DistanceToPoint(line.Start), DistanceToPoint(line.End)),
                Math.Min(line.DistanceToPoint(Start), line.DistanceToPoint(End)));
        }

        public override string ToString() => $"{Start} - {End}";
    }
}
