/*
 * Pins the numeric helpers used by the geometry code: tolerance rounding and comparison in
 * Approximately, segment classification in Line2DIntersection, and the MersenneTwister generator.
 * Each test builds its inputs inline and checks exact expected values, so the numbers also specify
 * the tolerances and the boundary cases.
 */
using System.Linq;
using MathNet.Numerics.LinearAlgebra.Double;
using OpenTK;
using Xunit;
using ZalmeVan.Geometry;
using Complex = System.Numerics.Complex;

namespace ZalmeVan.Tests
{
    public class GeometryCoreTests
    {
        [Fact]
        public void ApproximatelyRoundsAndCompares()
        {
            // With a tolerance of 0.01, -0.9999 lies within it of -1 and snaps there. 0.123 is
            // 0.123 from the nearest integer, so it comes back unchanged.
            Assert.Equal(-1.0, Approximately.Round(-0.9999, 0.01));
            Assert.Equal(0.123, Approximately.Round(0.123, 0.01));
            // With no tolerance argument, a drift of 4e-10 is still rounded away. The Complex and
            // vector overloads are expected to do the same for each coordinate.
            Assert.Equal(1.0, Approximately.Round(1.0000000004));
            Assert.Equal(new Complex(1, 2), Approximately.Round(new Complex(1.0000000004, 2.0000000003)));
            Assert.Equal(new Vector2d(3, 4), Approximately.Round(new Vector2d(3.0000000002, 3.9999999998)));
            Assert.Equal(new Vector3d(3, 4, 5), Approximately.Round(new Vector3d(3.0000000002, 4, 4.9999999998)));

            // The default comparison accepts a difference of 5e-7 and rejects 2e-6, so its
            // tolerance lies between these two.
            Assert.True(Approximately.Equal(1.0, 1.0000005));
            Assert.False(Approximately.Equal(1.0, 1.000002));
            // With tolerance 1.0, (0.6, 0.8) at distance 1 from zero passes, while (1, 1), about
            // 1.41 away, fails.
            Assert.True(Approximately.Equal(Complex.Zero, new Complex(0.6, 0.8), 1.0));
            Assert.False(Approximately.Equal(Complex.Zero, new Complex(1, 1), 1.0));
            Assert.True(Approximately.Equal(new Vector2d(1, 2), new Vector2d(1.0000005, 2)));
            Assert.False(Approximately.Equal(new Vector3d(1, 2, 3), new Vector3d(1, 2, 3.1)));

            // The Math.NET vector and matrix overloads follow the scalar thresholds: a single
            // entry off by 5e-7 still passes, and a single entry off by 0.1 fails.
            Assert.True(Approximately.Equal(DenseVector.OfArray(new[] { 1.0, 2.0 }), DenseVector.OfArray(new[] { 1.0000005, 2.0 })));
            Assert.False(Approximately.Equal(DenseVector.OfArray(new[] { 1.0, 2.0 }), DenseVector.OfArray(new[] { 1.0, 2.1 })));
            var m = DenseMatrix.OfArray(new double[,] { { 1, 2 }, { 3, 4 } });
            Assert.True(Approximately.Equal(m, DenseMatrix.OfArray(new double[,] { { 1, 2 }, { 3, 4.0000005 } })));
            Assert.False(Approximately.Equal(m, DenseMatrix.OfArray(new double[,] { { 1, 2 }, { 3.1, 4 } })));
        }

        [Fact]
        public void IntersectionFindClassifiesSegments()
        {
            // The segments cross at (1, 0), strictly inside each, so both locations are Between.
            // The relation is Divergent, the case kept apart from Parallel and Collinear below.
            var crossing = Line2DIntersection.Find(new Vector2d(0, 0), new Vector2d(2, 0), new Vector2d(1, -1), new Vector2d(1, 1));
            Assert.Equal(new Vector2d(1, 0), crossing.Shared);
            Assert.Equal(Line2DLocation.Between, crossing.First);
            Assert.Equal(Line2DLocation.Between, crossing.Second);
            Assert.Equal(Line2DRelation.Divergent, crossing.Relation);
            Assert.True(crossing.Exists);

            // The second segment begins on the first, so its location is Start. Touching at an
            // endpoint still counts as an intersection.
            var touching = Line2DIntersection.Find(new Vector2d(0, 0), new Vector2d(2, 0), new Vector2d(1, 0), new Vector2d(1, 2));
            Assert.Equal(new Vector2d(1, 0), touching.Shared);
            Assert.Equal(Line2DLocation.Between, touching.First);
            Assert.Equal(Line2DLocation.Start, touching.Second);
            Assert.True(touching.Exists);

            var parallel = Line2DIntersection.Find(new Vector2d(0, 0), new Vector2d(2, 0), new Vector2d(0, 1), new Vector2d(2, 1));
            Assert.Equal(Line2DRelation.Parallel, parallel.Relation);
            Assert.False(parallel.Exists);

            // For overlapping collinear segments, the shared point is the second segment's start
            // (2, 0), which lies Between on the first.
            var collinear = Line2DIntersection.Find(new Vector2d(0, 0), new Vector2d(4, 0), new Vector2d(2, 0), new Vector2d(6, 0));
            Assert.Equal(Line2DRelation.Collinear, collinear.Relation);
            Assert.Equal(new Vector2d(2, 0), collinear.Shared);
            Assert.Equal(Line2DLocation.Between, collinear.First);

            // The infinite lines meet at (3, 0). That point is past the first segment's end at x =
            // 1, so First is After and Exists is false, even though the point lies within the
            // second segment.
            var apart = Line2DIntersection.Find(new Vector2d(0, 0), new Vector2d(1, 0), new Vector2d(3, -1), new Vector2d(3, 1));
            Assert.Equal(Line2DLocation.After, apart.First);
            Assert.Equal(Line2DLocation.Between, apart.Second);
            Assert.False(apart.Exists);
        }

        [Fact]
        public void LocateCollinearPlacesPointsAlongTheSegment()
        {
            // a and b run along y = -1 in the +x direction, so points are placed by x: -4 precedes
            // a, -2 lies between, and 0 follows b.
            Vector2d a = new Vector2d(-3, -1), b = new Vector2d(-1, -1);
            Assert.Equal(Line2DLocation.Before, Line2DIntersection.LocateCollinear(a, b, new Vector2d(-4, -1)));
            Assert.Equal(Line2DLocation.Start, Line2DIntersection.LocateCollinear(a, b, a));
            Assert.Equal(Line2DLocation.Between, Line2DIntersection.LocateCollinear(a, b, new Vector2d(-2, -1)));
            Assert.Equal(Line2DLocation.End, Line2DIntersection.LocateCollinear(a, b, b));
            Assert.Equal(Line2DLocation.After, Line2DIntersection.LocateCollinear(a, b, new Vector2d(0, -1)));
            Assert.Equal(Line2DLocation.Between, Line2DIntersection.LocateCollinear(new Vector2d(0, 0), new Vector2d(4, 0), new Vector2d(2, 0)));
            // An explicit tolerance of 1e-7 leaves these clear-cut cases unchanged.
            Assert.Equal(Line2DLocation.Before, Line2DIntersection.LocateCollinear(a, b, new Vector2d(-4, -1), 1e-7));
            Assert.Equal(Line2DLocation.Between, Line2DIntersection.LocateCollinear(a, b, new Vector2d(-2, -1), 1e-7));
        }

        [Fact]
        public void MersenneTwisterFollowsMt19937()
        {
            // Seed 5489 is the standard default seed of MT19937, and these five values are the
            // first outputs of that reference generator.
            var twister = new MersenneTwister(5489);
            Assert.Equal(new uint[] { 3499211612, 581869302, 3890346734, 3586334585, 545404204 },
                Enumerable.Range(0, 5).Select(i => twister.NextUnsigned()).ToArray());
            // The first draw over the full int range is expected to equal the first raw output
            // offset by int.MinValue: 3499211612 - 2147483648 = 1351727964.
            Assert.Equal(3499211612 + int.MinValue, new MersenneTwister(5489).Next(int.MinValue, int.MaxValue));

            var bounded = new MersenneTwister(1);
            // Next(2) is expected to include its bound: among 200 draws, both 0 and 2 must appear,
            // and every draw lies in 0..2.
            var draws = Enumerable.Range(0, 200).Select(i => bounded.Next(2)).ToList();
            Assert.Contains(2, draws);
            Assert.Contains(0, draws);
            Assert.All(draws, d => Assert.InRange(d, 0, 2));
        }
    }
}
