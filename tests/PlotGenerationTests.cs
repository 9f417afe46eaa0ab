/*
 * Checks the plot-generation geometry. This covers the STree subdivision of blocks into parcels
 * and buildings, plus the cutting, offsetting, clipping and moving operations of two Polygon
 * classes. The PlotGeneration polygon and the ReversedSTree polygon are run through the same cases
 * with the same expected numbers, so the two tests read side by side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using Xunit;
using Xunit.Abstractions;
using ZalmeVan.Geometry;
using ZalmeVan.Geometry.PlotGeneration;
using ZalmeVan.Geometry.ReversedRTree;
using Plot = ZalmeVan.Geometry.PlotGeneration.Polygon;
using Reversed = ZalmeVan.Geometry.ReversedSTree.Polygon;

namespace ZalmeVan.Tests
{
    public class PlotGenerationTests
    {
        readonly ITestOutputHelper output;
        public PlotGenerationTests(ITestOutputHelper output) { this.output = output; }

        /// <summary>
        /// Builds the vertices in counter-clockwise order from the lower-left corner, provided x0
        /// &lt; x1 and y0 &lt; y1.
        /// </summary>
        static Vector2d[] Rectangle(double x0, double y0, double x1, double y1) =>
            new[] { new Vector2d(x0, y0), new Vector2d(x1, y0), new Vector2d(x1, y1), new Vector2d(x0, y1) };

        // A house whose roof top (5, 15) ends its first edge; x = 5 cuts it through that vertex.
        static readonly Vector2d[] House = { new Vector2d(10, 10), new Vector2d(5, 15), new Vector2d(0, 10), new Vector2d(0, 0), new Vector2d(10, 0) };

        // A 30 × 10 strip cut at x = 10 and x = 20.
        static readonly Line2D[] ThreeCells =
        {
            new Line2D(0, 0, 10, 0), new Line2D(10, 0, 20, 0), new Line2D(20, 0, 30, 0), new Line2D(30, 0, 30, 10), new Line2D(30, 10, 20, 10),
            new Line2D(20, 10, 10, 10), new Line2D(10, 10, 0, 10), new Line2D(0, 10, 0, 0), new Line2D(10, 0, 10, 10), new Line2D(20, 0, 20, 10)
        };

        /// <summary>
        /// Compares a line with its expected endpoints in either direction, since these tests do
        /// not fix the direction of a returned line.
        /// </summary>
        static void AssertLine(Line2D line, Vector2d a, Vector2d b) =>
            Assert.True(line.Start == a && line.End == b || line.Start == b && line.End == a, line.Start + " " + line.End);

        [Fact]
        public void STreeTilesBlocksWithParcelsUnderTheMaximumArea()
        {
            // Two adjacent 100 × 60 blocks, each of area 6000, with a maximum parcel area of 1000.
            var blocks = Subdivision.FromPolygons(new List<Vector2d[]> { Rectangle(0, 0, 100, 60), Rectangle(100, 0, 200, 60) }, 0);
            var tree = new STree(blocks, 1000);
            Assert.Equal(2, tree.Regions.Length);
            double region = tree.Regions.Sum(r => r.GetArea());
            // The parcels must tile the regions: their areas add up to the regions' total within 3
            // decimals.
            Assert.Equal(region, tree.Polygons.Sum(p => p.GetArea()), 3);
            Assert.All(tree.Polygons, p => Assert.True(p.GetArea() <= 1000));
            Assert.All(tree.Leaves, leaf => Assert.NotEmpty(leaf.Buildings));
            // Each leaf must hold at least one building, with an area of at least 1 and no larger
            // than its region.
            Assert.All(tree.Leaves, leaf => Assert.All(leaf.Buildings, b => Assert.InRange(b.GetArea(), 1, leaf.Region.GetArea())));

            // Two streets running west, one just above the -x axis and one just below it, lie on one line.
            var quasiCollinear = typeof(STree).GetMethod("checkQuasiCollinear", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // checkQuasiCollinear is private, so it is called through reflection.
            Assert.True((bool)quasiCollinear.Invoke(tree, new object[] { new Line2D(100, 0.001, 0, 0), new Line2D(100, 0, 0, 0.001), 1.0, 0.01 }));
        }

        [Fact]
        public void Initialize2BisectsABlockIntoParcelsOneBuildingWide()
        {
            // One 100 × 60 block of area 6000.
            var tree = new STree(Subdivision.FromPolygons(new List<Vector2d[]> { Rectangle(0, 0, 100, 60) }, 0), 1000);
            tree.Initialize2();
            var areas = tree.Polygons.Select(p => Math.Round(p.GetArea(), 6)).OrderBy(a => a).ToList();
            // The expected ten parcels are two of 378 and eight of 540, together 756 + 4320 =
            // 5076, which is less than the block's 6000. Areas are rounded to 6 places and sorted,
            // so the order of Polygons does not matter.
            Assert.Equal(new double[] { 378, 378, 540, 540, 540, 540, 540, 540, 540, 540 }, areas);
        }
    
        [Fact]
        public void PlotGenerationPolygonCutsOffsetsClipsAndMoves()
        {
            var square = new Plot(Rectangle(0, 0, 10, 10));
            Assert.Equal(100, square.GetArea(), 9);

            Line2D[] sections;
            // The vertical line x = 5 crosses the square's bottom and top, so the cut inside it
            // has length 10. The out array sections is what CalculateSplitPolygons takes to build
            // the two halves of 50.
            Line2D cut = square.IntersectsWith(new Line2D(5, -5, 5, 15), out sections);
            Assert.Equal(10, cut.Length, 3);
            var halves = square.CalculateSplitPolygons(sections);
            Assert.Equal(2, halves.Length);
            Assert.All(halves, h => Assert.Equal(50, h.GetArea(), 1));

            var house = new Plot(House);
            house.IntersectsWith(new Line2D(5, -5, 5, 20), out sections);
            // The house is a 10 × 10 body plus a roof of base 10 and height 5, 100 + 25 = 125 in
            // all, so the cut at x = 5 gives two pieces of 62.5.
            Assert.Equal(new[] { 62.5, 62.5 }, house.CalculateSplitPolygons(sections).Select(h => Math.Round(h.GetArea(), 6)));
            // The split follows the lines passed in, not the square itself: each of the three 10 ×
            // 10 cells of ThreeCells comes back with area 100.
            Assert.Equal(new double[] { 100, 100, 100 }, square.CalculateSplitPolygons(ThreeCells).Select(p => Math.Round(p.GetArea(), 6)));
            // Of the two vertical lines, the one at x = 2 is expected back, clipped to the square
            // from (2, 0) to (2, 10).
            AssertLine(square.PerpendicularIntersection(new Line2D(8, -5, 8, 15), new Line2D(2, -5, 2, 15), square.Edges[0], out _), new Vector2d(2, 0), new Vector2d(2, 10));

            // Offsetting by 2 moves each side inward, so the 10 × 10 square becomes 6 × 6 = 36
            // through each of the three offset entry points.
            Assert.Equal(36, Plot.OffsetPolygons(square, 2).GetArea(), 9);
            Assert.Equal(36, Plot.OffsetPolygons(new[] { square }, 2)[0].GetArea(), 9);
            Assert.Equal(36, Plot.OffsetPolygons2(new[] { square }, 2)[0].GetArea(), 9);

            // The squares overlap in 5 × 5 = 25, and 100 - 25 = 75 is what remains, so clipping
            // removes the second polygon from the first.
            Assert.Equal(75, Plot.ClipPolygons(square, new Plot(Rectangle(5, 5, 15, 15))).GetArea(), 9);
            // A 4 × 4 square offset inward by 3 would have width 4 - 6 < 0, so no vertices remain.
            Assert.Empty(Plot.OffsetPolygons(new Plot(Rectangle(0, 0, 4, 4)), 3).Vertices);

            var moved = new Plot(Rectangle(20, 20, 24, 24));
            // Moving keeps the 4 × 4 area of 16 and brings one edge onto y = -10, the line given.
            moved.MoveTo(new Line2D(0, -10, 10, -10));
            Assert.Equal(16, moved.GetArea(), 9);
            Assert.Contains(moved.Edges, e => Math.Abs(e.Start.Y + 10) < 1e-9 && Math.Abs(e.End.Y + 10) < 1e-9);
        }

        [Fact]
        public void ReversedSTreePolygonCutsOffsetsClipsAndMoves()
        {
            // Runs the same cases on the ReversedSTree polygon, with one extra check on a line
            // that starts inside.
            var square = new Reversed(Rectangle(0, 0, 10, 10));
            Assert.Equal(100, square.GetArea(), 9);

            Line2D[] sections;
            Line2D cut = square.IntersectsWith(new Line2D(5, -5, 5, 15), out sections);
            Assert.Equal(10, cut.Length, 3);
            var halves = square.CalculateSplitPolygons(sections);
            Assert.Equal(2, halves.Length);
            Assert.All(halves, h => Assert.Equal(50, h.GetArea(), 1));

            var house = new Reversed(House);
            house.IntersectsWith(new Line2D(5, -5, 5, 20), out sections);
            Assert.Equal(new[] { 62.5, 62.5 }, house.CalculateSplitPolygons(sections).Select(h => Math.Round(h.GetArea(), 6)));
            Assert.Equal(new double[] { 100, 100, 100 }, square.CalculateSplitPolygons(ThreeCells).Select(p => Math.Round(p.GetArea(), 6)));
            AssertLine(square.PerpendicularIntersection(new Line2D(8, -5, 8, 15), new Line2D(2, -5, 2, 15), square.Edges[0], out _), new Vector2d(2, 0), new Vector2d(2, 10));
            // The line from (5, 5) starts inside the square and leaves only through the top, so no
            // section is returned.
            square.IntersectsWith(new Line2D(5, 5, 5, 15), out sections);
            Assert.Empty(sections);

            Assert.Equal(36, Reversed.OffsetPolygons(square, 2).GetArea(), 9);
            Assert.Equal(36, Reversed.OffsetPolygons(new[] { square }, 2)[0].GetArea(), 9);
            Assert.Equal(36, Reversed.OffsetPolygons2(new[] { square }, 2)[0].GetArea(), 9);

            Assert.Equal(75, Reversed.ClipPolygons(square, new Reversed(Rectangle(5, 5, 15, 15))).GetArea(), 9);
            Assert.Empty(Reversed.OffsetPolygons(new Reversed(Rectangle(0, 0, 4, 4)), 3).Vertices);

            var moved = new Reversed(Rectangle(20, 20, 24, 24));
            moved.MoveTo(new Line2D(0, -10, 10, -10));
            Assert.Equal(16, moved.GetArea(), 9);
            Assert.Contains(moved.Edges, e => Math.Abs(e.Start.Y + 10) < 1e-9 && Math.Abs(e.End.Y + 10) < 1e-9);
        }
    }
}
