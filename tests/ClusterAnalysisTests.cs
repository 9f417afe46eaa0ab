/*
 * Checks the cluster analysis on the two-grid street network of ClusteringTests, with one dead end
 * added at (0, 0). BlockAnalysis must drop only the dead end and find the grid cells.
 * ClusterAnalysisExporter must measure each cluster and write it as a JSON feature with a
 * LineString geometry. FeatureClustering must return disjoint clusters, each connected by its own
 * streets. Network builds a fresh graph for each test, and Clusters splits its vertices at x =
 * 100, so the first cluster holds ten vertices and the second nine.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using OpenTK;
using QuickGraph;
using Xunit;
using ZalmeVan.Optimization.ClusterAnalysis;
using Fields = ZalmeVan.Optimization.ClusterAnalysis.ClusterAnalysisExporter.Fields;

namespace ZalmeVan.Tests
{
    /// <summary>
    /// The two 3 × 3 grids of ClusteringTests, with a dead-end street west of (0, 0); the
    /// clusters are the two grids, the dead end's vertex in the first.
    /// </summary>
    public class ClusterAnalysisTests
    {
        static readonly Vector2d DeadEnd = new Vector2d(-10, 0);

        static UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> Network()
        {
            var graph = ClusteringTests.TwoNeighbourhoods();
            // AddVerticesAndEdge adds (-10, 0) as a new vertex, while (0, 0) is already a corner
            // of the first grid, so the dead end hangs off that corner with degree 1.
            graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(DeadEnd, new Vector2d(0, 0)));
            return graph;
        }

        /// <summary>
        /// x = 100 lies inside the 200-long joining street, so each grid becomes one cluster and
        /// the dead end's vertex falls into the first.
        /// </summary>
        static Vector2d[][] Clusters(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph) => new[]
        {
            graph.Vertices.Where(v => v.X < 100).ToArray(),
            graph.Vertices.Where(v => v.X > 100).ToArray()
        };

        [Fact]
        public void BlocksAreTheGridCellsWithoutDeadEnds()
        {
            var graph = Network();
            var analysis = new BlockAnalysis();
            var ignored = analysis.GetIgnoreEdges(graph);
            // Only the dead end is ignored; the joining street, though it lies on no cycle either,
            // is kept.
            Assert.Single(ignored);
            Assert.Contains(DeadEnd, new[] { ignored.Single().Source, ignored.Single().Target });

            var blocks = analysis.GetBlocks(graph.Edges.Where(e => !ignored.Contains(e)));
            // Eight blocks are expected, the four 10 × 10 cells of each grid, and each should
            // measure 64 rather than the cell's 100.
            Assert.Equal(8, blocks.Count);
            Assert.All(blocks, b => Assert.Equal(64, b.Area, 6));
        }

        [Fact]
        public void ExporterMeasuresEachCluster()
        {
            var graph = Network();
            var exporter = new ClusterAnalysisExporter(graph, Clusters(graph));
            var data = exporter.GetAnalysisData(ClusterAnalysisExporter.FieldsWithoutCentrality);
            Assert.Equal(2, data.Length);

            var first = data[0];
            // 500 matches the convex hull of the ten vertices: the 20 × 20 grid plus the triangle
            // (-10, 0), (0, 0), (0, 20), which is 10 × 20 / 2 = 100.
            Assert.Equal(500, first[Fields.Area], 6);
            // The twelve 10-long grid streets plus the 10-long dead end make 130; the 200-long
            // joining street is not counted.
            Assert.Equal(130, first[Fields.TotalLength], 6);
            Assert.Equal(10, first[Fields.StreetLengthMean], 6);
            Assert.Equal(10, first[Fields.StreetLengthMedian], 6);
            // Grid degrees add up to 4 × 2 + 4 × 3 + 4 = 24. The dead end adds 1 at (0, 0) and 1
            // at its own vertex, and the joining street adds 1 at (20, 10), giving 27 over ten
            // vertices.
            Assert.Equal(2.7, first[Fields.VertexConnectionCountMean], 6);
            Assert.Equal(90, first[Fields.StreetAngleMin], 6);
            Assert.Equal(270, first[Fields.StreetAngleMax], 6);
            Assert.Equal(4, first[Fields.BlockCount]);
            Assert.Equal(64, first[Fields.BlockAreaMean], 6);
            // 32π is the area of the circle through the corners of an 8 × 8 block, whose radius is
            // √32; the check holds to four places.
            Assert.Equal(64 / (32 * Math.PI), first[Fields.BlockRelativeAreaMax], 4);

            var second = data[1];
            Assert.Equal(400, second[Fields.Area], 6);
            Assert.Equal(120, second[Fields.TotalLength], 6);
            // Around each of the nine vertices the angles add up to 360, or 3240 in all. They are
            // spread over 25 angles: two at each of four corners, three at each of three side
            // vertices, four at the centre and four at (220, 10), where the joining street
            // arrives.
            Assert.Equal(3240.0 / 25, second[Fields.StreetAngleMean], 6);
            // FieldsWithoutCentrality leaves the integration and choice keys out of the dictionary
            // altogether.
            Assert.False(second.ContainsKey(Fields.IntegrationMean));

            // Streets of 0.2 and 0.8 fall into fractions 0.6 apart.
            var small = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            small.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0, 0), new Vector2d(0.2, 0)));
            small.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0.2, 0), new Vector2d(0.2, 0.8)));
            var smallExporter = new ClusterAnalysisExporter(small, new[] { small.Vertices.ToArray() });
            // The lengths 0.2 and 0.8 have mean 0.5 and deviations of ±0.3, so the sigma is their
            // population standard deviation; GetAnalysisData(0, field) asks for one field of
            // cluster 0.
            Assert.Equal(0.3, smallExporter.GetAnalysisData(0, Fields.StreetLengthSigma)[Fields.StreetLengthSigma], 6);

            var all = exporter.GetAnalysisData(ClusterAnalysisExporter.FieldsAll);
            foreach (var field in new[] { Fields.IntegrationMin, Fields.IntegrationMax, Fields.IntegrationMean, Fields.ChoiceMin, Fields.ChoiceMax, Fields.ChoiceMean })
                Assert.All(all, d => Assert.InRange(d[field], 0, 1));
            // ChoiceMax above ChoiceMin shows the first cluster's streets do not all carry the
            // same choice value.
            Assert.True(all[0][Fields.ChoiceMax] > all[0][Fields.ChoiceMin]);
        }

        [Fact]
        public void ExportWritesOneFeaturePerCluster()
        {
            var graph = Network();
            var clusters = Clusters(graph);
            var exporter = new ClusterAnalysisExporter(graph, clusters);
            string file = Path.GetTempFileName();
            try
            {
                // Export takes no field list; the property names checked below show it writes
                // FieldsWithoutCentrality, in that order.
                Assert.True(exporter.Export(file));
                var features = JArray.Parse(File.ReadAllText(file));
                Assert.Equal(2, features.Count);
                var feature = features[1];
                Assert.Equal("Feature", (string)feature["type"]);
                Assert.Equal("LineString", (string)feature["geometry"]["type"]);
                var coordinates = feature["geometry"]["coordinates"].Select(c => new Vector2d((double)c[0], (double)c[1])).ToList();
                // The coordinates are exactly the cluster's vertices in the order Clusters gave
                // them, with no closing repeat of the first.
                Assert.Equal(clusters[1], coordinates);
                Assert.Equal(ClusterAnalysisExporter.FieldsWithoutCentrality.Select(f => f.ToString()), ((JObject)feature["properties"]).Properties().Select(p => p.Name));
                Assert.Equal(400, (double)feature["properties"]["Area"], 6);
            }
            finally
            {
                // Deleting in finally removes the temporary file even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void FeatureClustersAreConnectedAndLargeEnough()
        {
            var graph = Network();
            var clusters = new FeatureClustering().FindClusters(graph, 3, 4).Select(c => c.ToList()).ToList();
            // CalculateFeatures is private and static, so it is reached by reflection with the
            // graph and all its vertices; the test only needs some row with a positive third
            // entry.
            var features = (double[][])typeof(FeatureClustering).GetMethod("CalculateFeatures", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { graph, graph.Vertices.ToArray() });
            Assert.Contains(features, f => f[2] > 0);
            Assert.NotEmpty(clusters);
            // Equal sums and distinct counts mean no vertex appears in two clusters.
            Assert.Equal(clusters.Sum(c => c.Count), clusters.SelectMany(c => c).Distinct().Count());
            foreach (var cluster in clusters)
            {
                Assert.True(cluster.Count >= 4);
                // A breadth-first search from the cluster's first vertex steps only onto vertices
                // of the same cluster; reaching every one shows the cluster is connected through
                // its own streets.
                var reached = new System.Collections.Generic.HashSet<Vector2d> { cluster[0] };
                var queue = new System.Collections.Generic.Queue<Vector2d>(reached);
                while (queue.Count > 0)
                    foreach (var e in graph.AdjacentEdges(queue.Dequeue()))
                        foreach (var v in new[] { e.Source, e.Target })
                            if (cluster.Contains(v) && reached.Add(v))
                                queue.Enqueue(v);
                Assert.Equal(cluster.Count, reached.Count);
            }
        }
    }
}
