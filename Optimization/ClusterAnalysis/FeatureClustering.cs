/*
 * Groups graph vertices into spatially coherent clusters. Each vertex gets three features: its x,
 * its y, and the mean relative area of the blocks whose points snap to it. These features are
 * centered and standardized, then K-Means assigns one label per vertex. Each K-Means label is then
 * split into pieces connected through graph edges by a breadth-first walk, so a returned cluster
 * is always connected in the graph, and pieces smaller than minClusterSize are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Accord.MachineLearning;
using Accord.Statistics;
using ZalmeVan.Geometry;
using OpenTK;
using QuickGraph;

namespace ZalmeVan.Optimization.ClusterAnalysis
{
	public class FeatureClustering : IClusterAlgorithm
	{
		public const int DefaultClusterCount = 15;
		public const int DefaultMinClusterSize = 10;

		public IEnumerable<IEnumerable<Vector2d>> FindClusters(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, int clusterCount = DefaultClusterCount, int minClusterSize = DefaultMinClusterSize)
		{
			// Use K-Means to cluster based on area and position
			Vector2d[] nodes = graph.Vertices.ToArray();
			double[][] features = CalculateFeatures(graph, nodes);
			// Centering and scaling each column keeps the coordinate ranges from outweighing the
			// area ratio, and inPlace false leaves features untouched.
			double[][] data = Accord.Statistics.Tools.Standardize(Accord.Statistics.Tools.Center(features, inPlace: false), inPlace: false);
			// Labels come back one per data row, so labels[i] belongs to nodes[i].
			int[] labels = new KMeans(clusterCount).Compute(data);

			return CreateConnectedClusters(graph, labels, nodes, minClusterSize);
		}

		/// <summary>
		/// Every block point is snapped to its nearest vertex by squared distance, so one vertex
		/// may collect several blocks. For blocks with relative areas 0.4 and 0.6 a vertex gets
		/// 0.5, and a vertex that no block point reaches gets 0.
		/// </summary>
		private static double[][] CalculateFeatures(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, Vector2d[] nodes)
		{
			// Create blocks for analysis
			var exporter = new ClusterAnalysisExporter(graph, new Vector2d[][] { nodes });
			// Blocks come from the single node group passed to the exporter, which is group 0.
			var blocks = exporter.GetBlocks(0);

			// Build lookup of features for each vertex
			var blockLookup = (from block in blocks
							   let area = block.Area
							   let relativeArea = area / ClusterAnalysisExporter.GetBoundingCircleArea(block)
							   from points in block.Points
							   from point in points
							   select new { Block = new { Area = area, RelativeArea = relativeArea }, Point = nodes.MinBy(node => (node - point).LengthSquared) }).ToLookup(element => element.Point, element => element.Block);

			// Create features (location and relative area) for each node
			return (from vertex in nodes
					select new double[] { vertex.X, vertex.Y, blockLookup.Contains(vertex) ? blockLookup[vertex].Average(b => b.RelativeArea) : 0 }).ToArray();
		}

		private static IEnumerable<IEnumerable<Vector2d>> CreateConnectedClusters(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, int[] labels, Vector2d[] nodes, int minClusterSize)
		{
			// Identify connections from edges
			var vectorToIndex = (from node in nodes.Select((node, index) => new { Node = node, Index = index })
								 select new { node.Index, node.Node }).ToDictionary(node => node.Node, node => node.Index);

			// Zero marks a node not yet visited, so component numbers start at 1.
			int[] newLabels = new int[labels.Length];
			int labelCount = 0;
			for (int i = 0; i < nodes.Length; i++)
			{
				// An unvisited node seeds a new component.
				if (newLabels[i] == 0)
				{
					labelCount++;
					int label = labels[i];

					Queue<int> queue = new Queue<int>();
					queue.Enqueue(i);
					while (queue.Count > 0)
					{
						int index = queue.Dequeue();
						// A node can be queued twice before it is dequeued, so it is checked again
						// here.
						if (newLabels[index] == 0)
						{
							newLabels[index] = labelCount;

							var adjacentIndices = from adjacent in AdjacentNodes(graph, nodes[index])
												  select vectorToIndex[adjacent];

							// Only neighbours sharing the seed's K-Means label join, so a K-Means
							// cluster split apart in the graph yields separate components.
							foreach (int adjacentIndex in adjacentIndices.Where(n => labels[n] == label && newLabels[n] == 0))
								queue.Enqueue(adjacentIndex);
						}
					}
				}
			}

			// The query is deferred and drops components below minClusterSize when enumerated.
			var newClusters = from item in newLabels.Select((label, index) => new { Label = label, Node = nodes[index] })
							  group item.Node by item.Label into grp
							  where grp.Count() >= minClusterSize
							  select grp;

			return newClusters;
		}

		/// <summary>
		/// Returns the far endpoint of each edge touching node.
		/// </summary>
		private static IEnumerable<Vector2d> AdjacentNodes(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, Vector2d node)
		{
			return from edge in graph.AdjacentEdges(node)
				   select edge.Source != node ? edge.Source : edge.Target;
		}
	}
}
