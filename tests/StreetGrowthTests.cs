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

        static Poly2D Square(double size) =>
            new Poly2D(new[] { new Vector2d(0, 0), new Vector2d(size, 0), new Vector2d(size, size), new Vector2d(0, size) });

        static UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> Cross(double centre, double arm)
        {
            var network = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            var c = new Vector2d(centre, centre);
            foreach (var d in new[] { new Vector2d(1, 0), new Vector2d(0, 1), new Vector2d(-1, 0), new Vector2d(0, -1) })
                network.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(c, c + d * arm));
            return network;
        }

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
            Assert.True(network.EdgeCount > start.EdgeCount + 4);
            Assert.All(network.Vertices, v => Assert.True(outer.ContainsPoint(v), v.ToString()));
            Assert.Equal(0, Crossings(network));
        }
    
        [Fact]
        public void TreesMutateCrossAndClone()
        {
            var border = Square(1000);
            var first = new InstructionTreePisa(3, Cross(500, 100), border);
            var second = new InstructionTreePisa(3, Cross(400, 100), border);

            var before = first.Nodes.Select(n => Tuple.Create(n.Angle, n.Length, n.MaxConnectivity)).ToList();
            for (int i = 0; i < 20; i++)
                first.Mutate();
            Assert.NotEqual(before, first.Nodes.Select(n => Tuple.Create(n.Angle, n.Length, n.MaxConnectivity)).ToList());

            var firstNodes = new HashSet<InstructionNodeAbsolute>(first.Nodes);
            int total = first.Nodes.Count + second.Nodes.Count;
            first.Crossover(second);
            Assert.Equal(total, first.Nodes.Count + second.Nodes.Count);
            Assert.Contains(first.Nodes, n => !firstNodes.Contains(n));
            Assert.Contains(second.Nodes, n => firstNodes.Contains(n));
            foreach (var tree in new[] { first, second })
            {
                Assert.Equal(tree.Nodes.Count, tree.Nodes.Select(n => n.Index).Distinct().Count());
                Assert.All(tree.Nodes.Where(n => n.ParentIndex >= 0), n => Assert.Contains(tree.Nodes, p => p.Index == n.ParentIndex));
            }

            first.FitnessValues.Add(3);
            var copy = (InstructionTreePisa)first.Clone();
            Assert.NotEqual(first.ChromoID, copy.ChromoID);
            Assert.Equal(first.FitnessValues, copy.FitnessValues);
            Assert.Equal(first.Nodes.Select(n => n.Index), copy.Nodes.Select(n => n.Index));
            Assert.DoesNotContain(copy.Nodes, n => first.Nodes.Contains(n));
        }

        [Fact]
        public void StreetPatternGrowsOnTheSubdivision()
        {
            var border = Square(1000);
            var start = Cross(500, 100);
            var tree = new InstructionTreePisa(3, start, border);
            var pattern = new StreetPattern(border);
            var initial = Subdivision.FromLines(start.Edges.Select(e => new LineD(e.Source.ToPointD(), e.Target.ToPointD())).ToArray(), 0);
            pattern.GrowStreetPatternSubdiv(tree, initial);
            int grown = pattern.Graph.ToLines().Length;
            Assert.True(grown > 4);

            for (int i = 0; i < 30; i++)
                pattern.GrowStreetPatternBasic();
            Assert.True(pattern.Graph.ToLines().Length > grown);

            pattern.SubdivisionToQGraph();
            Assert.Equal(pattern.Graph.ToLines().Length, pattern.QGraph.EdgeCount);
            Assert.Equal(0, Crossings(pattern.QGraph));
            Assert.All(pattern.QGraph.Vertices, v => Assert.True(border.ContainsPoint(v)));

            var added = new StreetPattern(border);
            added.AddEdge(new PointD(0, 0), new PointD(100, 0));
            added.AddEdge(new PointD(50, -50), new PointD(50, 50));
            added.AddEdge(new PointD(0, 0), new PointD(0.1, 0.7));
            added.AddEdge(new PointD(1.5, 1.5), new PointD(0.1, 0.7));
            Assert.Equal(3, added.Graph.ToLines().Length);
        }

        [Fact]
        public void CleanUpSubdivMergesNearVertices()
        {
            int minDistance = ControlParameters.MinDistance;
            ControlParameters.MinDistance = 20;
            try
            {
                var pattern = new StreetPattern(Square(1000));
                pattern.AddEdge(new PointD(0, 0), new PointD(100, 0));
                pattern.AddEdge(new PointD(103, 0), new PointD(200, 0));
                pattern.CleanUpSubdiv();
                Assert.Equal(3, pattern.Graph.Vertices.Count);
                Assert.True(pattern.Graph.Contains(new PointD(101.5, 0)));
            }
            finally
            {
                ControlParameters.MinDistance = minDistance;
            }
        }

        [Fact]
        public void IntersectionTestFindsTheCrossedStreet()
        {
            var graph = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 0), new Vector2d(10, 0)));
            graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 4), new Vector2d(10, 4)));
            var pattern = new StreetPattern(Square(100));

            Assert.True(pattern.IntersectionTest(graph, new Line2D(5, -5, 5, 8), out Line2D crossed, out bool split, out Vector2d point));
            Assert.True(split);
            Assert.Equal(new Vector2d(5, 0), point);
            Assert.Equal(new Vector2d(10, 0), crossed.End);

            Assert.False(pattern.IntersectionTest(graph, new Line2D(5, -5, 5, -1), out crossed, out split, out point));
            Assert.Null(crossed);
        }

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
            Assert.Equal(network.EdgeCount, grown.EdgeCount);
            Assert.Equal(network.VertexCount, grown.VertexCount);
            Assert.Equal(network.Edges.Sum(e => e.Source.Distance(e.Target)), grown.Edges.Sum(e => e.Source.Distance(e.Target)), 3);

            var cluster = network.Vertices.Where(v => v.Y <= 100).ToList();
            var clusterTree = new TreeGenerator().TreeFromCluster(network, cluster);
            var clusterStreets = network.Edges.Count(e => cluster.Contains(e.Source) && cluster.Contains(e.Target));
            Assert.Equal(clusterStreets, new StreetPatternAbsoluteAngle().GrowStreetPattern(clusterTree).EdgeCount);
        }

        [Fact]
        public void JunctionsAndSnapping()
        {
            var crossing = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            crossing.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 0), new Vector2d(10, 0)));
            crossing.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(5, -5), new Vector2d(5, 5)));
            StreetPatternAbsoluteAngle.AddJunctions(crossing);
            Assert.Equal(4, crossing.EdgeCount);
            Assert.Equal(4, crossing.AdjacentDegree(new Vector2d(5, 0)));

            var near = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            near.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 0), new Vector2d(10, 0)));
            near.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(10.05, 0), new Vector2d(20, 0)));
            StreetPatternAbsoluteAngle.Snapping(near);
            Assert.Equal(3, near.VertexCount);
            Assert.Equal(2, near.EdgeCount);
        }
    }
}
