/*
 * Computes the smallest circle enclosing a point list. Three nested passes restart the circle
 * through one, two or three boundary points whenever a point falls outside it, and Circumcircle
 * supplies the three-point case.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZalmeVan.Geometry
{
    public static class BoundingGeometry
    {
        /// <summary>The smallest circle around all the points (Welzl's algorithm, iterative form).</summary>
        public static void FindMinimalBoundingCircle(List<PointF> points, out PointF center, out float radius)
        {
            // Works in double precision and converts to float only for the result.
            var p = points.Select(q => new double[] { q.X, q.Y }).ToList();
            // r = -1 marks "no circle yet", so the first point is never inside and starts a circle
            // of radius 0.
            double cx = 0, cy = 0, r = -1;
            // Allows a relative and an absolute slack of 1e-9; for example, with r = 10 any
            // distance up to 10.00000002 still counts as inside.
            Func<double[], bool> inside = q => Math.Sqrt((q[0] - cx) * (q[0] - cx) + (q[1] - cy) * (q[1] - cy)) <= r * (1 + 1e-9) + 1e-9;
            for (int i = 0; i < p.Count; i++)
            {
                if (inside(p[i])) continue;
                cx = p[i][0]; cy = p[i][1]; r = 0;
                for (int j = 0; j < i; j++)
                {
                    if (inside(p[j])) continue;
                    cx = (p[i][0] + p[j][0]) / 2; cy = (p[i][1] + p[j][1]) / 2;
                    r = Math.Sqrt((p[i][0] - cx) * (p[i][0] - cx) + (p[i][1] - cy) * (p[i][1] - cy));
                    for (int k = 0; k < j; k++)
                    {
                        if (inside(p[k])) continue;
                        // The circle through p[i], p[j] and p[k]; for (0,0), (2,0) and (0,2), d =
                        // 8, which gives center (1,1) and r = √2.
                        Circumcircle(p[i], p[j], p[k], ref cx, ref cy, ref r);
                    }
                }
            }
            center = new PointF((float)cx, (float)cy);
            // An empty list leaves r = -1, so this returns center (0,0) with radius 0.
            radius = (float)Math.Max(r, 0);
        }

        private static void Circumcircle(double[] a, double[] b, double[] c, ref double cx, ref double cy, ref double r)
        {
            double d = 2 * (a[0] * (b[1] - c[1]) + b[0] * (c[1] - a[1]) + c[0] * (a[1] - b[1]));
            // Collinear points give d near zero, and the current circle is then left unchanged.
            if (Math.Abs(d) < 1e-12) return;
            double a2 = a[0] * a[0] + a[1] * a[1], b2 = b[0] * b[0] + b[1] * b[1], c2 = c[0] * c[0] + c[1] * c[1];
            cx = (a2 * (b[1] - c[1]) + b2 * (c[1] - a[1]) + c2 * (a[1] - b[1])) / d;
            cy = (a2 * (c[0] - b[0]) + b2 * (a[0] - c[0]) + c2 * (b[0] - a[0])) / d;
            r = Math.Sqrt((a[0] - cx) * (a[0] - cx) + (a[1] - cy) * (a[1] - cy));
        }
    }
}
