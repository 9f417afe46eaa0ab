/*
 * Tests the FW_GPU_NET graph on the chain described above, which Chain builds afresh for each
 * test. Each of the five CPU compute types must give the same shortest paths. The use counts, the
 * thresholded path sums and the counts between given nodes are checked against hand-counted paths.
 * Compute runs before any length or count is read. Graph, NodePosition and NodeBetweenness are
 * disposable, and the tests also dispose them twice.
 */
using System;
using System.Linq;
using FW_GPU_NET;
using Xunit;

namespace ZalmeVan.Tests
{
    /// <summary>
    /// Five nodes in a chain 0→1→2→3→4 of cost 1 each, a detour 0→3 of cost 5 and a way back
    /// 1→0 of cost 1.
    /// </summary>
    public class FwGpuNetTests
    {
        static Graph Chain(out Node[] n, out Edge[] e)
        {
            var graph = new Graph();
            n = Enumerable.Range(0, 5).Select(i => graph.AddNode()).ToArray();
            e = new[]
            {
                graph.AddDirectedEdge(n[0], n[1], 1), graph.AddDirectedEdge(n[1], n[2], 1),
                graph.AddDirectedEdge(n[2], n[3], 1), graph.AddDirectedEdge(n[3], n[4], 1),
                graph.AddDirectedEdge(n[0], n[3], 5), graph.AddDirectedEdge(n[1], n[0], 1),
            };
            return graph;
        }

        [Theory]
        [InlineData(Graph.ComputeType.CPU)]
        [InlineData(Graph.ComputeType.CPU_FLOYD_WARSHALL)]
        [InlineData(Graph.ComputeType.CPU_DIJKSTRA_ORIGINAL)]
        [InlineData(Graph.ComputeType.CPU_DIJKSTRA_PARALLEL)]
        [InlineData(Graph.ComputeType.CPU_DIJKSTRA_BASIC)]
        public void EveryComputeTypeGivesTheShortestPaths(Graph.ComputeType type)
        {
            using (Graph graph = Chain(out Node[] n, out Edge[] e))
            {
                graph.Compute(type);
                // The chain 0→1→2→3 costs 3, which beats the detour of 5.
                Assert.Equal(3f, graph.GetPathLength(n[0], n[3]));
                Assert.Equal(1f, graph.GetPathLength(n[1], n[0]));
                Assert.Equal(3f, graph.GetPathLength(n[1], n[4]));
                // From node 0 the distances 1, 2, 3 and 4 add up to 10.
                Assert.Equal(10f, graph.GetAllPathLength(n[0]));
                // Node 4 has no outgoing edge and node 2 leads only forward, so these pairs are
                // unreachable and report float.MaxValue.
                Assert.Equal(float.MaxValue, graph.GetPathLength(n[4], n[0]));
                Assert.Equal(float.MaxValue, graph.GetPathLength(n[2], n[1]));
            }
        }

        [Fact]
        public void EdgeAndNodeUseCountTheShortestPaths()
        {
            using (Graph graph = Chain(out Node[] n, out Edge[] e))
            {
                graph.Compute(Graph.ComputeType.CPU_DIJKSTRA_PARALLEL);
                graph.ComputeEdgeUsedCounts();
                // Over all shortest paths, 0→1 serves the paths from 0 to 1, 2, 3 and 4, and 1→2
                // and 2→3 serve six each. 3→4 serves the four paths ending at 4, the detour serves
                // none, and 1→0 serves only the path from 1 to 0.
                Assert.Equal(new uint[] { 4, 6, 6, 4, 0, 1 }, e.Select(x => x.DirectedUsedCount).ToArray());
                // UsedCount adds both directions between the two nodes: 4 uses of 0→1 plus 1 of
                // 1→0 make 5, while 3→4 has no reverse edge.
                Assert.Equal(5u, e[0].UsedCount);
                Assert.Equal(4u, e[3].UsedCount);
                // Node counts are paths passing through a node; node 1 lies inside 0→2, 0→3 and
                // 0→4.
                Assert.Equal(new uint[] { 0, 3, 4, 3, 0 }, n.Select(x => x.UsedCount).ToArray());
                // Step sums add the lengths of those paths: node 1 gets 2 + 3 + 4 = 9 and node 2
                // gets 3 + 4 + 2 + 3 = 12.
                Assert.Equal(new uint[] { 0, 9, 12, 9, 0 }, n.Select(x => x.UsedStepSum).ToArray());
            }
        }

        [Fact]
        public void PathLengthsWithinThresholds()
        {
            using (Graph graph = Chain(out Node[] n, out Edge[] e))
            {
                graph.Compute(Graph.ComputeType.CPU_FLOYD_WARSHALL);
                // The distances from 0 are 1, 2, 3 and 4. Up to 2 they sum to 3 and up to 3.5 to
                // 6, so a distance equal to a threshold counts.
                Assert.Equal(new double[] { 3, 6 }, graph.GetAllPathLengthWithChilds(n[0], new[] { 2f, 3.5f }));
                Assert.Equal(10, graph.GetAllPathLengthWithChilds(n[0]));

                var positions = new[] { new NodePosition(n[0], 0, 0), new NodePosition(n[1], 1, 0), new NodePosition(n[2], 2, 0), new NodePosition(n[3], 1, 1), new NodePosition(n[4], 4, 0) };
                Assert.Equal(1, positions[3].GetY());
                // Here the thresholds apply to straight-line distance from (0, 0). Within 1.5 lie
                // node 1 at 1 and node 3 at √2, whose path lengths 1 and 3 sum to 4; within 10 lie
                // all nodes, giving 10.
                Assert.Equal(new double[] { 4, 10 }, graph.GetAllPathLengthWithChilds(n[0], positions, new[] { 1.5f, 10f }));
                foreach (var p in positions) p.Dispose();
                // A second dispose must not throw.
                foreach (var p in positions) p.Dispose();
            }
        }

        [Fact]
        public void UseCountsBetweenGivenNodes()
        {
            using (Graph graph = Chain(out Node[] n, out Edge[] e))
            {
                graph.Compute(Graph.ComputeType.CPU_DIJKSTRA_BASIC);
                var given = new[] { new NodeBetweenness(n[0]), new NodeBetweenness(n[2]), new NodeBetweenness(n[4]) };

                // Among nodes 0, 2 and 4, the only path through node 2 is 0→4, of length 4, which
                // the limit 3 excludes.
                graph.ComputeEdgeUsedCountsWithChilds(given, true, 3f);
                Assert.Equal(0u, given[1].UsedCount);
                // With true, the edge counts stay at zero.
                Assert.All(e, x => Assert.Equal(0u, x.DirectedUsedCount));

                graph.ComputeEdgeUsedCountsWithChilds(given, true);
                Assert.Equal(1u, given[1].UsedCount);
                // The path 0→4 passes node 2 once and is 4 steps long.
                Assert.Equal(4u, given[1].UsedStepSum);
                Assert.Equal(0u, given[0].UsedCount);
                Assert.All(e, x => Assert.Equal(0u, x.DirectedUsedCount));

                graph.ComputeEdgeUsedCountsWithChilds(given, false);
                Assert.Equal(2u, given[1].UsedCount);
                // The paths 0→2, 0→4 and 2→4 use each chain edge twice: 0→1 and 1→2 by the first
                // two, and 2→3 and 3→4 by the last two.
                Assert.Equal(new uint[] { 2, 2, 2, 2, 0, 0 }, e.Select(x => x.DirectedUsedCount).ToArray());
                foreach (var b in given) b.Dispose();
                foreach (var b in given) b.Dispose();
            }
        }

        [Fact]
        public void ClearAndDisposeLeaveNoEdgeBehind()
        {
            Graph graph = Chain(out Node[] n, out Edge[] e);
            // The finalizer of a node that still holds edges leaves it as it is.
            typeof(Node).GetMethod("Finalize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(n[1], null);
            Assert.Equal(2, n[1].OutgoingEdges.Length);
            // ClearGraph empties the graph and detaches every node's edge lists, and the graph can
            // then be reused, as below.
            graph.ClearGraph();
            Assert.Equal(0u, graph.NodeCount);
            Assert.Equal(0u, graph.EdgeCount);
            Assert.All(n, x => Assert.Empty(x.OutgoingEdges.Concat(x.IncomingEdges)));

            Node a = graph.AddNode(), b = graph.AddNode();
            graph.AddDirectedEdge(a, b, 2);
            graph.Compute(Graph.ComputeType.CPU);
            Assert.Equal(2f, graph.GetPathLength(a, b));
            graph.Dispose();
            // A second Dispose must not throw, and afterwards the nodes hold no edges.
            graph.Dispose();
            Assert.Empty(a.OutgoingEdges);
            Assert.Empty(b.IncomingEdges);
        }
    }
}
