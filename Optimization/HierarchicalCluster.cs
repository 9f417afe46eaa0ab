/*
 * Groups the vertices of an undirected graph of 2D points into a binary tree of clusters,
 * measuring distance as the shortest path along edges, with each edge weighted by its Euclidean
 * length. All-pairs distances come from Floyd–Warshall or from one parallel Dijkstra per vertex.
 * Both store them in a lower-triangular jagged array that is read at [max(i,j)][min(i,j)].
 * FindClusters follows nearest-neighbour chains and merges reciprocal nearest pairs until one root
 * remains. Output then cuts that tree top-down into point groups.
 */
using OpenTK;
using PriorityQueue;
using QuickGraph;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ZalmeVan.Optimization
{
    public class HierarchicalCluster : IClusterAlgorithm
    {
        /// <summary>
        /// FindClusters sends UPGMA to the path that recomputes averages, sends SingleLinkage to
        /// SingleLinkageCluster, and merges FastUPGMA and WPGMA by updating the distance matrix in
        /// place.
        /// </summary>
        public enum Strategy
        {
            UPGMA,
            FastUPGMA,
            WPGMA,
            SingleLinkage,
        }

        /// <summary>
        /// Group target for Output.Clusters. Splits whose halves have three or fewer nodes do not
        /// count toward it.
        /// </summary>
        public const int DefaultClusterCount = 10;

        /// <summary>
        /// Higher Complexity
        /// </summary>
        /// <param name="graph"></param>
        /// <returns></returns>
        public float[][] FloydWarshall(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, Vector2d[] nodes, float[][] distance = null, IProgress<int> progress = null)
        {
            if (progress != null) progress.Report(0);

            var n = nodes.Length;
            // Maps each point to its index. ToDictionary throws if a point occurs twice in nodes,
            // and an edge endpoint missing from nodes throws at lookup.
            var nodesDictionary = nodes.Select((v, i) => Tuple.Create(i, v)).ToDictionary(i => i.Item2, i => i.Item1);

            if (distance == null)
            {
                distance = CreateTriangular2DArray(n);
            }

            // Every entry is reset, so values already in a passed-in array are discarded. Pairs
            // stay infinite unless an edge or a path joins them.
            for (var i = 0; i < n; i++)
                for (var j = 0; j <= i; j++)
                    distance[i][j] = float.PositiveInfinity;

            foreach (var e in graph.Edges)
            {
                var p = (float)(e.Target - e.Source).Length;
                var i = nodesDictionary[e.Source];
                var j = nodesDictionary[e.Target];
                // Only the lower-triangle cell is written. If two edges join the same pair, the
                // edge visited last sets the value.
                distance[Math.Max(i, j)][Math.Min(i, j)] = p;
            }

            // The diagonal is set after the edges so a self-loop cannot leave a nonzero
            // self-distance.
            for (var i = 0; i < n; i++)
                distance[i][i] = 0;

            var step = 100.0 / n;
            for (var k = 0; k < n; k++)
            {
                for (var i = 0; i < n; i++)
                {
                    // If i cannot reach k, no path through k can improve row i, so the inner loop
                    // is skipped.
                    if (!double.IsInfinity(distance[Math.Max(i, k)][Math.Min(i, k)]))
                    {
                        for (var j = 0; j < n; j++)
                        {
                            // This relaxes the path i→k→j. For example, d(i,j)=10, d(i,k)=3 and
                            // d(k,j)=4 gives 7.
                            if (distance[Math.Max(i, j)][Math.Min(i, j)] <= (distance[Math.Max(i, k)][Math.Min(i, k)] + distance[Math.Max(k, j)][Math.Min(k, j)])) continue;
                            distance[Math.Max(i, j)][Math.Min(i, j)] = distance[Math.Max(i, k)][Math.Min(i, k)] + distance[Math.Max(k, j)][Math.Min(k, j)];
                        }
                    }
                }
                // Reports k·100/n, so the last report is (n−1)·100/n and never 100.
                if (progress != null) progress.Report((int)(k * step));
            }

            return distance;
        }

        /// <summary>
        /// Standard Complexity, Multithreaded
        /// </summary>
        /// <param name="graph"></param>
        /// <returns></returns>
        public float[][] AllPairsDijkstra(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, Vector2d[] nodes, float[][] distance = null, IProgress<int> progress = null)
        {
            if (distance == null)
            {
                distance = CreateTriangular2DArray(nodes.Length);
            }

            // Adjacency list of (neighbour index, edge length) per node index, so FullDijkstra
            // works on ints instead of points.
            var myGraph = new List<Tuple<int, float>>[nodes.Length];
            var nodesDictionary = nodes.Select((node, i) => Tuple.Create(node, i)).ToDictionary(node => node.Item1, node => node.Item2);
            for (var i = 0; i < nodes.Length; i++)
            {
                myGraph[i] = new List<Tuple<int, float>>();
                foreach (var e in graph.AdjacentEdges(nodes[i]))
                {
                    // Picks the endpoint that is not nodes[i]. A self-loop maps back to i.
                    var j = nodesDictionary[nodes[i] == e.Source ? e.Target : e.Source];
                    myGraph[i].Add(Tuple.Create(j, (float)(e.Target - e.Source).Length));
                }
            }

            var step = 100.0 / nodes.Length;
            var done = 0;
            // Each start node's Dijkstra runs in parallel. AsSequential makes this loop body, and
            // so every write to distance, run on one thread. Rows finish in no fixed order, which
            // is why progress counts finished rows rather than using the index.
            foreach (var d in Enumerable.Range(0, nodes.Length).AsParallel().Select(node => Tuple.Create(node, FullDijkstra(myGraph, nodes, node))).AsSequential())
            {
                // Keeps columns 0..start, which is exactly row start of the triangle. The rest is
                // the same data seen from the other end.
                for (var j = d.Item1; j >= 0; j--)
                    distance[d.Item1][j] = d.Item2[j];
                done++;
                if (progress != null) progress.Report((int)(done * step));
            }
            return distance;
        }

        /// <summary>
        /// Row i has i+1 slots (columns 0..i), which is n(n+1)/2 floats for n nodes.
        /// </summary>
        private float[][] CreateTriangular2DArray(int size)
        {
            var array = new float[size][];
            for (var i = 0; i < size; i++)
                array[i] = new float[i + 1];
            return array;
        }

        /// <summary>
        /// Dijkstra from one start node to all nodes
        /// </summary>
        /// <param name="graph"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        private float[] FullDijkstra(List<Tuple<int, float>>[] graph, Vector2d[] nodes, int start)
        {
            var distance = new float[nodes.Length];
            for (var i = 0; i < distance.Length; i++) distance[i] = float.PositiveInfinity;
            // Holds the queue handle of each node currently waiting, so a shorter path updates
            // that entry's priority instead of queueing the node twice.
            var itemLookup = new Dictionary<int, PriorityQueue<Tuple<int, float>>.Item>();
            var visitedLookup = new bool[nodes.Length];
            var queue = new PriorityQueue<Tuple<int, float>>((a, b) => a.Item2.CompareTo(b.Item2), null);

            queue.Enqueue(Tuple.Create(start, 0.0f));
            // Trace with edges 0–1 length 3, 1–2 length 4 and 0–2 length 10, starting at 0.
            // Dequeuing 0 queues 1@3 and 2@10. Dequeuing 1 lowers 2 to 7. Dequeuing 2 then fixes
            // it at 7.
            while (queue.Count > 0)
            {
                var v = queue.Dequeue();
                if (itemLookup.ContainsKey(v.Item1))
                    itemLookup.Remove(v.Item1);

                // Edge lengths are non-negative, so the first time a node leaves the queue its
                // distance is final. Nodes never reached keep +∞.
                distance[v.Item1] = v.Item2;

                visitedLookup[v.Item1] = true;

                foreach (var n in graph[v.Item1])
                {
                    if (visitedLookup[n.Item1]) continue;
                    var nV = Tuple.Create(n.Item1, v.Item2 + n.Item2);
                    if (itemLookup.ContainsKey(n.Item1))
                    {
                        if (nV.Item2 < itemLookup[n.Item1].Data.Item2)
                        {
                            // Update returns a new handle, which replaces the stale one for later
                            // comparisons.
                            itemLookup[n.Item1] = queue.Update(itemLookup[n.Item1], nV);
                        }
                    }
                    else
                    {
                        itemLookup[n.Item1] = queue.Enqueue(nV);
                    }
                }
            }

            return distance;
        }

        /// <summary>
        /// Average linkage over all node distances of two clusters
        /// </summary>
        /// <param name="graph"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public IHierarchicalClusterOutput FindClustersUpgma(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, IProgress<int> progress = null)
        {
            var nodes = graph.Vertices.ToArray();
            var distance = AllPairsDijkstra(graph, nodes, null, progress);

            if (progress != null) progress.Report(0);

            var step = 100.0 / nodes.Length;


            // Each vertex index starts as its own leaf. The set holds the clusters still unmerged.
            var clusters = new HashSet<ClusterBase>(nodes.Select((n, i) => new ClusterLeave(i)));
            // A chain of nearest neighbours. Each entry is the nearest active cluster to the one
            // before it.
            var clustersWithHistory = new List<ClusterBase>(clusters.Take(1)); // start from something which is in a cluster
            while (clusters.Count > 1)
            {
                var last = clustersWithHistory[clustersWithHistory.Count - 1];
                // The average of all pairwise node distances between the two clusters. It is
                // recomputed every step, at a cost of size×size per candidate.
                var nearest = clusters.Where(cluster => cluster != last).MinBy(cluster => cluster.Nodes.Average(v => last.Nodes.Average(v2 => distance[Math.Max(v, v2)][Math.Min(v, v2)])));
                // If last's nearest is the entry before it, the two are mutual nearest neighbours
                // and are merged. Otherwise the chain grows. For example, chain [A,B] where B's
                // nearest is A merges A and B.
                if (clustersWithHistory.Count > 1 && clustersWithHistory[clustersWithHistory.Count - 2] == nearest)
                {
                    clustersWithHistory.RemoveRange(clustersWithHistory.Count - 2, 2);
                    clusters.Remove(last);
                    clusters.Remove(nearest);
                    clusters.Add(new Cluster(last, nearest));
                    // With c clusters left, this reports step·(n−c+1). For n=4, the first merge
                    // reports 50.
                    if (progress != null) progress.Report((int)(step * (nodes.Length - clusters.Count + 1)));
                    // After popping a pair the chain may be empty, so it restarts from any active
                    // cluster.
                    if (clustersWithHistory.Count <= 0) clustersWithHistory.Add(clusters.First());
                }
                else
                {
                    clustersWithHistory.Add(nearest);
                }
            }
            if (progress != null) progress.Report(100);
            // With no vertices the set is empty and First throws.
            return new Output(clusters.First(), nodes);
        }


        /// <summary>
        /// Uses the same chain merging as FindClustersUpgma, but reads cluster distances directly
        /// from the matrix. The matrix row of the merged cluster's slot is rewritten after each
        /// merge.
        /// </summary>
        public IHierarchicalClusterOutput FindClusters(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, Strategy strategy = Strategy.WPGMA, IProgress<int> progress = null)
        {
            if (strategy == Strategy.UPGMA)
                return FindClustersUpgma(graph, progress);
            if (strategy == Strategy.SingleLinkage)
                return new SingleLinkageCluster().FindClusters(graph);

            var nodes = graph.Vertices.ToArray();
            var distance = AllPairsDijkstra(graph, nodes, null, progress);

            if (progress != null) progress.Report(0);

            var step = 100.0 / nodes.Length;

            // Clusters live in slots named by index. A merge stores its result in the lower of the
            // two slots.
            var clusters = nodes.Select((n, i) => new ClusterLeave(i)).Cast<ClusterBase>().ToArray();
            var clustersLookup = new HashSet<int>(Enumerable.Range(0, nodes.Length));
            var clustersWithHistory = new List<int>(clustersLookup.Take(1)); // start from something which is in a cluster
            while (clustersLookup.Count > 1)
            {
                var last = clustersWithHistory[clustersWithHistory.Count - 1];
                var nearest = clustersLookup.Where(cluster => cluster != last).MinBy(cluster => distance[Math.Max(cluster, last)][Math.Min(cluster, last)]);
                if (clustersWithHistory.Count > 1 && clustersWithHistory[clustersWithHistory.Count - 2] == nearest)
                {
                    clustersWithHistory.RemoveRange(clustersWithHistory.Count - 2, 2);
                    // Both indices are removed before newIndex is added back, because newIndex
                    // equals one of them.
                    clustersLookup.Remove(last);
                    clustersLookup.Remove(nearest);
                    int newIndex;
                    // The distance update must run before clusters[newIndex] is replaced at the
                    // merge below, because CombineClusterUpgma reads the sizes of both old
                    // clusters.
                    switch (strategy)
                    {
                        case Strategy.FastUPGMA:
                            newIndex = CombineClusterUpgma(distance, clusters, last, nearest);
                            break;
                        case Strategy.WPGMA:
                            newIndex = CombineClusterWpgma(distance, last, nearest);
                            break;
                        default:
                            throw new InvalidOperationException("Hierarchical Clustering: Unknown Strategy");
                    }
                    clusters[newIndex] = new Cluster(clusters[last], clusters[nearest]);
                    clustersLookup.Add(newIndex);
                    if (progress != null) progress.Report((int)(step * (nodes.Length - clustersLookup.Count + 1)));
                    if (clustersWithHistory.Count <= 0) clustersWithHistory.Add(clustersLookup.First());
                }
                else
                {
                    clustersWithHistory.Add(nearest);
                }
            }
            if (progress != null) progress.Report(100);
            // With no vertices the lookup is empty and First throws.
            return new Output(clusters[clustersLookup.First()], nodes);
        }

        /// <summary>
        /// The new distance is the size-weighted mean. For sizes 1 and 3 with distances 2 and 6, it
        /// is (1·2+3·6)/4 = 5.
        /// </summary>
        private static int CombineClusterUpgma(float[][] distance, ClusterBase[] clusters, int oldCluster1, int oldCluster2)
        {
            var newIndex = Math.Min(oldCluster1, oldCluster2);
            var cluster1Size = clusters[oldCluster1].Count();
            var cluster2Size = clusters[oldCluster2].Count();
            // Cells for retired slots are overwritten too. They are never read again, because only
            // indices in clustersLookup are compared.
            for (var k = 0; k < distance.Length; k++)
            {
                if (k == oldCluster1 || k == oldCluster2) continue;
                var newDist1 = distance[Math.Max(oldCluster1, k)][Math.Min(oldCluster1, k)];
                var newDist2 = distance[Math.Max(oldCluster2, k)][Math.Min(oldCluster2, k)];
                distance[Math.Max(newIndex, k)][Math.Min(newIndex, k)] = ((cluster1Size * newDist1) + (cluster2Size * newDist2)) / (cluster1Size + cluster2Size);
            }
            return newIndex;
        }

        /// <summary>
        /// The new distance is the plain mean whatever the sizes. Distances 2 and 6 give 4.
        /// </summary>
        private static int CombineClusterWpgma(float[][] distance, int oldCluster1, int oldCluster2)
        {
            var newIndex = Math.Min(oldCluster1, oldCluster2);
            for (var k = 0; k < distance.Length; k++)
            {
                if (k == oldCluster1 || k == oldCluster2) continue;
                distance[Math.Max(newIndex, k)][Math.Min(newIndex, k)] = (distance[Math.Max(oldCluster1, k)][Math.Min(oldCluster1, k)] + distance[Math.Max(oldCluster2, k)][Math.Min(oldCluster2, k)]) / 2.0f;
            }
            return newIndex;
        }

        class Output : IHierarchicalClusterOutput
        {
            private readonly ClusterBase root;
            private readonly Vector2d[] nodes;

            public Output(ClusterBase root, Vector2d[] nodes)
            {
                this.root = root;
                this.nodes = nodes;
            }

            /// <summary>
            /// Splits clusters breadth-first from the root until clusterCount is reached or only
            /// leaves remain.
            /// </summary>
            private IEnumerable<IEnumerable<Vector2d>> GenerateOutput(int clusterCount)
            {
                var clusters = new Queue<ClusterBase>();
                clusters.Enqueue(root);
                var count = 1;
                while (count < clusterCount && clusters.Any(cluster => cluster is Cluster))
                {
                    var current = clusters.Dequeue();
                    if (current is Cluster)
                    {
                        clusters.Enqueue(((Cluster)current).Left);
                        clusters.Enqueue(((Cluster)current).Right);
                        // The counter rises only when both halves exceed three nodes. Splits with
                        // small halves still add groups, so the result can hold more than
                        // clusterCount groups.
                        if (((Cluster)current).Left.Count() > 3 && ((Cluster)current).Right.Count() > 3)
                            count++;
                    }
                    else
                        clusters.Enqueue(current);
                }
                return clusters.Select(cluster => cluster.Select(node => nodes[node]).ToList()).ToList();
            }

            private IEnumerable<IEnumerable<Vector2d>> GenerateOutputModified(int clusterCount)
            {
                var clusters = new HashSet<ClusterBase>();
                clusters.Add(root);
                var count = 1;
                while (count < clusterCount && clusters.Any(cluster => cluster is Cluster))
                {
                    // Splits the largest remaining cluster first, rather than going in
                    // breadth-first order.
                    var current = clusters.Where(cluster => cluster is Cluster).MaxBy(cluster => cluster.Nodes.Count());
                    clusters.Remove(current);
                    clusters.Add(((Cluster)current).Left);
                    clusters.Add(((Cluster)current).Right);
                    if (((Cluster)current).Left.Count() > 3 && ((Cluster)current).Right.Count() > 3)
                        count++;
                }
                return clusters.Select(cluster => cluster.Select(node => nodes[node]).ToList()).ToList();
            }

            public IEnumerable<IEnumerable<Vector2d>> Clusters(int clusterCount = DefaultClusterCount, bool modifiedClusterSizes = true)
            {
                if (!modifiedClusterSizes)
                    return GenerateOutput(clusterCount);
                return GenerateOutputModified(clusterCount);
            }
        }

        /// <summary>
        /// Enumerating any cluster yields the vertex indices of its leaves.
        /// </summary>
        [DebuggerDisplay("{Nodes}")]
        private abstract class ClusterBase : IEnumerable<int>
        {
            public abstract IEnumerable<int> Nodes { get; }

            public IEnumerator<int> GetEnumerator()
            {
                return Nodes.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return Nodes.GetEnumerator();
            }
        }

        [DebuggerDisplay("{Nodes}")]
        private class Cluster : ClusterBase
        {
            public ClusterBase Left { get; }

            public ClusterBase Right { get; }

            public override IEnumerable<int> Nodes
            {
                // The union is built lazily and rebuilt on every enumeration by walking the whole
                // subtree, so each Count() call costs the full subtree size.
                get { return Left.Nodes.Union(Right.Nodes); }
            }

            public Cluster(ClusterBase left, ClusterBase right)
            {
                Left = left;
                Right = right;
            }
        }

        [DebuggerDisplay("{Node}")]
        private class ClusterLeave : ClusterBase
        {
            public int Node { get; }

            public override IEnumerable<int> Nodes
            {
                // A leaf yields only its own vertex index.
                get { yield return Node; }
            }

            public ClusterLeave(int node)
            {
                Node = node;
            }
        }
    }
}
