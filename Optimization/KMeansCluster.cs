/*
 * Clusters graph vertices by position with k-means, repeating the whole run Tries times with a
 * random cluster count each time and keeping the run whose mean squared distance to its centers is
 * lowest. Each run seeds centers by sampling vertices. It then alternates between assigning every
 * vertex to its nearest center and moving each center to the mean of its vertices, dropping
 * centers that lose all their vertices. Without a visualization sink the tries run in parallel;
 * with one they run in order so that intermediate groupings can be reported. When ShortestPath is
 * set, the winning centers are kept but the vertices are regrouped by graph distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OpenTK;
using QuickGraph;

namespace ZalmeVan.Optimization
{
    public class KMeansCluster : IClusterAlgorithm
    {
        /// <summary>
        /// Shared by the parallel tries, so every draw in that path is taken under a lock on this
        /// instance, because Random is not thread-safe.
        /// </summary>
        private Random random = new Random();

        public IEnumerable<IEnumerable<Vector2d>> FindClusters(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, Parameters parameters = null)
        {
            if (parameters == null)
            {
                parameters = new Parameters();
            }

            // Progress share per try: with the default 10 tries each try is worth 100 / 10 = 10
            // percent; with one try or fewer the divisor becomes 1, which avoids dividing by zero.
            double percent = 100.0 / (parameters.Tries <= 1 ? 1 : parameters.Tries);

            // Share of one try spread over its iterations, e.g. 10 / 10 = 1 percent.
            double iterationsPercent = percent / parameters.Iterations;

            double initialClusterCost = double.PositiveInfinity;
            IEnumerable<IEnumerable<Vector2d>> initialCluster = null;
            IEnumerable<Vector2d> initialCenters = null;

            if (parameters.ProgressVisualization == null)
            {
                int syncProgress = 0;

                parameters.ProgressBar?.Report(syncProgress + 1);
                int innerSyncProgress = 0;
                // Each try returns (cost, clusters, centers); AsSequential gathers all parallel
                // results so that MinBy can pick the tuple with the lowest cost.
                Tuple<double, IEnumerable<IEnumerable<Vector2d>>, IEnumerable<Vector2d>> costAndInitialCluster = Enumerable.Range(0, parameters.Tries).AsParallel().Select(nr =>
                {
                    int clusterCount;
                    lock (random)
                    {
                        // The upper bound gets +1 because Random.Next excludes it, so ClustersMax
                        // itself can be drawn.
                        clusterCount = random.Next(parameters.ClustersMin, parameters.ClustersMax + 1);
                    }
                    var tmpCluster = KMeans(graph, parameters.Iterations, clusterCount);
                    int done = Interlocked.Increment(ref syncProgress);
                    parameters.ProgressBar?.Report((int)(percent * done));
                    Interlocked.Exchange(ref innerSyncProgress, 0);
                    return tmpCluster;
                }).AsSequential().MinBy(costAndCluster => costAndCluster.Item1);
                initialClusterCost = costAndInitialCluster.Item1;
                initialCluster = costAndInitialCluster.Item2;
                initialCenters = costAndInitialCluster.Item3;
            }
            else
            {
                for (int i = 0; i < parameters.Tries; i++)
                {
                    // Progress<T> delivers reports through the synchronization context captured at
                    // construction, so these wrappers route iteration updates onto the context
                    // that created them.
                    int tryIndex = i;
                    IProgress<int> iterationsProgressBar = new Progress<int>((value) =>
                    {
                        parameters.ProgressBar?.Report((int)(percent * tryIndex + iterationsPercent * value));
                    });
                    IProgress<IEnumerable<IEnumerable<Vector2d>>> iterationsProgressVisualization = new Progress<IEnumerable<IEnumerable<Vector2d>>>((cluster) =>
                    {
                        parameters.ProgressVisualization?.Report(cluster);
                    });
                    var tmpCluster = this.KMeans(graph, parameters.Iterations, random.Next(parameters.ClustersMin, parameters.ClustersMax + 1), iterationsProgressBar,
                        iterationsProgressVisualization);
                    // The strict comparison keeps the earliest try when costs are equal.
                    if (tmpCluster.Item1 < initialClusterCost)
                    {
                        initialClusterCost = tmpCluster.Item1;
                        initialCluster = tmpCluster.Item2;
                        initialCenters = tmpCluster.Item3;
                    }

                    parameters.ProgressBar?.Report((int)(percent * i));
                    parameters.ProgressVisualization?.Report(initialCluster);
                }
            }

            // Without shortest-path regrouping, the straight-line k-means grouping is returned as
            // it is.
            if (!parameters.ShortestPath)
            {
                return initialCluster.ToList();
            }

            parameters.ProgressBar?.Report(1);

            Vector2d[] nodes = graph.Vertices.ToArray();
            // Rows and columns follow the order of nodes, and the lookup below always puts the
            // larger index first, so only entries with row >= column are read.
            float[][] distances = new HierarchicalCluster().AllPairsDijkstra(graph, nodes, null, null);
            // An empty graph or a missing center set falls back to the straight-line grouping.
            if (initialCenters == null || nodes.Length < 1)
            {
                return initialCluster.ToList();
            }

            parameters.ProgressBar?.Report(10);

            // For each center, finds the vertex nearest to it in straight-line distance and stores
            // that vertex's index and squared distance; this vertex stands in for the center on
            // the graph. A center that is no vertex's nearest center gets no entry, so it
            // disappears from the result.
            Dictionary<Vector2d, Tuple<int, double>> initialCenterMapping = new Dictionary<Vector2d, Tuple<int, double>>();
            for (int i = 0; i < nodes.Count(); i++)
            {
                var center = initialCenters.MinBy(c => (c - nodes[i]).LengthSquared);
                var distance = (center - nodes[i]).LengthSquared;
                if (!initialCenterMapping.ContainsKey(center))
                {
                    initialCenterMapping[center] = Tuple.Create(i, distance);
                }
                else if (distance < initialCenterMapping[center].Item2)
                {
                    initialCenterMapping[center] = Tuple.Create(i, distance);
                }
            }

            Dictionary<Vector2d, Vector2d> resultMapping = new Dictionary<Vector2d, Vector2d>();
            double stepsPercent = 100.0 / nodes.Length;
            for (int i = 0; i < nodes.Length; i++)
            {
                resultMapping[nodes[i]] = initialCenterMapping.MinBy(center => distances[Math.Max(i, center.Value.Item1)][Math.Min(i, center.Value.Item1)]).Key;

                parameters.ProgressBar?.Report((int)(stepsPercent * i));
            }
            parameters.ProgressBar?.Report(100);

            // Groups the vertices by their chosen center to form the returned clusters.
            return resultMapping.GroupBy(a => a.Value, a => a.Key).Select(cluster => cluster);
        }

        /// <summary>
        /// Runs one k-means attempt and returns its cost (the mean squared distance from each
        /// vertex to its center), the final groups and the final centers. The extra assignment
        /// after the loop makes the groups match the returned centers. An empty graph gives 0 / 0,
        /// so the cost is NaN.
        /// </summary>
        private Tuple<double, IEnumerable<IEnumerable<Vector2d>>, IEnumerable<Vector2d>> KMeans(
            UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph,
            int iterations,
            int clusters,
            IProgress<int> progressBar = null,
            IProgress<IEnumerable<IEnumerable<Vector2d>>> progressVisualization = null)
        {
            // Keyed by vertex, with its current center as the value; AssignCluster overwrites
            // every key in each round.
            Dictionary<Vector2d, Vector2d> assignment = new Dictionary<Vector2d, Vector2d>();
            IEnumerable<Vector2d> centers = this.ClusterInit(graph, clusters);

            for (int i = 0; i < iterations; i++)
            {
                this.AssignCluster(centers, graph, assignment);
                centers = this.MoveClusters(centers, assignment);

                if (progressBar != null)
                {
                    progressBar.Report(i);
                }
                if (progressVisualization != null)
                {
                    List<IEnumerable<Vector2d>> reportVisualizationResult = assignment.GroupBy(a => a.Value, a => a.Key).Cast<IEnumerable<Vector2d>>().ToList();
                    progressVisualization.Report(reportVisualizationResult);
                }
            }

            this.AssignCluster(centers, graph, assignment);

            return Tuple.Create(assignment.Aggregate(0.0, (aggregation, a) => aggregation + (a.Value - a.Key).LengthSquared) / assignment.Count, assignment.GroupBy(a => a.Value, a => a.Key).Cast<IEnumerable<Vector2d>>(), centers);
        }

        /// <summary>
        /// Selection sampling: each vertex is taken with probability (centers still needed) /
        /// (vertices not yet examined). E.g. with 10 vertices and 3 clusters, the first vertex is
        /// taken with chance 3/10; if none of the first 7 is taken, each of the last 3 gets chance
        /// 3/3 and is always taken. If clusters exceeds the vertex count, every vertex becomes a
        /// center.
        /// </summary>
        private IEnumerable<Vector2d> ClusterInit(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, int clusters)
        {
            int leftToHandle = graph.Vertices.Count();

            List<Vector2d> centers = new List<Vector2d>();
            foreach (var a in graph.Vertices)
            {
                double chance;
                lock (this.random)
                {
                    chance = this.random.NextDouble();
                }
                if (chance <= (double)(clusters - centers.Count()) / leftToHandle)
                {
                    centers.Add(a);
                    if (centers.Count() >= clusters)
                    {
                        break;
                    }
                }
                leftToHandle--;
            }

            return centers;
        }

        /// <summary>
        /// Squared length keeps the same order as true distance, so no square root is needed.
        /// </summary>
        private void AssignCluster(IEnumerable<Vector2d> centers, UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, IDictionary<Vector2d, Vector2d> assignment)
        {
            foreach (var vertex in graph.Vertices)
            {
                assignment[vertex] = centers.MinBy(center => (center - vertex).LengthSquared);
            }
        }

        /// <summary>
        /// Centers that received no vertices are dropped, so the number of centers can only shrink;
        /// the rest move to the mean of their vertices. The result is deferred: the grouping is
        /// fixed now, but the means are recomputed each time the sequence is enumerated.
        /// </summary>
        private IEnumerable<Vector2d> MoveClusters(IEnumerable<Vector2d> oldCenters, IDictionary<Vector2d, Vector2d> assignment)
        {
            var clusters = assignment.GroupBy(a => a.Value, a => a.Key).ToDictionary(a => a.Key);
            return oldCenters.Where(clusters.ContainsKey).Select(center => clusters[center].Aggregate((aggregation, vertex) => aggregation + vertex) / clusters[center].Count());
        }

        /// <summary>
        /// Immutable settings for FindClusters; when FindClusters gets null, it uses an instance
        /// built from these defaults.
        /// </summary>
        public class Parameters
        {
            public int Tries { get; }
            public int Iterations { get; }
            public int ClustersMin { get; }
            public int ClustersMax { get; }
            public IProgress<int> ProgressBar { get; }
            public IProgress<IEnumerable<IEnumerable<Vector2d>>> ProgressVisualization { get; }
            public bool ShortestPath { get; }

            public Parameters(int tries = DefaultTries, int iterations = DefaultIterations, int clustersMin = DefaultClustersMin, int clustersMax = DefaultClustersMax, IProgress<int> progressBar = null, IProgress<IEnumerable<IEnumerable<Vector2d>>> progressVisualization = null, bool shortestPath = false)
            {
                this.Tries = tries;
                this.Iterations = iterations;
                this.ClustersMin = clustersMin;
                this.ClustersMax = clustersMax;
                this.ProgressBar = progressBar;
                this.ProgressVisualization = progressVisualization;
                this.ShortestPath = shortestPath;
            }
        }

        /// <summary>
        /// Defaults: 10 tries of 10 iterations each, with 5 to 15 clusters per try.
        /// </summary>
        public const int DefaultTries = 10;
        public const int DefaultIterations = 10;
        public const int DefaultClustersMin = 5;
        public const int DefaultClustersMax = 15;
    }
}
