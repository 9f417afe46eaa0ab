/*
 * Tests the clustering algorithms on TwoNeighbourhoods, two 3 × 3 grids joined by one long street.
 * Each method asked for two clusters must return the two grids, as AssertTwoNeighbourhoods checks.
 * The hierarchical test also compares the Floyd–Warshall and Dijkstra distance tables, and uses a
 * path of small clumps to check that the averaging strategies keep the clump at x = 10 alone. The
 * other tests cover unreachable pairs, k-means progress reports and single-linkage cluster counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using QuickGraph;
using Xunit;
using ZalmeVan.Optimization;

namespace ZalmeVan.Tests
{
    /// <summary>Two 3 × 3 street grids, 10 apart, joined by one street 200 long.</summary>
    public class ClusteringTests
    {
        internal static UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> TwoNeighbourhoods()
        {
            // false forbids parallel edges in the QuickGraph graph.
            var graph = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            foreach (double x0 in new[] { 0.0, 220.0 })
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 2; j++)
                    {
                        // For row or column i, j picks one of its two 10-long segments, so each
                        // grid gets 6 horizontal and 6 vertical streets between 9 vertices.
                        graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(x0 + j * 10, i * 10), new Vector2d(x0 + j * 10 + 10, i * 10)));
                        graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(x0 + i * 10, j * 10), new Vector2d(x0 + i * 10, j * 10 + 10)));
                    }
            // AddEdge, unlike AddVerticesAndEdge, needs both ends to exist already; (20, 10) and
            // (220, 10) are the middle vertices of the facing grid sides, 200 apart.
            graph.AddEdge(new UndirectedEdge<Vector2d>(new Vector2d(20, 10), new Vector2d(220, 10)));
            return graph;
        }

        static void AssertTwoNeighbourhoods(IEnumerable<IEnumerable<Vector2d>> clusters)
        {
            var groups = clusters.Select(c => c.ToList()).ToList();
            Assert.Equal(2, groups.Count);
            Assert.All(groups, g => Assert.Equal(9, g.Count));
            // x = 100 falls inside the joining street, so a group lying wholly on one side is one
            // whole grid.
            Assert.All(groups, g => Assert.True(g.All(v => v.X < 100) || g.All(v => v.X > 100)));
        }

        class Reports : IProgress<int>
        {
            public readonly List<int> Values = new List<int>();
            /// <summary>
            /// Report locks the list, so values reported from several threads at once are each
            /// added.
            /// </summary>
            public void Report(int value) { lock (Values) Values.Add(value); }
        }

        [Fact]
        public void HierarchicalClusteringFindsTheNeighbourhoods()
        {
            var graph = TwoNeighbourhoods();
            var nodes = graph.Vertices.ToArray();
            var clustering = new HierarchicalCluster();
            var floyd = clustering.FloydWarshall(graph, nodes);
            var dijkstra = clustering.AllPairsDijkstra(graph, nodes);
            for (int i = 0; i < nodes.Length; i++)
                for (int j = 0; j <= i; j++)
                    Assert.Equal(floyd[i][j], dijkstra[i][j], 3);
            int a = Array.IndexOf(nodes, new Vector2d(0, 0)), b = Array.IndexOf(nodes, new Vector2d(240, 20));
            // From (0, 0) to (20, 10) is 30 along the grid, then 200 across and 30 more to (240,
            // 20); the larger index picks the row.
            Assert.Equal(30 + 200 + 30, floyd[Math.Max(a, b)][Math.Min(a, b)], 3);

            AssertTwoNeighbourhoods(clustering.FindClustersUpgma(graph).Clusters(2));
            foreach (var strategy in new[] { HierarchicalCluster.Strategy.FastUPGMA, HierarchicalCluster.Strategy.WPGMA, HierarchicalCluster.Strategy.SingleLinkage })
                AssertTwoNeighbourhoods(clustering.FindClusters(graph, strategy).Clusters(2));

            // Clumps on a path at x = -12, -4, 0 and 10: after -4 and 0, the clump at -12 (average 10) joins before 10 (average 12).
            var path = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            // NaN marks that no clump has been laid yet, so the first clump gets no joining edge.
            Vector2d previous = new Vector2d(double.NaN, 0);
            foreach (double x in new[] { 10.0, 0, -4, -12 })
            {
                var clump = new[] { new Vector2d(x, 0), new Vector2d(x + 0.1, 0), new Vector2d(x + 0.1, 0.1), new Vector2d(x, 0.1) };
                for (int i = 0; i < 4; i++)
                    path.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(clump[i], clump[(i + 1) % 4]));
                if (!double.IsNaN(previous.X))
                    path.AddEdge(new UndirectedEdge<Vector2d>(previous, clump[0]));
                // Each next clump is joined from (x + 0.1, 0), which gives links of 10.1 from 10
                // to 0, 4.1 from 0 to −4 and 8.1 from −4 to −12.
                previous = clump[1];
            }
            foreach (var strategy in new[] { HierarchicalCluster.Strategy.FastUPGMA, HierarchicalCluster.Strategy.WPGMA })
                Assert.Contains(clustering.FindClusters(path, strategy).Clusters(2), c => c.Count() == 4 && c.All(v => v.X >= 10));
        }

        [Fact]
        public void UnreachableVerticesAreFarthest()
        {
            var graph = TwoNeighbourhoods();
            // The only edge longer than 100 is the joining street, and removing it disconnects the
            // grids.
            graph.RemoveEdge(graph.Edges.Single(e => (e.Target - e.Source).Length > 100));
            var nodes = graph.Vertices.ToArray();
            var distances = new HierarchicalCluster().AllPairsDijkstra(graph, nodes);
            int a = Array.IndexOf(nodes, new Vector2d(0, 0)), b = Array.IndexOf(nodes, new Vector2d(240, 20));
            // An unreachable pair gets float positive infinity, not a large finite distance.
            Assert.True(float.IsPositiveInfinity(distances[Math.Max(a, b)][Math.Min(a, b)]));
        }

        [Fact]
        public void KMeansFindsTheNeighbourhoodsAndReportsWithinRange()
        {
            var reports = new Reports();
            // The last argument receives the progress reports.
            var clusters = new KMeansCluster().FindClusters(TwoNeighbourhoods(), new KMeansCluster.Parameters(10, 20, 2, 2, reports));
            AssertTwoNeighbourhoods(clusters);
            Assert.NotEmpty(reports.Values);
            // Every reported value lies from 0 to 100.
            Assert.All(reports.Values, v => Assert.InRange(v, 0, 100));
        }

        [Fact]
        public void SingleLinkageGivesTheRequestedClusterCount()
        {
            var output = new SingleLinkageCluster().FindClusters(TwoNeighbourhoods());
            AssertTwoNeighbourhoods(output.Clusters(2, false));
            var five = output.Clusters(5, false).ToList();
            Assert.Equal(5, five.Count);
            Assert.Equal(18, five.Sum(c => c.Count()));
        }
    }
}
