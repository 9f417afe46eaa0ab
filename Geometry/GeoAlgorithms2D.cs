using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;

namespace ZalmeVan.Geometry
{
    /// <summary>Algorithms on points, lines and polygons in the plane.</summary>
    public static partial class GeoAlgorithms2D
    {
        /// <summary>Lines from each point to the next; closed adds the line from the last back to the first.</summary>
        public static Line2D[] ConnectPoints(bool closed, params Vector2d[] points)
        {
            List<Line2D> lines = new List<Line2D>();
            for (int i = 0; i + 1 < points.Length; i++)
                lines.Add(new Line2D(points[i], points[i + 1]));
            if (closed && points.Length > 2)
                lines.Add(new Line2D(points[points.Length - 1], points[0]));
            return lines.ToArray();
        }

        /// <summary>The axis-aligned bounding box of the points.</summary>
        public static Rect2D BoundingBoxAdjusted(IEnumerable<Vector2d> points)
        {
            Vector2d[] p = points.ToArray();
            return new Rect2D(new Vector2d(p.Min(v => v.X), p.Min(v => v.Y)), new Vector2d(p.Max(v => v.X), p.Max(v => v.Y)));
        }

        /// <summary>Signed area: positive for a counter-clockwise outline.</summary>
        public static double PolygonArea(IList<Vector2d> points)
        {
            double area = 0;
            for (int i = 0; i < points.Count; i++)
            {
                Vector2d a = points[i], b = points[(i + 1) % points.Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            return area / 2;
        }

        public static double DistancePoints(Vector2d a, Vector2d b) => (a - b).Length;

        /// <summary>The index of the point nearest to q.</summary>
        public static int NearestPoint(Vector2d[] points, Vector2d q)
        {
            int best = -1;
            double bestDistance = double.MaxValue;
            for (int i = 0; i < points.Length; i++)
            {
                double distance = DistancePoints(points[i], q);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>The signed angle at pivot that turns a onto b, counter-clockwise positive, in (−π, π].</summary>
        public static double AngleBetween(Vector2d a, Vector2d b, Vector2d pivot)
        {
            return AngleBetweenR(a - pivot, b - pivot);
        }

        /// <summary>The signed angle that turns the direction a onto b, counter-clockwise positive, in (−π, π].</summary>
        public static double AngleBetweenR(Vector2d a, Vector2d b)
        {
            return Math.Atan2(a.X * b.Y - a.Y * b.X, a.X * b.X + a.Y * b.Y);
        }

        /// <summary>The convex hull, counter-clockwise (Andrew's monotone chain).</summary>
        public static List<Vector2d> ConvexHullFromPoints(IEnumerable<Vector2d> points)
        {
            List<Vector2d> p = points.Distinct().OrderBy(v => v.X).ThenBy(v => v.Y).ToList();
            if (p.Count < 3) return p;
            Vector2d[] hull = new Vector2d[2 * p.Count];
            int k = 0;
            Func<Vector2d, Vector2d, Vector2d, double> cross = (o, a, b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
            for (int i = 0; i < p.Count; i++)
            {
                while (k >= 2 && cross(hull[k - 2], hull[k - 1], p[i]) <= 0) k--;
                hull[k++] = p[i];
            }
            for (int i = p.Count - 2, lower = k + 1; i >= 0; i--)
            {
                while (k >= lower && cross(hull[k - 2], hull[k - 1], p[i]) <= 0) k--;
                hull[k++] = p[i];
            }
            return hull.Take(k - 1).ToList();
        }

        /// <summary>The corners of the rectangle of least area around the points, one side on a hull edge.</summary>
        public static Vector2d[] MinimalBoundingRectangle(List<Vector2d> points)
        {
            List<Vector2d> hull = ConvexHullFromPoints(points);
            Vector2d[] best = null;
            double bestArea = double.MaxValue;
            for (int i = 0; i < hull.Count; i++)
            {
                Vector2d u = hull[(i + 1) % hull.Count] - hull[i];
                if (u.LengthSquared == 0) continue;
                u.Normalize();
                Vector2d v = new Vector2d(-u.Y, u.X);
                double minU = hull.Min(p => Vector2d.Dot(p, u)), maxU = hull.Max(p => Vector2d.Dot(p, u));
                double minV = hull.Min(p => Vector2d.Dot(p, v)), maxV = hull.Max(p => Vector2d.Dot(p, v));
                double area = (maxU - minU) * (maxV - minV);
                if (area < bestArea)
                {
                    bestArea = area;
                    best = new[] { u * minU + v * minV, u * maxU + v * minV, u * maxU + v * maxV, u * minU + v * maxV };
                }
            }
            return best ?? hull.ToArray();
        }
    }
}
