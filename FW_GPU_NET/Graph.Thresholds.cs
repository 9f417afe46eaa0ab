using System.Collections.Generic;
namespace FW_GPU_NET {
	public unsafe partial class Graph {
		/// <summary>
		/// For each threshold, the sum of the path lengths from pFrom to all nodes within it: the
		/// straight-line distance between their positions when positions are given, else the path
		/// length itself, is no more than the threshold.
		/// </summary>
		public double[] GetAllPathLengthWithChilds(Node pFrom, NodePosition[] positions, float[] distanceThresholds) {
			double[] sums = new double[distanceThresholds.Length];
			foreach (Node current in this.m_vNodes) {
				if (current == pFrom) {
					continue;
				}
				float length = this.GetPathLength(pFrom, current);
				if (length == Module1.InfiniteCost()) {
					continue;
				}
				double measure = this.Measure(pFrom.GetBaseNode(), current.GetBaseNode(), positions, length);
				for (int t = 0; t < distanceThresholds.Length; t++) {
					if (measure <= distanceThresholds[t]) {
						sums[t] += length;
					}
				}
			}
			return sums;
		}

		/// <summary>
		/// For each set of nodes with its threshold: along the shortest path between every two
		/// nodes of the set that lie within the threshold (measured as GetAllPathLengthWithChilds
		/// does), counts a use on each node of the set that the path passes through (UsedCount, and
		/// the path's steps in UsedStepSum); unless increase_only_parents, also on the path's edges
		/// and base nodes.
		/// </summary>
		public void ComputeEdgeUsedCountsWithChilds(NodeBetweenness[][] nodesArray, bool increase_only_parents, NodePosition[] positions, float[] distanceThresholds) {
			int n = this.m_pGraph->PathNodeCount;
			for (int k = 0; k < nodesArray.Length; k++) {
				NodeBetweenness[] nodes = nodesArray[k];
				foreach (NodeBetweenness from in nodes) {
					foreach (NodeBetweenness to in nodes) {
						Graph2.Node* start = from.GetBaseNode()->Node;
						Graph2.Node* end = to.GetBaseNode()->Node;
						float length = this.m_pGraph->Distances[start->Index * n + end->Index];
						if (start == end || length == Module1.InfiniteCost() || this.Measure(start, end, positions, length) > distanceThresholds[k]) {
							continue;
						}
						List<int> path = Module1.GetPathIndices(this.m_pGraph, start->Index, end->Index);
						if (!increase_only_parents) {
							Module1.CountPathUsage(this.m_pGraph, path, true);
						}
						foreach (NodeBetweenness passed in nodes) {
							int place = path.IndexOf(passed.GetBaseNode()->Node->Index);
							if (place > 0 && place < path.Count - 1) {
								passed.GetBaseNode()->UsedCount++;
								passed.GetBaseNode()->UsedStepSum += path.Count - 1;
							}
						}
					}
				}
			}
		}

		private double Measure(Graph2.Node* from, Graph2.Node* to, NodePosition[] positions, float length) {
			if (positions == null) {
				return length;
			}
			Graph2.NodePosition* fromPosition = null;
			Graph2.NodePosition* toPosition = null;
			foreach (NodePosition position in positions) {
				if (position.GetBaseNode()->Node == from) {
					fromPosition = position.GetBaseNode();
				}
				if (position.GetBaseNode()->Node == to) {
					toPosition = position.GetBaseNode();
				}
			}
			if (fromPosition == null || toPosition == null) {
				return double.MaxValue;
			}
			return Module1.ComputeDistance(this.m_pGraph, fromPosition, toPosition);
		}
	}
}
