using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;

namespace ZalmeVan.Geometry
{
    public static partial class GeoAlgorithms2D
    {
        /// <summary>How two segments meet.</summary>
        public enum IntersectionType
        {
            None,
            /// <summary>They cross inside both.</summary>
            Crossing,
            /// <summary>An end of one lies on the other.</summary>
            Touching,
            /// <summary>They lie on one line and share a piece.</summary>
            Overlapping
        }

        public static double DegreeToRadian(double degree) => degree * Math.PI / 180;

        public static double RadianToDegree(double radian) => radian * 180 / Math.PI;

        /// <summary>The signed angle at pivot that turns a onto b, in degrees, counter-clockwise positive.</summary>
        public static double AngleBetweenDegree(Vector2d a, Vector2d b, Vector2d pivot) => RadianToDegree(AngleBetween(a, b, pivot));

        /// <summary>The point's angle (degrees) and distance about the origin.</summary>
        public static void CartesianToPolar(Vector2d point, out float angle, out float distance)
        {
            angle = (float)RadianToDegree(Math.Atan2(point.Y, point.X));
            distance = (float)point.Length;
        }

        /// <summary>point turned about center by angle (radians), counter-clockwise.</summary>
        public static Vector2d RotatePoint(Vector2d center, Vector2d point, double angle)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            Vector2d d = point - center;
            return center + new Vector2d(d.X * cos - d.Y * sin, d.X * sin + d.Y * cos);
        }

        /// <summary>The distance from p to the segment a-b, with the nearest point of the segment.</summary>
        public static double DistancePointToSegment(Vector2d p, Vector2d a, Vector2d b, ref Vector2d nearest)
        {
            Vector2d v = b - a;
            double u = v.LengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, Vector2d.Dot(p - a, v) / v.LengthSquared));
            nearest = a + v * u;
            return (p - nearest).Length;
        }

        /// <summary>The segment nearest to p and its distance; null when there are none.</summary>
        public static Line2D NearestLineToPoint(IEnumerable<Line2D> lines, Vector2d p, out double distance)
        {
            Line2D best = null;
            distance = double.MaxValue;
            foreach (Line2D line in lines)
            {
                double d = line.DistanceToPoint(p);
                if (d < distance)
                {
                    distance = d;
                    best = line;
                }
            }
            return best;
        }

        /// <summary>The point nearest to the segment, other than except, and its distance.</summary>
        public static Vector2d NearestPointToLine(Vector2d[] points, Line2D line, Vector2d except, ref double distance)
        {
            Vector2d best = new Vector2d();
            distance = double.MaxValue;
            foreach (Vector2d p in points.Where(p => p != except))
            {
                double d = line.DistanceToPoint(p);
                if (d < distance)
                {
                    distance = d;
                    best = p;
                }
            }
            return best;
        }

        /// <summary>The point nearest to p (p itself when it is among them).</summary>
        public static Vector2d NearestNeighbour(Vector2d[] points, Vector2d p)
        {
            return points.Length == 0 ? p : points[NearestPoint(points, p)];
        }

        /// <summary>
        /// The points where line meets the others, other than at its start, and the lines met
        /// (added to intersectionLines when given), in the order of the others.
        /// </summary>
        public static List<Vector2d> IntersectLines(Line2D line, Line2D[] others, List<Line2D> intersectionLines = null)
        {
            var points = new List<Vector2d>();
            foreach (Line2D other in others)
            {
                Line2DIntersection meeting = line.getLine2DIntersection(other);
                if (meeting.Exists && meeting.Shared.HasValue && (meeting.Shared.Value - line.Start).Length > 1e-9)
                {
                    points.Add(meeting.Shared.Value);
                    intersectionLines?.Add(other);
                }
            }
            return points;
        }

        /// <summary>
        /// Intersects the lines through a-b and c-d: parallel when they never meet; segmentsIntersect
        /// when the crossing lies on both segments; crossing is where the lines meet, and nearestOnAB
        /// and nearestOnCD the points of each segment nearest to it.
        /// </summary>
        public static void LineIntersection(Vector2d a, Vector2d b, Vector2d c, Vector2d d, ref bool parallel,
            ref bool segmentsIntersect, ref Vector2d crossing, ref Vector2d nearestOnAB, ref Vector2d nearestOnCD)
        {
            Vector2d u = b - a, v = d - c;
            double denominator = u.X * v.Y - u.Y * v.X;
            parallel = Math.Abs(denominator) < 1e-12;
            if (parallel)
            {
                segmentsIntersect = false;
                return;
            }
            double s = ((c.X - a.X) * v.Y - (c.Y - a.Y) * v.X) / denominator;
            double t = ((c.X - a.X) * u.Y - (c.Y - a.Y) * u.X) / denominator;
            crossing = a + u * s;
            segmentsIntersect = s >= 0 && s <= 1 && t >= 0 && t <= 1;
            nearestOnAB = a + u * Math.Max(0, Math.Min(1, s));
            nearestOnCD = c + v * Math.Max(0, Math.Min(1, t));
        }

        /// <summary>Where the segments a-b and c-d meet, when accept takes the way they meet; otherwise null.</summary>
        public static Vector2d? LineIntersection(Vector2d a, Vector2d b, Vector2d c, Vector2d d, Func<IntersectionType, bool> accept)
        {
            Line2DIntersection meeting = Line2DIntersection.Find(a, b, c, d);
            IntersectionType type = IntersectionType.None;
            if (meeting.Exists && meeting.Shared.HasValue)
            {
                if (meeting.Relation == Line2DRelation.Collinear)
                    type = IntersectionType.Overlapping;
                else if (meeting.First == Line2DLocation.Between && meeting.Second == Line2DLocation.Between)
                    type = IntersectionType.Crossing;
                else
                    type = IntersectionType.Touching;
            }
            return accept(type) && type != IntersectionType.None ? meeting.Shared : null;
        }
    }
}
