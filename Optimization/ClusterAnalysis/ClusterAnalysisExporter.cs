/*
 * Computes per-cluster statistics for a street graph (convex-hull area, street lengths, angles
 * between streets, city blocks, integration and choice) and writes them out as JSON features or
 * returns them as dictionaries. The constructor snapshots the clusters and fills one dictionary
 * per cluster that maps each Fields value to a Lazy<double>. Each lazy reads from a shared
 * per-cluster analysis that is also lazy, so one analysis runs once and feeds several fields.
 * Integration and choice come from a single shortest-path evaluation over the whole graph, shared
 * by all clusters. Nothing is computed until Export, GetAnalysisData or the indexer forces the
 * requested fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;
using FW_GPU_NET;
using ZalmeVan.Geometry;
using ZalmeVan.Evaluation;
using QuickGraph;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json.Linq;
using OpenTK;
using System.IO;
using System.Windows.Forms;
using Tektosyne.Geometry;

namespace ZalmeVan.Optimization.ClusterAnalysis
{
    public class ClusterAnalysisExporter
    {
        #region Fields

        /// <summary>
        /// Every Fields value in declaration order, including the integration and choice fields.
        /// </summary>
        public static readonly IReadOnlyList<Fields> FieldsAll = 
            Enum.GetValues(typeof(Fields)).Cast<Fields>().ToList().AsReadOnly();

        /// <summary>
        /// Default field set for Export and GetAnalysisData. It leaves out the Integration and
        /// Choice fields, which would trigger the shortest-path evaluation of the whole graph.
        /// </summary>
        public static readonly IReadOnlyList<Fields> FieldsWithoutCentrality = new List<Fields>()
        {
            Fields.Area, Fields.TotalLength, Fields.Density,
            Fields.StreetLengthMin, Fields.StreetLengthMax, Fields.StreetLengthMean, 
            Fields.StreetLengthMedian, Fields.StreetLengthSigma,
            Fields.VertexConnectionCountMean,
            Fields.StreetAngleMin, Fields.StreetAngleMax, Fields.StreetAngleMean, Fields.StreetAngleSigma,
            Fields.BlockCount, Fields.BlockAreaMin, Fields.BlockAreaMax, Fields.BlockAreaMean,
            Fields.BlockRelativeAreaMin, Fields.BlockRelativeAreaMax, Fields.BlockRelativeAreaMean
        }.AsReadOnly();

        /// <summary>
        /// A cluster with fewer filtered edges than this gets an empty block list, so
        /// BlockAnalysis.GetBlocks is not called for it.
        /// </summary>
        const int MinLineCount = 3;

        readonly UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph;
        readonly Vector2d[][] clusters;
        /// <summary>
        /// One dictionary per cluster, at the same index as clusters. SetupChunkProperties fills
        /// every Fields value, so lookups by any enum value succeed.
        /// </summary>
        readonly Dictionary<Fields, Lazy<double>>[] chunkProperties;

        /// <summary>
        /// Membership sets are built on first use and shared by edge filtering, street length and
        /// the centrality lookups.
        /// </summary>
        readonly Lazy<HashSet<Vector2d>>[] clusterHashSets;
        readonly Lazy<IEnumerable<UndirectedEdge<Vector2d>>>[] filteredEdges;
        /// <summary>
        /// A single lazy covering all clusters. Its array holds one tuple per cluster index:
        /// integration first, then choice.
        /// </summary>
        readonly Lazy<Tuple<MinMaxSum<double>, MinMaxSum<double>>[]> integrationAndChoice;
        readonly Lazy<List<Poly2D>>[] blocks;

        /// <summary>
        /// Read-only wrappers around the same dictionaries, so callers force the same cached
        /// lazies.
        /// </summary>
        public IReadOnlyDictionary<Fields, Lazy<double>>[] ChunkProperties { get; }
        /// <summary>
        /// Forces the field's lazy value, which may start that field's analysis; an out-of-range
        /// chunkIndex throws.
        /// </summary>
        public double this[int chunkIndex, Fields field] => chunkProperties[chunkIndex][field].Value;

        public int ClusterCount
        {
            get { return clusters.Length; }
        }

        #endregion

        public ClusterAnalysisExporter(
            UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, 
            IEnumerable<IEnumerable<Vector2d>> clusters)
        {
            this.graph = graph;
            // Each cluster is copied into an array, so later lazies enumerate a fixed snapshot
            // instead of re-running the caller's enumerables.
            this.clusters = clusters.Select(c => c.ToArray()).ToArray();

            chunkProperties = this.clusters.Select(c => new Dictionary<Fields, Lazy<double>>()).ToArray();
            ChunkProperties = chunkProperties.Select(c => new ReadOnlyDictionary<Fields, Lazy<double>>(c)).ToArray();

            clusterHashSets = this.clusters.Select(c => new Lazy<HashSet<Vector2d>>(() => new HashSet<Vector2d>(c)))
                .ToArray();
            // These lambdas read clusterHashSets and filteredEdges only when evaluated, so
            // building the arrays in this order is enough.
            filteredEdges = this.clusters.Select((c, index) => FilteredEdgesLazy(index)).ToArray();
            blocks = this.clusters.Select((c, index) => GetBlocksLazy(index)).ToArray();
            integrationAndChoice = new Lazy<Tuple<MinMaxSum<double>, MinMaxSum<double>>[]>(() => GetIntegrationAndChoice().ToArray());

            // Runs last, after every per-cluster array exists, because the property lambdas
            // capture them.
            for (int i = 0; i < ClusterCount; i++)
                SetupChunkProperties(i);
        }

        void SetupChunkProperties(int clusterIndex)
        {
            var cluster = clusters[clusterIndex];
            var properties = chunkProperties[clusterIndex];

            properties[Fields.Area] = new Lazy<double>(() => GetPolygonArea(cluster));
            // Area divided by total street length, for example 10000 / 500 = 20. TotalLength is
            // assigned below, which works because the dictionary is read only when Density is
            // forced.
            properties[Fields.Density] = new Lazy<double>(() => properties[Fields.Area].Value / properties[Fields.TotalLength].Value);

            // One StreetLengthAnalysis per cluster is shared by the six street-length entries and
            // computed once.
            var streetLength = StreetLengthAnalysisLazy(clusterIndex);
            properties[Fields.TotalLength] = new Lazy<double>(() => streetLength.Value.Total);
            properties[Fields.StreetLengthMin] = new Lazy<double>(() => streetLength.Value.MinMaxSum.Min);
            properties[Fields.StreetLengthMax] = new Lazy<double>(() => streetLength.Value.MinMaxSum.Max);
            properties[Fields.StreetLengthMean] = new Lazy<double>(
                () => streetLength.Value.MinMaxSum.Sum / streetLength.Value.MinMaxSum.Count);
            properties[Fields.StreetLengthMedian] = new Lazy<double>(() => streetLength.Value.Median);
            // Holds the output of GetVariance, which is a binned standard deviation rather than a
            // variance.
            properties[Fields.StreetLengthSigma] = new Lazy<double>(() => streetLength.Value.Variance);
            properties[Fields.VertexConnectionCountMean] = new Lazy<double>(() =>
            {
                // AdjacentDegree counts every edge at the vertex in the whole graph, including
                // edges that leave the cluster. An empty cluster gives 0.0 / 0 = NaN.
                var seq = cluster.Select(v => graph.AdjacentDegree(v));
                return (double)seq.Sum() / seq.Count();
            });
            var streetAngle = AngleAnalysisLazy(clusterIndex);
            properties[Fields.StreetAngleMin] = new Lazy<double>(() => streetAngle.Value.Item1.Min);
            properties[Fields.StreetAngleMax] = new Lazy<double>(() => streetAngle.Value.Item1.Max);
            properties[Fields.StreetAngleMean] = new Lazy<double>(
                () => streetAngle.Value.Item1.Sum / streetAngle.Value.Item1.Count);
            properties[Fields.StreetAngleSigma] = new Lazy<double>(() => streetAngle.Value.Item2);

            var block = BlockAnalysisLazy(clusterIndex);
            properties[Fields.BlockCount] = new Lazy<double>(() => block.Value.BlockArea.Count);
            properties[Fields.BlockAreaMin] = new Lazy<double>(() => block.Value.BlockArea.Min);
            properties[Fields.BlockAreaMax] = new Lazy<double>(() => block.Value.BlockArea.Max);
            properties[Fields.BlockAreaMean] = new Lazy<double>(() => block.Value.BlockArea.Sum / block.Value.BlockArea.Count);
            properties[Fields.BlockRelativeAreaMin] = new Lazy<double>(() => block.Value.BlockRelativeArea.Min);
            properties[Fields.BlockRelativeAreaMax] = new Lazy<double>(() => block.Value.BlockRelativeArea.Max);
            properties[Fields.BlockRelativeAreaMean] = new Lazy<double>(() =>
                block.Value.BlockRelativeArea.Sum / block.Value.BlockRelativeArea.Count);

            // Forcing any integration or choice field evaluates the whole graph for all clusters
            // at once.
            properties[Fields.IntegrationMin] = new Lazy<double>(() => integrationAndChoice.Value[clusterIndex].Item1.Min);
            properties[Fields.IntegrationMax] = new Lazy<double>(() => integrationAndChoice.Value[clusterIndex].Item1.Max);
            properties[Fields.IntegrationMean] = new Lazy<double>(() =>
                integrationAndChoice.Value[clusterIndex].Item1.Sum / integrationAndChoice.Value[clusterIndex].Item1.Count);
            properties[Fields.ChoiceMin] = new Lazy<double>(() => integrationAndChoice.Value[clusterIndex].Item2.Min);
            properties[Fields.ChoiceMax] = new Lazy<double>(() => integrationAndChoice.Value[clusterIndex].Item2.Max);
            properties[Fields.ChoiceMean] = new Lazy<double>(() =>
                integrationAndChoice.Value[clusterIndex].Item2.Sum / integrationAndChoice.Value[clusterIndex].Item2.Count);
        }
        
        #region Lazy

        Lazy<IEnumerable<UndirectedEdge<Vector2d>>> FilteredEdgesLazy(int clusterIndex)
        {
            return new Lazy<IEnumerable<UndirectedEdge<Vector2d>>>(() =>
            {
                var cluster = clusterHashSets[clusterIndex].Value;
                // The Where below is deferred, so the lazy caches a query rather than a list, and
                // each enumeration rescans graph.Edges.
                var skipEdges = new BlockAnalysis().GetIgnoreEdges(graph, cluster);
                return graph.Edges.Where(e => !skipEdges.Contains(e) && cluster.Contains(e.Source) && cluster.Contains(e.Target));
            });
        }

        Lazy<StreetLengthAnalysis> StreetLengthAnalysisLazy(int clusterIndex)
        {
            return new Lazy<StreetLengthAnalysis>(() =>
            {
                // Uses every edge with both ends in the cluster, without the GetIgnoreEdges
                // filtering that blocks use.
                var len = GetClusterStreetLength(graph, clusterHashSets[clusterIndex].Value);
                var analysis = new StreetLengthAnalysis();
                analysis.Total = len.Sum();
                analysis.MinMaxSum = len.MinMaxSum();
                var data = len.ToArray();
                Array.Sort(data);
                // For sorted [1,2,3] the median is 2. For [1,2,3,4] it is 0.5 * (3 + 2) = 2.5.
                // With no edges it is NaN.
                if (data.Length == 0) analysis.Median = double.NaN;
                else if (data.Length % 2 != 0) analysis.Median = data[data.Length / 2];
                else analysis.Median = 0.5 * (data[data.Length / 2] + data[data.Length / 2 - 1]);
                analysis.Variance = GetVariance(len);

                return analysis;
            });
        }

        Lazy<Tuple<MinMaxSum<double>, double>> AngleAnalysisLazy(int clusterIndex)
        {
            return new Lazy<Tuple<MinMaxSum<double>, double>>(() =>
            {
                // Each adjacent edge is turned so its Source is p, so every direction vector
                // points away from the vertex.
                var anglesPerVertex = clusters[clusterIndex].Select(p => graph.AdjacentEdges(p).Select(e => e.Source == p ? e : new UndirectedEdge<Vector2d>(e.Target, e.Source)))
                    .Select(l =>
                    {
                        // A vertex with fewer than two incident edges adds no angles.
                        if (l.Count() < 2)
                            return new List<double>();
                        var compareEdge = l.First();
                        // Angles of the remaining edges are measured against the first edge and
                        // sorted ascending.
                        var list = l.Skip(1).Select(e => GeoAlgorithms2D.AngleBetweenD(
                            compareEdge.Target - compareEdge.Source, e.Target - e.Source)).OrderBy(e => e).ToList();

                        //see http://math.stackexchange.com/a/1316397
                        var last = 360 - list.Last();
                        // Turns the sorted angles into the gaps between neighbouring edges, and
                        // the final gap closes the full turn. Example: 90 and 180 give last = 180;
                        // the loop turns [90,180] into [90,90], and adding last gives [90,90,180],
                        // which sums to 360. The loop runs backwards so each subtraction uses a
                        // value not yet changed.
                        for (int i = list.Count - 1; i > 0; i--)
                            list[i] -= list[i - 1];
                        list.Add(last);
                        return list;
                    });

                // anglesPerVertex is deferred and is enumerated twice, so the angles are computed
                // twice.
                return Tuple.Create(GetMinMaxSumAngle(anglesPerVertex), GetVariance(anglesPerVertex.SelectMany(a => a)));
            });
        }

        Lazy<List<Poly2D>> GetBlocksLazy(int clusterIndex)
        {
            return new Lazy<List<Poly2D>>(() =>
            {
                var edges = filteredEdges[clusterIndex].Value;
                // Count() enumerates the deferred filtered-edge query, and GetBlocks enumerates it
                // again.
                if (edges.Count() < MinLineCount)
                    return new List<Poly2D>();

                return new BlockAnalysis().GetBlocks(edges);
            });
        }

        Lazy<BlockAreaAnalysis> BlockAnalysisLazy(int clusterIndex)
        {
            return new Lazy<BlockAreaAnalysis>(() => GetMinMaxSumBlocks(clusterIndex));
        }
        #endregion

        #region Exporter

        /// <summary>
        /// Export analysis data to a json file.
        /// </summary>
        /// <param name="filename">File to write to</param>
        /// <param name="clusterIndex">Export specified cluster only</param>
        /// <param name="exportFields">Which fields to export, default all fields without centrality</param>
        public bool Export(string filename, int? clusterIndex = null, IEnumerable<Fields> exportFields = null)
        {
            if (exportFields == null)
                exportFields = FieldsWithoutCentrality;

            var features = new JArray();

            // When clusterIndex is null this covers 0 to ClusterCount - 1. Otherwise it covers
            // just that cluster, for example Range(2, 1) gives {2}.
            foreach (var i in Enumerable.Range(clusterIndex ?? 0, clusterIndex == null ? ClusterCount : 1))
            {
                // Keys are the enum names, in the order of exportFields. A field listed twice
                // makes ToDictionary throw.
                var chunkProperties =
                    exportFields.ToDictionary(field => field.ToString(), field => ((object)this.chunkProperties[i][field].Value));

                // GeographicPosition receives Y then X, as latitude and longitude. The cluster
                // points, in their stored order, become the LineString.
                var feature = JObject.FromObject(
                    new Feature(new LineString(clusters[i].Select(p => new GeographicPosition(p.Y, p.X))),
                        chunkProperties));

                features.Add(feature);
            }

            // Overwrites the file with a bare JSON array of features, not a FeatureCollection
            // object.
            using (var sw = new StreamWriter(filename, false))
                sw.Write(features.ToString());

            // Returns true whenever it gets here; failures surface as exceptions instead.
            return true;
        }

        #endregion

        #region Analysis

        public Dictionary<Fields, double> GetAnalysisData(int clusterIndex, IEnumerable<Fields> fields = null)
        {
            if (fields == null)
                fields = FieldsWithoutCentrality;
            // A duplicate field in the input makes ToDictionary throw ArgumentException.
            return fields.ToDictionary(field => field, field => chunkProperties[clusterIndex][field].Value);
        }

        public Dictionary<Fields, double>[] GetAnalysisData(IEnumerable<Fields> fields = null)
        {
            return Enumerable.Range(0, ClusterCount).Select(i => GetAnalysisData(i, fields)).ToArray();
        }

        public Dictionary<Fields, double> GetAnalysisData(int clusterIndex, params Fields[] fields)
        {
            // An empty params array falls back to the default field set. The cast makes the call
            // bind to the IEnumerable overload rather than back to this one.
            return GetAnalysisData(clusterIndex, (IEnumerable<Fields>)(fields == null || fields.Length == 0 ? null : fields));
        }

        public Dictionary<Fields, double>[] GetAnalysisData(params Fields[] fields)
        {
            return GetAnalysisData((IEnumerable<Fields>)(fields == null || fields.Length == 0 ? null : fields));
        }

        #endregion

        #region Getter

        public IEnumerable<Poly2D> GetBlocks(int clusterIndex)
        {
            // Each stored block is wrapped in a new Poly2D built from it, so callers receive new
            // Poly2D objects.
            return blocks[clusterIndex].Value.Select(b => new Poly2D(b));
        }

        double GetPolygonArea(IEnumerable<Vector2d> cluster)
        {
            // Uses the area of the convex hull of the cluster's points, not of the streets or
            // blocks.
            return GeoAlgorithms2D.PolygonArea(GeoAlgorithms2D.ConvexHullFromPoints(cluster));  
        }

        List<double> GetClusterStreetLength(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, HashSet<Vector2d> cluster)
        {
            // Uses the same both-ends-inside rule as GetClusterIntegrationAndChoice, with no extra
            // edge filtering.
            return graph.Edges.Where(e => cluster.Contains(e.Source) && cluster.Contains(e.Target))
                .Select(e => (e.Target - e.Source).Length).ToList();
        }

        MinMaxSum<double> GetMinMaxSumStreetLength(List<double> clusterStreetLength)
        {
            return clusterStreetLength.MinMaxSum();
        }

        MinMaxSum<double> GetMinMaxSumAngle(IEnumerable<IEnumerable<double>> anglesPerVertex)
        {
            return anglesPerVertex.SelectMany(al => al).MinMaxSum();
        }

        BlockAreaAnalysis GetMinMaxSumBlocks(int clusterIndex)
        {
            // boundingCircles is deferred and is paired with blockAreas by index, so both follow
            // the order of intersectedPolygons.
            var intersectedPolygons = blocks[clusterIndex].Value;

            var boundingCircles = intersectedPolygons.Select(GetBoundingCircleArea);
            var blockAreas = intersectedPolygons.Select(b => b.Area).ToArray();
            return new BlockAreaAnalysis
            {
                BlockArea = blockAreas.MinMaxSum(),
                BlockRelativeArea = boundingCircles.Select((circle, index) => blockAreas[index] / circle)
                    .Where(a => a <= 1).MinMaxSum()
            };
        }

        /// <summary>
        /// Results of one street-length pass. Variance holds GetVariance output, which is a
        /// standard deviation.
        /// </summary>
        class StreetLengthAnalysis
        {
            public double Total { get; set; }
            public MinMaxSum<double> MinMaxSum { get; set; }
            public double Median { get; set; }
            public double Variance { get; set; }
        }

        class BlockAreaAnalysis
        {
            public MinMaxSum<double> BlockArea { get; set; }
            public MinMaxSum<double> BlockRelativeArea { get; set; }
        }

        /// <summary>
        /// Declaration order sets the order of FieldsAll. SetupChunkProperties assigns a lazy to
        /// every member.
        /// </summary>
        public enum Fields
        {
            Area,
            TotalLength, Density,
            StreetLengthMin, StreetLengthMax, StreetLengthMean, StreetLengthMedian, StreetLengthSigma,
            VertexConnectionCountMean,
            StreetAngleMin, StreetAngleMax, StreetAngleMean, StreetAngleSigma,
            BlockCount, BlockAreaMin, BlockAreaMax, BlockAreaMean,
            BlockRelativeAreaMin, BlockRelativeAreaMax, BlockRelativeAreaMean,
            IntegrationMin, IntegrationMax, IntegrationMean,
            ChoiceMin, ChoiceMax, ChoiceMean,
        }

        public static double GetBoundingCircleArea(Poly2D polygon)
        {
            float radius;
            PointF center;
            // The polygon's EdgesV points are narrowed to float PointF before the circle search,
            // so the radius carries float precision.
            BoundingGeometry.FindMinimalBoundingCircle(
                polygon.EdgesV.Select(e => new PointF((float)e.X, (float)e.Y)).ToList(),
                out center,
                out radius);
            return radius*radius*Math.PI;
        }

        IEnumerable<Tuple<MinMaxSum<double>, MinMaxSum<double>>> GetIntegrationAndChoice()
        {
            // This runs only when the iterator is first enumerated, which happens in
            // integrationAndChoice's ToArray.
            Graph g = graph.GenerateFWGpuGraph();
            var inverseGraph = ZalmeVan.Evaluation.GraphTools.GenerateInverseDoubleGraph(g);
            var eval = new ShortestPath(graph);
            // A new ToolStripProgressBar is passed as the progress target.
            eval.Evaluate(new ToolStripProgressBar(), g, inverseGraph);
            var integration = eval.GetNormCentralityStepsArray();
            var choice = eval.GetNormChoiceArray();

            // The GPU graph and inverse graph are released before the per-cluster results are
            // yielded; only the extracted arrays are used after this point.
            g.ClearGraph();
            g.Dispose();
            inverseGraph.Dispose();

            for (int i = 0; i < ClusterCount; i++)
                yield return GetClusterIntegrationAndChoice(integration, choice, i);
        }

        Tuple<MinMaxSum<double>, MinMaxSum<double>> GetClusterIntegrationAndChoice(float[][] integration, float[][] choice, int clusterIndex)
        {
            var cluster = clusterHashSets[clusterIndex].Value;
            // Edge k of graph.Edges is paired with entry k of the first row of each array, so that
            // edge order must match the arrays' order.
            var edges = graph.Edges.ToArray();
            var integrVals = new List<double>();
            var choiceVals = new List<double>();

            for (int k = 0; k < edges.Length; k++)
            {
                if (cluster.Contains(edges[k].Source) && cluster.Contains(edges[k].Target))
                {
                    integrVals.Add(integration[0][k]);
                    choiceVals.Add(choice[0][k]);
                }
            }

            return Tuple.Create(integrVals.MinMaxSum(), choiceVals.MinMaxSum());
        }
        #endregion

        /// <summary>
        /// Divides the range of numbers from [min, max] into fractions with fractional width determined by stepsCount.
        /// Each element is allocated to a fraction and the spread of the resulting distribution is computed.
        /// Used for angle and line length variance by default.
        /// </summary>
        /// <param name="elements">List of elements/numbers</param>
        /// <param name="stepsCount">Number of divisions</param>
        /// <returns>Square root of the variance of the distribution.</returns>
        double GetVariance(IEnumerable<double> elements, int stepsCount = 100)
        {
            // Elements are binned into steps of width range / stepsCount. The spread of the bin
            // indices is taken, then scaled back by stepSize. Example: [0, 10] with 100 steps
            // gives stepSize 0.1, indices 0 and 100 at weight 0.5 each, mean 50, variance 2500, so
            // the result is sqrt(2500) * 0.1 = 5.
            var minMax = elements.MinMaxSum();
            var stepSize = (minMax.Max - minMax.Min) / stepsCount;
            // Holds the count per bin index, then after the next loop the relative frequency.
            var variances = new Dictionary<int, double>();
            var elementsCount = 0;
            foreach (var a in elements)
            {
                // The index is not offset by Min. A shift does not change the spread, and the cast
                // truncates toward zero.
                var index = (int)(a / stepSize);
                if (variances.ContainsKey(index))
                    variances[index]++;
                else
                    variances[index] = 1;
                elementsCount++;
            }
            double avg = 0;
            // The keys are copied into a list, so the values can be updated while looping over the
            // keys.
            var keys = variances.Keys.ToList();
            foreach (var key in keys)
            {
                variances[key] /= elementsCount;
                avg += key * variances[key];
            }

            double variance = 0;
            foreach (var key in keys)
            {
                var deviation = key - avg;
                variance += deviation * deviation * variances[key];
            }

            return Math.Sqrt(variance) * stepSize;
        }
    }
}
