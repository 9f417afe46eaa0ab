using System;
using System.Linq;
using System.Windows.Forms;
using FW_GPU_NET;
using OpenTK;
using QuickGraph;
using Tektosyne;
using Tektosyne.Collections;
using ZalmeVan.Geometry;

namespace ZalmeVan.Evaluation
{
    /// <summary>
    /// Integration and choice of the streets of a network, from the shortest paths on its graph
    /// (GraphTools.GenerateFWGpuGraph) and on its inverse graph (GraphTools.GenerateInverseDoubleGraph).
    /// </summary>
    [Serializable]
    public class ShortestPath
    {
        private readonly int streetCount;
        private float[] centralitySteps;
        private float[] choice;

        public ShortestPath(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> network)
        {
            streetCount = network.EdgeCount;
        }

        /// <summary>
        /// Computes the shortest paths on both graphs: choice counts the metric shortest paths
        /// along each street, integration is the inverse of a street's mean depth in steps to all
        /// streets it reaches. Reports its progress to the bar, from 0 to 100.
        /// </summary>
        public void Evaluate(ToolStripProgressBar progressBar, Graph graph, Graph inverseGraph)
        {
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Value = 0;

            graph.Compute(Graph.ComputeType.CPU_DIJKSTRA_PARALLEL);
            graph.ComputeEdgeUsedCounts();
            Edge[] edges = graph.Edges;
            choice = new float[streetCount];
            for (int k = 0; k < streetCount && 2 * k < edges.Length; k++)
                choice[k] = edges[2 * k].UsedCount;
            progressBar.Value = 50;

            inverseGraph.Compute(Graph.ComputeType.CPU_DIJKSTRA_PARALLEL);
            Node[] streets = inverseGraph.Nodes;
            centralitySteps = new float[streetCount];
            for (int k = 0; k < streetCount && k < streets.Length; k++)
            {
                double depth = 0;
                int reached = 0;
                foreach (Node other in streets)
                {
                    float steps = inverseGraph.GetPathLength(streets[k], other);
                    if (other != streets[k] && steps != float.MaxValue)
                    {
                        depth += steps;
                        reached++;
                    }
                }
                centralitySteps[k] = depth == 0 ? 0f : (float)(reached / depth);
            }
            progressBar.Value = 100;
        }

        /// <summary>Integration in steps, one row for the whole network, one value per street in [0, 1].</summary>
        public float[][] GetNormCentralityStepsArray()
        {
            return new[] { Normalized(centralitySteps) };
        }

        /// <summary>Choice, one row for the whole network, one value per street in [0, 1].</summary>
        public float[][] GetNormChoiceArray()
        {
            return new[] { Normalized(choice) };
        }

        private static float[] Normalized(float[] raw)
        {
            if (raw.Length == 0)
                return raw;
            var values = new ArrayEx<float>(raw.Length);
            for (int i = 0; i < raw.Length; i++)
                values[i] = raw[i];
            ZalmeVan.Geometry.Tools.CutMinValue(values, Fortran.Min(values.ToArray()));
            ZalmeVan.Geometry.Tools.Normalize(values);
            ZalmeVan.Geometry.Tools.IntervalExtension(values, Fortran.Max(values.ToArray()));
            return values.ToArray();
        }
    }
}
