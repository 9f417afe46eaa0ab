/*
 * Tests street-network growth. It covers instruction trees that grow streets inside a border,
 * their genetic operators, and the StreetPattern growth modes on a subdivision and on a QuickGraph
 * graph. It also covers the cleanup and intersection helpers and the tree generator that rebuilds
 * a network. Several tests change static ControlParameters limits; each saves the old value and
 * restores it in finally, because these values are shared by every test in the process. Graphs
 * disallow parallel edges and identify a vertex by its Vector2d value, so streets sharing an
 * endpoint meet at one vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using QuickGraph;
using Xunit;
using Xunit.Abstractions;
using ZalmeVan.Geometry;
using Tektosyne.Geometry;
using ZalmeVan.Optimization;
using ZalmeVan.Optimization.Chromosomes;
using ZalmeVan.UrbanPattern;

namespace ZalmeVan.Tests
{
    public class StreetGrowthTests
    {
        readonly ITestOutputHelper output;
        public StreetGrowthTests(ITestOutputHelper output) { this.output = output; }

        /// <summary>
        /// An axis-aligned square border with its corner at the origin and side length size.
        /// </summary>
        static Poly2D Square(double size) =>
            new Poly2D(new[] { new Vector2d(0, 0), new Vector2d(size, 0), new Vector2d(size, size), new Vector2d(0, size) });

        /// <summary>
        /// Four arms of length arm leave (centre, centre) along +x, +y, -x and -y, so Cross(500,
        /// 100) spans 400 to 600 on both axes.
        /// </summary>
        static UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> Cross(double centre, double arm)
        {
            var network = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            var c = new Vector2d(centre, centre);
            foreach (var d in new[] { new Vector2d(1, 0), new Vector2d(0, 1), new Vector2d(-1, 0), new Vector2d(0, -1) })
                network.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(c, c + d * arm));
            return network;
        }

        /// <summary>
        /// Reads ends in groups of four, x1, y1, x2, y2, one street per group. A count that is not
        /// a multiple of four reads past the array.
        /// </summary>
        static UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> Streets(params double[] ends)
        {
            var network = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            for (int i = 0; i < ends.Length; i += 4)
                network.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(ends[i], ends[i + 1]), new Vector2d(ends[i + 2], ends[i + 3])));
            return network;
        }

        /// <summary>
        /// A parent index of -1 marks a root, as the parent check in TreesMutateCrossAndClone
        /// relies on; x and y default to the origin.
        /// </summary>
        static InstructionNodeAbsolute Node(long index, long parent, float length, int maxConnectivity, double x = 0, double y = 0) =>
            new InstructionNodeAbsolute(index, 0, length) { ParentIndex = parent, MaxConnectivity = maxConnectivity, Position = new Vector2d(x, y) };

        /// <summary>
        /// Counts the pairs of streets that cross strictly inside both, comparing every pair once.
        /// Streets that only share or touch an endpoint do not count.
        /// </summary>
        static int Crossings(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph)
        {
            var lines = graph.Edges.Select(e => new Line2D(e.Source, e.Target)).ToList();
            int crossings = 0;
            for (int i = 0; i < lines.Count; i++)
                for (int j = i + 1; j < lines.Count; j++)
                {
                    var meeting = lines[i].getLine2DIntersection(lines[j]);
                    if (meeting.Exists && meeting.First == Line2DLocation.Between && meeting.Second == Line2DLocation.Between)
                        crossings++;
                }
            return crossings;
        }

        [Fact]
        public void InstructionTreeGrowsAStreetNetworkInsideTheBorder()
        {
            var border = Square(1000);
            var start = Cross(500, 100);
            var tree = new InstructionTreePisa(3, start, border);
            var network = tree.CreateStreetNetwork();
            output.WriteLine($"{tree.Nodes.Count} nodes, {network.EdgeCount} streets");
            var outer = border.Clone();
            outer.Offset(1);
            // The grown network must add more than four streets to the 4-street cross it started
            // from.
            Assert.True(network.EdgeCount > start.EdgeCount + 4);
            // Each vertex is tested against a copy of the border offset by 1, not against the
            // border itself.
            Assert.All(network.Vertices, v => Assert.True(outer.ContainsPoint(v), v.ToString()));
            Assert.Equal(0, Crossings(network));

            // A street of 20 that climbs 1000 (88.9°) is refused under a slope limit of 60°.
            var topography = new[,] { { new Vector3d(250, 250, 0), new Vector3d(750, 250, 0) }, { new Vector3d(250, 750, 1000), new Vector3d(750, 750, 1000) } };
            int maxSlope = ControlParameters.MaxSlope;
            ControlParameters.MaxSlope = 60;
            try
            {
                var street = Streets(500, 480, 500, 490);
                // The tree is built with 0 and its nodes are then replaced by hand, so growth
                // follows only the two instructions below.
                var climb = new InstructionTreePisa(0, street, border);
                climb.Nodes.Clear();
                // Root 0 sits at the street's end (500, 490), and node 1 asks for one street of
                // length 20 from it.
                climb.Nodes.AddRange(new[] { Node(0, -1, 0, 4, 500, 490), Node(1, 0, 20, 4) });
                var steep = new StreetPattern(border, null, topography);
                steep.GrowStreetPatternNew(climb, street);
                Assert.Equal(5, steep.QGraph.EdgeCount);
            }
            finally
            {
                ControlParameters.MaxSlope = maxSlope;
            }
        }
    
        [Fact]
        public void TreesMutateCrossAndClone()
        {
            var border = Square(1000);
            var first = new InstructionTreePisa(3, Cross(500, 100), border);
            var second = new InstructionTreePisa(3, Cross(400, 100), border);

            // Twenty mutations must change at least one node's angle, length or maximum
            // connectivity.
            var before = first.Nodes.Select(n => Tuple.Create(n.Angle, n.Length, n.MaxConnectivity)).ToList();
            for (int i = 0; i < 20; i++)
                first.Mutate();
            Assert.NotEqual(before, first.Nodes.Select(n => Tuple.Create(n.Angle, n.Length, n.MaxConnectivity)).ToList());

            var firstNodes = new HashSet<InstructionNodeAbsolute>(first.Nodes);
            int total = first.Nodes.Count + second.Nodes.Count;
            // Crossover exchanges nodes between the trees. The total count stays the same, and
            // each tree ends up with nodes from the other. In both trees, indices stay unique and
            // every non-root parent index names a node of the same tree.
            first.Crossover(second);
            Assert.Equal(total, first.Nodes.Count + second.Nodes.Count);
            Assert.Contains(first.Nodes, n => !firstNodes.Contains(n));
            Assert.Contains(second.Nodes, n => firstNodes.Contains(n));
            foreach (var tree in new[] { first, second })
            {
                Assert.Equal(tree.Nodes.Count, tree.Nodes.Select(n => n.Index).Distinct().Count());
                Assert.All(tree.Nodes.Where(n => n.ParentIndex >= 0), n => Assert.Contains(tree.Nodes, p => p.Index == n.ParentIndex));
            }

            // A fitness value is added so the test can check that the clone copies it.
            first.FitnessValues.Add(3);
            // The clone gets a new ChromoID, equal fitness values and node indices in the same
            // order, yet none of its nodes is contained in first.Nodes.
            var copy = (InstructionTreePisa)first.Clone();
            Assert.NotEqual(first.ChromoID, copy.ChromoID);
            Assert.Equal(first.FitnessValues, copy.FitnessValues);
            Assert.Equal(first.Nodes.Select(n => n.Index), copy.Nodes.Select(n => n.Index));
            Assert.DoesNotContain(copy.Nodes, n => first.Nodes.Contains(n));
        }

        [Fact]
        public void StreetPatternGrowsOnTheSubdivision()
        {
            // Node 8 closes under its closed parent 0; the chain of 31 below node 3 is no branch of it.
            var border = Square(1000);
            var tree = new InstructionTreePisa(0, Streets(500, 500, 600, 500), border);
            tree.Nodes.Clear();
            // There are two roots: 0 at (500, 500) with maximum connectivity 1, and 5 at (600,
            // 500), the two ends of the single subdivision street. Nodes 6 and 8 hang under 0, and
            // 3 hangs under 5.
            tree.Nodes.AddRange(new[] { Node(0, -1, 0, 1, 500, 500), Node(5, -1, 0, 4, 600, 500), Node(6, 0, 10, 4), Node(8, 0, 10, 4), Node(3, 5, 10, 4) });
            for (int i = 0; i < 31; i++)
                tree.Nodes.Add(Node(100 + i, i == 0 ? 3 : 99 + i, 10, 4));
            var pattern = new StreetPattern(border);
            pattern.GrowStreetPatternSubdiv(tree, Subdivision.FromLines(new[] { new LineD(new PointD(500, 500), new PointD(600, 500)) }, 0));
            int grown = pattern.Graph.ToLines().Length;
            Assert.Equal(33, grown);
            // 5 hand-built nodes plus 31 chain nodes make 36, and growth must leave that count as
            // it is.
            Assert.Equal(36, tree.Nodes.Count);

            for (int i = 0; i < 30; i++)
                pattern.GrowStreetPatternBasic();
            Assert.True(pattern.Graph.ToLines().Length > grown);

            pattern.SubdivisionToQGraph();
            // Converting the subdivision gives one QGraph edge per subdivision line, with no two
            // crossing and every vertex inside the border.
            Assert.Equal(pattern.Graph.ToLines().Length, pattern.QGraph.EdgeCount);
            Assert.Equal(0, Crossings(pattern.QGraph));
            Assert.All(pattern.QGraph.Vertices, v => Assert.True(border.ContainsPoint(v)));

            var added = new StreetPattern(border);
            // The second edge crosses the first at (50, 0), and the last two chain from (0, 0)
            // through (0.1, 0.7). From these four requests the test expects 3 lines.
            added.AddEdge(new PointD(0, 0), new PointD(100, 0));
            added.AddEdge(new PointD(50, -50), new PointD(50, 50));
            added.AddEdge(new PointD(0, 0), new PointD(0.1, 0.7));
            added.AddEdge(new PointD(1.5, 1.5), new PointD(0.1, 0.7));
            Assert.Equal(3, added.Graph.ToLines().Length);
        }

        [Fact]
        public void BasicGrowthKeepsItsLimits()
        {
            int maxChilds = ControlParameters.MaxChilds, maxSlope = ControlParameters.MaxSlope;
            try
            {
                // No border and no custom functions: the streets that climb north of y = 500 are refused.
                var topography = new[,] { { new Vector3d(250, 250, 0), new Vector3d(750, 250, 0) }, { new Vector3d(250, 750, 1000), new Vector3d(750, 750, 1000) } };
                ControlParameters.MaxSlope = 60;
                var open = new StreetPattern(null, null, topography);
                open.AddEdge(new PointD(500, 300), new PointD(500, 400));
                for (int i = 0; i < 10; i++)
                    open.GrowStreetPatternBasic();
                // Ten rounds must grow the single street's 2 nodes to more than 3, with no node
                // reaching y = 500.
                Assert.True(open.Graph.Nodes.Count() > 3);
                Assert.All(open.Graph.Nodes, p => Assert.True(p.Y < 500, p.ToString()));

                // Right-hand symmetry grows from both ends, the end's turn being negated.
                var symmetric = new StreetPattern(4, 10, 0, 80, 200, 110, false, true, null);
                symmetric.AddEdge(new PointD(0, 0), new PointD(100, 0));
                for (int i = 0; i < 20; i++)
                    symmetric.GrowStreetPatternBasic();
                Assert.True(symmetric.Graph.Nodes.Count() > 4);
            }
            finally
            {
                ControlParameters.MaxChilds = maxChilds;
                ControlParameters.MaxSlope = maxSlope;
            }
        }

        [Fact]
        public void CleanUpMergesNearVertices()
        {
            int minDistance = ControlParameters.MinDistance;
            ControlParameters.MinDistance = 20;
            try
            {
                var pattern = new StreetPattern(Square(1000));
                // The gap of 3 between (100, 0) and (103, 0) is under MinDistance 20. The two ends
                // therefore merge at their midpoint, (100 + 103) / 2 = 101.5, leaving 3 vertices.
                pattern.AddEdge(new PointD(0, 0), new PointD(100, 0));
                pattern.AddEdge(new PointD(103, 0), new PointD(200, 0));
                pattern.CleanUpSubdiv();
                Assert.Equal(3, pattern.Graph.Vertices.Count);
                Assert.True(pattern.Graph.Contains(new PointD(101.5, 0)));

                // Two vertices joined by a short street merge in one pass of the point cleaner.
                var joined = new StreetPattern(Square(1000));
                joined.AddEdge(new PointD(100, -100), new PointD(100, 0));
                joined.AddEdge(new PointD(100, 0), new PointD(103, 0));
                joined.AddEdge(new PointD(103, 0), new PointD(103, 100));
                // The same three streets go on QGraph for the graph cleaner; Streets reads them as
                // (100, -100)-(100, 0), (100, 0)-(103, 0) and (103, 0)-(103, 100).
                var shortStreet = new StreetPattern(Square(1000)) { QGraph = Streets(100, -100, 100, 0, 100, 0, 103, 0, 103, 0, 103, 100) };
                const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // Both cleaners are private and take no arguments, so they are invoked through
                // reflection with null.
                typeof(StreetPattern).GetMethod("CleanNearPointsToPointsSubdiv", hidden).Invoke(joined, null);
                typeof(StreetPattern).GetMethod("CleanNearPointsToPoints", hidden).Invoke(shortStreet, null);
                Assert.Equal(3, joined.Graph.Vertices.Count);
                // Once its ends merge, the 3-long street disappears, leaving 3 vertices and 2
                // streets.
                Assert.Equal(3, shortStreet.QGraph.VertexCount);
                Assert.Equal(2, shortStreet.QGraph.EdgeCount);

                // Three streets stored towards the junction (100, 0), one towards the end (105, 5) near it.
                var junction = new StreetPattern(Square(1000));
                // The streets are (0, 0)-(100, 0), (100, -100)-(100, 0), (200, 0)-(100, 0) and
                // (105, 100)-(105, 5).
                junction.QGraph = Streets(0, 0, 100, 0, 100, -100, 100, 0, 200, 0, 100, 0, 105, 100, 105, 5);
                junction.CleanUp();
                // (100, 0) and (105, 5) are about 7.07 apart, under 20, and merge at their
                // midpoint (102.5, 2.5), which then joins all 4 streets. The other 4 ends stay,
                // giving 5 vertices.
                Assert.Equal(4, junction.QGraph.EdgeCount);
                Assert.Equal(5, junction.QGraph.VertexCount);
                Assert.Equal(4, junction.QGraph.AdjacentDegree(new Vector2d(102.5, 2.5)));
            }
            finally
            {
                ControlParameters.MinDistance = minDistance;
            }
        }

        [Fact]
        public void IntersectionTestFindsTheCrossedStreet()
        {
            // Two parallel streets from x = 0 to x = 10, at y = 0 and y = 4.
            var graph = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 0), new Vector2d(10, 0)));
            graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 4), new Vector2d(10, 4)));
            var pattern = new StreetPattern(Square(100));

            // The vertical line crosses both streets. The test expects the one at y = 0, which
            // lies 5 from the line's start against 9 for y = 4, with the cut at (5, 0) reported as
            // a split.
            Assert.True(pattern.IntersectionTest(graph, new Line2D(5, -5, 5, 8), out Line2D crossed, out bool split, out Vector2d point));
            Assert.True(split);
            Assert.Equal(new Vector2d(5, 0), point);
            Assert.Equal(new Vector2d(10, 0), crossed.End);

            // A line ending at y = -1 reaches neither street, so the call returns false and
            // crossed is null.
            Assert.False(pattern.IntersectionTest(graph, new Line2D(5, -5, 5, -1), out crossed, out split, out point));
            Assert.Null(crossed);
        }

        /// <summary>
        /// Row i adds the horizontal street from x = j * size to (j + 1) * size at y = i * size,
        /// and the vertical one at x = i * size in the same way. Grid(2, 100) therefore has 3 × 2 +
        /// 3 × 2 = 12 streets on 9 vertices.
        /// </summary>
        static UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> Grid(int cells, double size)
        {
            var graph = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            for (int i = 0; i <= cells; i++)
                for (int j = 0; j < cells; j++)
                {
                    graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(j * size, i * size), new Vector2d((j + 1) * size, i * size)));
                    graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(i * size, j * size), new Vector2d(i * size, (j + 1) * size)));
                }
            return graph;
        }

        [Fact]
        public void TreeGeneratorAndAbsoluteAngleGrowthRebuildTheNetwork()
        {
            var network = Grid(2, 100);
            var tree = new TreeGenerator().TreeFromNetwork(network);
            var grown = new StreetPatternAbsoluteAngle().GrowStreetPattern(tree);
            // Growing from the generated tree must give back the same 12 streets and 9 vertices,
            // and the same total length, 12 × 100 = 1200, within 3 decimals.
            Assert.Equal(network.EdgeCount, grown.EdgeCount);
            Assert.Equal(network.VertexCount, grown.VertexCount);
            Assert.Equal(network.Edges.Sum(e => e.Source.Distance(e.Target)), grown.Edges.Sum(e => e.Source.Distance(e.Target)), 3);

            // A path of 3 streets and a ring of 8, joined through (70, 40) outside the cluster: the ring is the larger tree.
            var joined = Streets(40, 40, 50, 40, 30, 40, 40, 40, 60, 40, 50, 40, 60, 40, 70, 40, 70, 40, 80, 40);
            var ring = new[] { new Vector2d(0, 0), new Vector2d(40, 0), new Vector2d(80, 0), new Vector2d(80, 40), new Vector2d(80, 80), new Vector2d(40, 80), new Vector2d(0, 80), new Vector2d(0, 40) };
            for (int i = 0; i < ring.Length; i++)
                joined.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(ring[i], ring[(i + 1) % ring.Length]));
            // The cluster passed in is every vertex except (70, 40).
            var clusterTree = new TreeGenerator().TreeFromCluster(joined, joined.Vertices.Where(v => v != new Vector2d(70, 40)).ToList());
            Assert.Equal(9, clusterTree.Nodes.Count());
            Assert.Equal(8, new StreetPatternAbsoluteAngle().GrowStreetPattern(clusterTree).EdgeCount);
        }

        [Fact]
        public void JunctionsAndSnapping()
        {
            var crossing = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            crossing.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 0), new Vector2d(10, 0)));
            crossing.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(5, -5), new Vector2d(5, 5)));
            // The two streets cross at (5, 0), which becomes a junction: each street is split
            // there, giving 4 streets that meet at that vertex.
            StreetPatternAbsoluteAngle.AddJunctions(crossing);
            Assert.Equal(4, crossing.EdgeCount);
            Assert.Equal(4, crossing.AdjacentDegree(new Vector2d(5, 0)));

            var near = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            near.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 0), new Vector2d(10, 0)));
            near.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(10.05, 0), new Vector2d(20, 0)));
            // (10, 0) and (10.05, 0) are 0.05 apart and become one vertex, which the two streets
            // then share.
            StreetPatternAbsoluteAngle.Snapping(near);
            Assert.Equal(3, near.VertexCount);
            Assert.Equal(2, near.EdgeCount);

            // (10, 0) takes (10.08, 0); (10.16, 0), 0.16 away from it, stays.
            var three = Streets(10.08, 0, 10.08, 10, 10.16, 0, 20, 0, 10, 0, 0, 0);
            StreetPatternAbsoluteAngle.Snapping(three);
            Assert.Equal(5, three.VertexCount);
            Assert.Equal(3, three.EdgeCount);
            // The street that started at (10.08, 0) now starts at (10, 0), so (10, 0) is the point
            // kept by the merge.
            Assert.True(three.ContainsEdge(new Vector2d(10, 0), new Vector2d(10.08, 10)));
        }
    }
}
