/*
 * Tests the street evaluation. ShortestPath on a small crossing must fill the progress bar and
 * rank the central street first; it runs over the GPU graph from GenerateFWGpuGraph and its
 * inverse from GenerateInverseDoubleGraph. ShortestPathesGrid must normalise its linearly filled
 * arrays into 2 × 3 grids. Both graphs are disposable and are released by the using blocks.
 */
using System.Linq;
using System.Windows.Forms;
using OpenTK;
using QuickGraph;
using Tektosyne.Collections;
using Xunit;
using ZalmeVan.Evaluation;

namespace ZalmeVan.Tests
{
    public class EvaluationTests
    {
        [Fact]
        public void ShortestPathRanksTheCentralStreetsHighest()
        {
            // A crossing at the origin with short arms east, west and north and a long arm south,
            // made of three streets.
            var network = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>();
            Vector2d centre = new Vector2d(0, 0), s1 = new Vector2d(0, -10), s2 = new Vector2d(0, -20), s3 = new Vector2d(0, -30);
            foreach (var end in new[] { new Vector2d(10, 0), new Vector2d(-10, 0), new Vector2d(0, 10), s1 })
                network.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(centre, end));
            network.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(s1, s2));
            network.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(s2, s3));
            var streets = network.Edges.ToList();
            // Street indices follow network.Edges order, and the ends are matched as they were
            // added, so the result arrays index the same streets.
            int central = streets.FindIndex(e => e.Source == centre && e.Target == s1);
            int outer = streets.FindIndex(e => e.Source == s2 && e.Target == s3);

            using (var graph = network.GenerateFWGpuGraph())
            using (var inverse = GraphTools.GenerateInverseDoubleGraph(graph))
            {
                Assert.Equal(7u, graph.NodeCount);
                // Each of the six streets appears as two directed edges.
                Assert.Equal(12u, graph.EdgeCount);
                // The inverse graph has one node per street.
                Assert.Equal(6u, inverse.NodeCount);
                // Four streets meet at the centre, giving 6 pairs, and s1 and s2 each join one
                // pair; linking each pair both ways gives 2 × 8 = 16.
                Assert.Equal(2 * (6 + 1 + 1), (int)inverse.EdgeCount);

                var bar = new ToolStripProgressBar();
                var evaluation = new ShortestPath(network);
                evaluation.Evaluate(bar, graph, inverse);
                Assert.Equal(100, bar.Value);

                // Row 0 holds one value per street.
                float[] integration = evaluation.GetNormCentralityStepsArray()[0];
                float[] choice = evaluation.GetNormChoiceArray()[0];
                Assert.Equal(6, integration.Length);
                Assert.All(integration.Concat(choice), v => Assert.InRange(v, 0f, 1f));
                // The centre–s1 street, between the crossing and the long arm, scores 1 on both
                // measures.
                Assert.Equal(1f, integration[central]);
                Assert.Equal(1f, choice[central]);
                // The far street of the long arm scores 0 for integration.
                Assert.Equal(0f, integration[outer]);
                Assert.True(choice[outer] < choice[central]);
            }
        }

        [Fact]
        public void GridResultsAreNormalisedInShape()
        {
            var grid = new ShortestPathesGrid { Choice = new ArrayEx<float>(2, 3), DistMetric = new ArrayEx<float>(2, 3), DistAngle = new ArrayEx<float>(2, 3) };
            for (int i = 0; i < 6; i++)
            {
                // ArrayEx is filled by linear index; the 2 × 3 results read it row by row, so
                // index 3 becomes [1, 0].
                grid.Choice[i] = 2 + i;
                grid.DistMetric[i] = i;
                grid.DistAngle[i] = 10;
            }
            float[,] choice = grid.GetNormChoiceArray();
            Assert.Equal(new[] { 2, 3 }, new[] { choice.GetLength(0), choice.GetLength(1) });
            Assert.Equal(0f, choice[0, 0]);
            // (5 − 2) / (7 − 2) = 0.6: the fourth choice value against the range 2 to 7.
            Assert.Equal(0.6f, choice[1, 0], 5);
            Assert.Equal(1f, choice[1, 2], 5);

            float[,] metric = grid.GetNormDistMetricArray();
            // Index 1 holds 1 in a range up to 5, which gives 0.2.
            Assert.Equal(0.2f, metric[0, 1], 5);
            Assert.Equal(1f, metric[1, 2], 5);
            // An array of equal values normalises to 1 throughout.
            Assert.All(grid.GetNormDistAngleArray().Cast<float>(), v => Assert.Equal(1f, v, 5));
        }
    }
}
