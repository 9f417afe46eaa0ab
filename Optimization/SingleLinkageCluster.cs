/*
 * Builds a single-linkage cluster tree over the graph vertices, where two clusters can only merge
 * along a graph edge and their distance is the shortest straight-line edge between them. It
 * follows a nearest-neighbour chain. Starting from one cluster, it keeps stepping to the nearest
 * neighbouring cluster until two clusters are each other's nearest, then merges them into a binary
 * node and continues the chain. The finished tree is wrapped in Output, which cuts it into a
 * requested number of groups by splitting nodes breadth-first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpenTK;
using QuickGraph;

namespace ZalmeVan.Optimization
{
    public class SingleLinkageCluster
    {
        private const int DefaultClusterCount = 10;

        public IHierarchicalClusterOutput FindClusters(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph)
        {
            HashSet<ClusterBase> clusters = new HashSet<ClusterBase>(graph.Vertices.Select(vector => new ClusterLeave(vector)));
            // Tracks the current top-level cluster of every vertex; the cast holds because all
            // clusters start as leaves, and the entries are repointed after each merge.
            Dictionary<Vector2d, ClusterBase> vectorToCluster = clusters.ToDictionary(cluster => (cluster as ClusterLeave).Node);
            
            // Create starting point list
            List<ClusterBase> lastClusterList = new List<ClusterBase>(clusters.Take(1));

            while (clusters.Count > 1)
            {
                // Find nearest cluster of the last added item
                ClusterBase last = lastClusterList[lastClusterList.Count - 1];
                // Collects every edge leaving the last cluster as (inside vertex, other end),
                // taking the other end from whichever side of the undirected edge is not the
                // inside vertex; edges inside the cluster are then filtered out.
                var nearestEdge = last.SelectMany(lastVertex => graph.AdjacentEdges(lastVertex).Select(edge => new Tuple<Vector2d, Vector2d>(lastVertex, edge.Source == lastVertex ? edge.Target : edge.Source)))
                                          .Where(edge => !(vectorToCluster[edge.Item2] == last))
                                          .OrderBy(edge => lastClusterList.Count > 1 && vectorToCluster[edge.Item2] == lastClusterList[lastClusterList.Count - 2] ? 0 : 1)
                                          .MinBy(edge => (edge.Item1 - edge.Item2).Length);
                ClusterBase nearestCluster = vectorToCluster[nearestEdge.Item2];

                // Check if list item we visited is the reciprocal
                if (lastClusterList.Count > 1 && lastClusterList[lastClusterList.Count - 2] == nearestCluster)
                {
                    // merge clusters
                    lastClusterList.RemoveRange(lastClusterList.Count - 2, 2);
                    // Each merge lowers the cluster count by one, so the loop ends with a single
                    // root.
                    clusters.Remove(last);
                    clusters.Remove(nearestCluster);
                    Cluster newCluster = new Cluster(last, nearestCluster);
                    clusters.Add(newCluster);
                    foreach (Vector2d item in newCluster)
                    {
                        vectorToCluster[item] = newCluster;
                    }
                    // If the chain has emptied, it restarts from any remaining cluster.
                    if (lastClusterList.Count <= 0)
                    {
                        lastClusterList.Add(clusters.First());
                    }
                }
                else
                {
                    // Add nearest cluster to our list
                    lastClusterList.Add(nearestCluster);
                }
            }

            return new Output(clusters.First());
        }

        private class Output : IHierarchicalClusterOutput
        {
            private readonly ClusterBase rootCluster;

            public Output(ClusterBase rootCluster)
            {
                this.rootCluster = rootCluster;
            }

            /// <summary>
            /// Splits the tree breadth-first: an inner node taken from the queue is replaced by its
            /// two children, and a leaf goes to the back. Each split adds one group, so the loop
            /// stops at clusterCount groups, or earlier once only leaves remain. E.g. with
            /// clusterCount 3: root becomes Left, Right; then Left splits, giving Right, Left.Left,
            /// Left.Right.
            /// </summary>
            public IEnumerable<IEnumerable<Vector2d>> Clusters(int clusterCount, bool modifiedClusterSizes)
            {
                Queue<ClusterBase> clusters = new Queue<ClusterBase>();
                clusters.Enqueue(this.rootCluster);

                while (clusters.Count < clusterCount && clusters.Any(cluster => cluster is Cluster))
                {
                    ClusterBase queueItem = clusters.Dequeue();
                    if (queueItem is Cluster)
                    {
                        clusters.Enqueue((queueItem as Cluster).Left);
                        clusters.Enqueue((queueItem as Cluster).Right);
                    }
                    else
                    {
                        clusters.Enqueue(queueItem);
                    }
                }
                return clusters;
            }
        }

        [DebuggerDisplay("{Nodes}")]
        private abstract class ClusterBase : IEnumerable<Vector2d>
        {
            public abstract IEnumerable<Vector2d> Nodes { get; }

            public IEnumerator<Vector2d> GetEnumerator()
            {
                return this.Nodes.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.Nodes.GetEnumerator();
            }
        }

        [DebuggerDisplay("{Nodes}")]
        private class Cluster : ClusterBase
        {
            public ClusterBase Left { get; }
            public ClusterBase Right { get; }

            /// <summary>
            /// Recomputed on every access by walking both subtrees; Union also drops any duplicate
            /// vertex.
            /// </summary>
            public override IEnumerable<Vector2d> Nodes => this.Left.Nodes.Union(this.Right.Nodes);

            public Cluster(ClusterBase left, ClusterBase right)
            {
                this.Left = left;
                this.Right = right;
            }
        }

        [DebuggerDisplay("{Node}")]
        private class ClusterLeave : ClusterBase
        {
            public Vector2d Node { get; }

            /// <summary>
            /// A leaf yields only its single vertex.
            /// </summary>
            public override IEnumerable<Vector2d> Nodes
            {
                get
                {
                    yield return this.Node;
                }
            }

            public ClusterLeave(Vector2d node)
            {
                this.Node = node;
            }
        }
    }
}
