/*
 * Checks the 3d geometry routines of CGeom3d and TVec3d against values worked out by hand. Small
 * helpers build lines and squares at height z = 1, and each test then calls the routines for one
 * family of results: intersections, distances, projection and rotation, areas, containment, angles
 * and vector arithmetic. Many routines write into an object passed in and report success through
 * the static Err_3d, so each test reads Err_3d right after the call it checks.
 */
using System;
using Xunit;
using Vec = CGeom3d.Vec_3d;

namespace ZalmeVan.Tests
{
    public class CGeom3dTests
    {
        const double Eps = 1e-9;

        /// <summary>
        /// xUnit's precision argument compares after rounding to 9 decimal places.
        /// </summary>
        static void AssertVec(double x, double y, double z, TVec3d v)
        {
            Assert.Equal(x, v.x, 9);
            Assert.Equal(y, v.y, 9);
            Assert.Equal(z, v.z, 9);
        }

        /// <summary>
        /// Takes point then direction, but Line_VP_3d takes direction first; the line's p and v
        /// fields hold them.
        /// </summary>
        static CGeom3d.Line_3d Line(Vec p, Vec v)
        {
            var line = new CGeom3d.Line_3d();
            CGeom3d.Line_VP_3d(v, p, line);
            return line;
        }

        /// <summary>
        /// Corners run counterclockwise seen from +z; reversed loops serve as holes, which AreaPoly
        /// subtracts (16 − 4 = 12).
        /// </summary>
        static Vec[] Square(double x0, double y0, double size, bool clockwise = false)
        {
            var loop = new[] { new Vec(x0, y0, 1), new Vec(x0 + size, y0, 1), new Vec(x0 + size, y0 + size, 1), new Vec(x0, y0 + size, 1) };
            if (clockwise) Array.Reverse(loop);
            return loop;
        }

        [Fact]
        public void Intersections()
        {
            var p = new Vec();
            // The x axis and the line through (2, −1, 0) along y meet at (2, 0, 0); Err_3d 1 means
            // a point was found.
            CGeom3d.Point_LL_3d(Line(new Vec(0, 0, 0), new Vec(1, 0, 0)), Line(new Vec(2, -1, 0), new Vec(0, 1, 0)), p);
            Assert.Equal(1, CGeom3d.Err_3d);
            AssertVec(2, 0, 0, p);

            // Both lines run along x, so they are parallel and Err_3d is 0.
            CGeom3d.Point_LL_3d(Line(new Vec(0, 0, 0), new Vec(1, 0, 0)), Line(new Vec(0, 1, 0), new Vec(2, 0, 0)), p);
            Assert.Equal(0, CGeom3d.Err_3d);

            // Plane_3d(a, b, c, d) is ax + by + cz + d = 0, here z = 2, met by the vertical line
            // at (1, 1, 2).
            CGeom3d.Point_LS_3d(Line(new Vec(1, 1, 5), new Vec(0, 0, 1)), new CGeom3d.Plane_3d(0, 0, 1, -2), p);
            AssertVec(1, 1, 2, p);

            var line = new CGeom3d.Line_3d();
            // The planes z = 0 and x = 3 share the line through (3, 0, 0) along y.
            CGeom3d.Line_SS_3d(new CGeom3d.Plane_3d(0, 0, 1, 0), new CGeom3d.Plane_3d(1, 0, 0, -3), line);
            Assert.Equal(1, CGeom3d.Err_3d);
            AssertVec(3, 0, 0, line.p);
            AssertVec(0, 1, 0, line.v);
        }

        [Fact]
        public void Distances()
        {
            // The normal (0, 0, 2) is not unit, yet z = 7 gives 5 and z = 1 gives −1: the distance
            // is scaled and signed.
            Assert.Equal(5, CGeom3d.Dist_PS_3d(new Vec(1, 2, 7), new CGeom3d.Plane_3d(0, 0, 2, -4)), 9);
            Assert.Equal(-1, CGeom3d.Dist_PS_3d(new Vec(1, 2, 1), new CGeom3d.Plane_3d(0, 0, 2, -4)), 9);

            var xAxis = Line(new Vec(0, 0, 0), new Vec(1, 0, 0));
            Assert.Equal(3, CGeom3d.Dist_LL_3d(xAxis, Line(new Vec(0, 0, 3), new Vec(0, 1, 0))), 9);
            // A direction of length 2 does not change the distance of 4 between parallel lines.
            Assert.Equal(4, CGeom3d.Dist_LL_3d(xAxis, Line(new Vec(0, 4, 0), new Vec(2, 0, 0))), 9);
            Assert.Equal(4, CGeom3d.Dist_PL_3d(new Vec(3, 4, 0), xAxis), 9);
        }

        [Fact]
        public void ProjectionAndRotation()
        {
            var p = new Vec();
            CGeom3d.Proj_N_3d(new Vec(1, 2, 7), new CGeom3d.Plane_3d(0, 0, 1, -2), p);
            AssertVec(1, 2, 2, p);

            var q = new Vec(1, 0, 0);
            // With 1 and 0 the point turns a quarter turn: x goes to y about z, and y goes to z
            // about x.
            CGeom3d.Rot_Achse_3d(q, new Vec(0, 0, 1), 1, 0);
            AssertVec(0, 1, 0, q);

            var r = new Vec(0, 3, 0);
            CGeom3d.Rot_Achse_3d(r, new Vec(1, 0, 0), 1, 0);
            AssertVec(0, 0, 3, r);

            var s = new Vec(2, 0, 5);
            // About the vertical line through (1, 0, 0) the offset (1, 0) turns to (0, 1), giving
            // (1, 1, 5).
            CGeom3d.Rot_L_3d(s, Line(new Vec(1, 0, 0), new Vec(0, 0, 1)), 1, 0);
            AssertVec(1, 1, 5, s);
        }

        [Fact]
        public void Areas()
        {
            double area = 0;
            CGeom3d.AreaPoly(new[] { Square(0, 0, 4), Square(1, 1, 2, true) }, ref area);
            Assert.Equal(12, area, 9);

            CGeom3d.AreaTriangle(new Vec(0, 0, 0), new Vec(3, 0, 0), new Vec(0, 4, 0), ref area);
            Assert.Equal(6, area, 9);

            // Two octants of a sphere of radius 3 around (1, 2, 3): a quarter of the sphere, 4π·9/4.
            var centre = new Vec(1, 2, 3);
            double octants = CGeom3d.AreaSphereQuad(new Vec(1, 2, 6), new Vec(4, 2, 3), new Vec(1, 5, 3), new Vec(-2, 2, 3), centre);
            Assert.Equal(9 * Math.PI, octants, 9);
            // The centre passed in is left unchanged.
            AssertVec(1, 2, 3, centre);
        }

        [Fact]
        public void ContainmentRunsThroughTheTesselator()
        {
            var ring = new[] { Square(0, 0, 4), Square(1, 1, 2, true) };
            // Inside the ring; the next points lie in the hole, off the plane z = 1, and outside.
            Assert.True(CGeom3d.In_Poly_3d(ring, new Vec(0.5, 2, 1)));
            Assert.False(CGeom3d.In_Poly_3d(ring, new Vec(2, 2, 1)));
            Assert.False(CGeom3d.In_Poly_3d(ring, new Vec(0.5, 2, 3)));
            Assert.False(CGeom3d.In_Poly_3d(ring, new Vec(5, 2, 1)));

            var outer = new[] { Square(0, 0, 10) };
            Assert.True(CGeom3d.Poly_In_Poly(new[] { Square(2, 2, 3) }, outer));
            // This square reaches 11, past the outer edge at 10.
            Assert.False(CGeom3d.Poly_In_Poly(new[] { Square(8, 8, 3) }, outer));
        }

        [Fact]
        public void Angles()
        {
            // Angles run counterclockwise from +y in [0, 2π); just below the x axis they stay near
            // π/2 and 3π/2.
            Assert.Equal(0, CGeom3d.GetXYAngle(new Vec(0, 1, 0)), 9);
            Assert.Equal(Math.PI / 2, CGeom3d.GetXYAngle(new Vec(-1, 0, 0)), 9);
            Assert.Equal(Math.PI, CGeom3d.GetXYAngle(new Vec(0, -1, 0)), 9);
            Assert.Equal(1.5 * Math.PI, CGeom3d.GetXYAngle(new Vec(1, 0, 0)), 9);
            Assert.Equal(1.5 * Math.PI, CGeom3d.GetXYAngle(new Vec(1, -1e-9, 0)), 6);
            Assert.Equal(Math.PI / 2, CGeom3d.GetXYAngle(new Vec(-1, -1e-9, 0)), 6);

            // GetAngle turns clockwise about the up vector: from x to y is three quarters of a turn.
            Assert.Equal(1.5 * Math.PI, CGeom3d.GetAngle(new Vec(1, 0, 0), new Vec(0, 1, 0), new Vec(0, 0, 1)), 9);
            Assert.Equal(Math.PI / 2, CGeom3d.GetAngle(new Vec(0, 1, 0), new Vec(1, 0, 0), new Vec(0, 0, 1)), 9);
        }

        [Fact]
        public void VectorArithmetic()
        {
            // Normalize scales to length 1 and returns false for the zero vector.
            var v = new TVec3d(new Vec(3, 0, 4));
            Assert.True(v.Normalize());
            AssertVec(0.6, 0, 0.8, v);
            Assert.False(new TVec3d().Normalize());

            TVec3d cross = null;
            // amul gives the cross product through ref, starting from null: x × y = z.
            new Vec(1, 0, 0).amul(ref cross, new Vec(0, 1, 0));
            AssertVec(0, 0, 1, cross);

            TVec3d solution = null;
            // The diagonal system gives 3/1, 2/2 and 4/4; both Cramer forms agree.
            TVec3d.Cramer(ref solution, new Vec(1, 0, 0), new Vec(0, 2, 0), new Vec(0, 0, 4), new Vec(3, 2, 4));
            AssertVec(3, 1, 1, solution);
            AssertVec(3, 1, 1, CGeom3d.Cramer(new Vec(1, 0, 0), new Vec(0, 2, 0), new Vec(0, 0, 4), new Vec(3, 2, 4)));

            Assert.Equal(Math.Sqrt(0.5), Vec.cos(new Vec(1, 0, 0), new Vec(1, 1, 0)), 9);
            // sin gives √0.5 even with the second vector below the x axis.
            Assert.Equal(Math.Sqrt(0.5), Vec.sin(new Vec(1, 0, 0), new Vec(1, -1, 0)), 9);
        }
    }
}
