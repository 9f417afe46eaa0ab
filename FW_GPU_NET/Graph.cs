/*
 * Owns a native graph that is allocated with Module1.@new and built by ConstructGraph, plus
 * managed lists of the Node and Edge wrappers created through it. AddNode and AddDirectedEdge
 * create native objects and wrap them. Compute runs one of several all-pairs shortest-path
 * strategies on the native graph. GetPathLength and the summing methods then read distances, and
 * ComputeEdgeUsedCounts fills the native usage counts that Edge exposes. ClearGraph disposes every
 * wrapper and empties the native graph, and disposal clears the graph and then destructs and
 * deletes it.
 */
using System;
using System.Collections.Generic;
namespace FW_GPU_NET {
	/// <summary>
	/// 図探索ライブラリのグラフ。
	/// </summary>
	[System.Serializable]
	public unsafe partial class Graph : IDisposable {
		/// <summary>
		/// Compute casts these values to the native ComputeType, so the numbers must match it.
		/// PARALLEL is 21 and BASIC is 22.
		/// </summary>
		public enum ComputeType : int {
			CPU,
			CPU_FLOYD_WARSHALL = 10,
			CPU_DIJKSTRA_ORIGINAL = 20,
			CPU_DIJKSTRA_PARALLEL,
			CPU_DIJKSTRA_BASIC
		}

		private Graph2.Graph* m_pGraph;

		private List<Edge> m_vEdges;

		private List<Node> m_vNodes;

		private bool disposed;

		public Graph() {
			this.disposed = false;
			// Raw native allocation. If ConstructGraph throws, the finally block deletes the
			// memory; a null allocation leaves m_pGraph null.
			Graph2.Graph* ptr = (Graph2.Graph*)Module1.@new((uint)sizeof(Graph2.Graph));
			bool constructed = false;
			Graph2.Graph* graph;
			try {
				graph = ((ptr == null) ? null : Module1.ConstructGraph(ptr));
				constructed = true;
			}
			finally {
				if (!constructed) {
					Module1.delete(ptr);
				}
			}
			this.m_pGraph = graph;
			this.m_vEdges = new List<Edge>();
			this.m_vNodes = new List<Node>();
		}
		~Graph() {
			this.Dispose(false);
		}

		/// <summary>
		/// ノードを加える。
		/// </summary>
		public Node AddNode() {
			// Each wrapper is kept in a list so that ClearGraph, Nodes and Edges can reach it.
			Node node = new Node(Module1.CreateNode(this.m_pGraph));
			this.m_vNodes.Add(node);
			return node;
		}
		public Edge AddDirectedEdge(Node pStart, Node pEnd, float fCost) {
			// The Edge constructor registers the new edge with both nodes.
			Edge edge = new Edge(Module1.CreateDirectedEdge(this.m_pGraph, pStart.GetBaseNode(), pEnd.GetBaseNode(), fCost), pStart, pEnd);
			this.m_vEdges.Add(edge);
			return edge;
		}

		/// <summary>
		/// 全てのエッジ、そしてノードを破棄する。
		/// </summary>
		public void ClearGraph() {
			// Edges are disposed while their nodes are still undisposed, because Edge disposal
			// calls back into both nodes. The native graph is cleared last.
			foreach (Edge current in this.m_vEdges) {
				if (current != null) {
					current.Dispose();
				}
			}
			this.m_vEdges.Clear();
			foreach (Node current in this.m_vNodes) {
				if (current != null) {
					current.Dispose();
				}
			}
			this.m_vNodes.Clear();
			Module1.ClearNativeGraph(this.m_pGraph);
		}
		/// <summary>
		/// 全ノード間の最短経路を算出する。
		/// </summary>
		/// <param name="max_path_length"></param>
		/// <param name="computeType"></param>
		public int Compute(Graph.ComputeType computeType, float max_path_length) {
			// For CPU, passes counts the initial round plus one for each RelaxPaths call that
			// returns true. For example, true, true, false gives 3. Every other type returns 1,
			// and a value outside the enum computes nothing.
			int passes = 1;
			switch (computeType) {
			case Graph.ComputeType.CPU:
				Module1.InitializePaths(this.m_pGraph);
				while (Module1.RelaxPaths(this.m_pGraph)) {
					passes++;
				}
				break;
			case Graph.ComputeType.CPU_DIJKSTRA_ORIGINAL:
			case Graph.ComputeType.CPU_DIJKSTRA_PARALLEL:
			case Graph.ComputeType.CPU_DIJKSTRA_BASIC:
				// Only the Dijkstra variants receive max_path_length; the CPU and Floyd-Warshall
				// branches ignore it.
				Module1.ComputeAllPairsParallel(this.m_pGraph, (Graph2.Graph.ComputeType)computeType, max_path_length);
				break;
			case Graph.ComputeType.CPU_FLOYD_WARSHALL:
				Module1.InitializePaths(this.m_pGraph);
				Module1.ComputeShortestPaths(this.m_pGraph);
				break;
			}
			return passes;
		}

		/// <summary>
		/// 全ノード間の最短経路を算出する。
		/// </summary>
		/// <param name="computeType"></param>
		public int Compute(Graph.ComputeType computeType) {
			// Passes float.MaxValue as the length limit.
			return this.Compute(computeType, float.MaxValue);
		}

		/// <summary>
		/// ノード数を取得する。
		/// </summary>
		public uint NodeCount {
			get {
				return (uint)this.m_vNodes.Count;
			}
		}

		/// <summary>
		/// 辺数を取得する。
		/// </summary>
		public uint EdgeCount {
			get {
				return (uint)this.m_vEdges.Count;
			}
		}

		/// <summary>
		/// 頂点の配列を取得する。
		/// </summary>
		public Node[] Nodes {
			get {
				int index = 0;
				// Returns a new array, so changing it does not change the graph's list.
				Node[] result = new Node[this.m_vNodes.Count];
				foreach (Node current in this.m_vNodes) {
					result[index] = current;
					index++;
				}
				return result;
			}
		}

		/// <summary>
		/// 辺の配列を取得する。
		/// </summary>
		public Edge[] Edges {
			get {
				int index = 0;
				Edge[] result = new Edge[this.m_vEdges.Count];
				foreach (Edge current in this.m_vEdges) {
					result[index] = current;
					index++;
				}
				return result;
			}
		}

		/// <summary>
		/// 特定のノード間の最短経路長を取得する。
		/// </summary>
		/// <param name="pTo"></param>
		/// <param name="pFrom"></param>
		public float GetPathLength(Node pFrom, Node pTo) {
			// The distance is looked up by native node ids.
			return Module1.GetShortestDistance(this.m_pGraph, pFrom.GetBaseNode()->Id, pTo.GetBaseNode()->Id);
		}

		/// <summary>
		/// pFromからすべてのノードへの経路の合計を返す
		/// </summary>
		/// <param name="pFrom"></param>
		public float GetAllPathLength(Node pFrom) {
			float sum = 0f;
			foreach (Node current in this.m_vNodes) {
				// A reference comparison skips the source node. For example, with nodes A, B and C
				// and distances 2 and 5 from A, the result is 7.
				if (current != pFrom) {
					sum += Module1.GetShortestDistance(this.m_pGraph, pFrom.GetBaseNode()->Id, current.GetBaseNode()->Id);
				}
			}
			return sum;
		}

		/// <summary>
		/// pFromからすべてのノードへの経路の合計を返す。
		/// </summary>
		/// <param name="positions"></param>
		/// <param name="pFrom"></param>
		/// <param name="distanceThreshold"></param>
		public double GetAllPathLengthWithChilds(Node pFrom, NodePosition[] positions, float distanceThreshold) {
			// Single-threshold overloads wrap the value in a one-element array and return element
			// 0. Overloads without positions pass null.
			return this.GetAllPathLengthWithChilds(pFrom, positions, new float[] {
				distanceThreshold
			})[0];
		}

		/// <summary>
		/// pFromからすべてのノードへの経路の合計を返す。
		/// </summary>
		/// <param name="distanceThresholds"></param>
		/// <param name="pFrom"></param>
		public double[] GetAllPathLengthWithChilds(Node pFrom, float[] distanceThresholds) {
			return this.GetAllPathLengthWithChilds(pFrom, null, distanceThresholds);
		}

		/// <summary>
		/// pFromからすべてのノードへの経路の合計を返す。
		/// </summary>
		/// <param name="pFrom"></param>
		/// <param name="distanceThreshold"></param>
		public double GetAllPathLengthWithChilds(Node pFrom, float distanceThreshold) {
			return this.GetAllPathLengthWithChilds(pFrom, null, new float[] {
				distanceThreshold
			})[0];
		}

		/// <summary>
		/// pFromからすべてのノードへの経路の合計を返す。
		/// </summary>
		/// <param name="pFrom"></param>
		public double GetAllPathLengthWithChilds(Node pFrom) {
			return this.GetAllPathLengthWithChilds(pFrom, float.MaxValue);
		}

		/// <summary>
		/// 各エッジの使用回数を求める。
		/// </summary>
		public void ComputeEdgeUsedCounts() {
			// Writes counts onto the native edges, which Edge.UsedCount and DirectedUsedCount
			// read.
			Module1.CountEdgeUsage(this.m_pGraph);
		}

		/// <summary>
		/// nodesで指定されたノードを経由した時、生じた経路が使用するエッジの使用回数を増やす。
		/// </summary>
		public void ComputeEdgeUsedCountsWithChilds(NodeBetweenness[] nodes, bool increase_only_parents, NodePosition[] positions, float distanceThreshold) {
			// Wraps nodes as a one-element jagged array and the threshold as a one-element array.
			this.ComputeEdgeUsedCountsWithChilds(new NodeBetweenness[][] {
				nodes
			}, increase_only_parents, positions, new float[] {
				distanceThreshold
			});
		}

		/// <summary>
		/// nodesで指定されたノードを経由した時、生じた経路が使用するエッジの使用回数を増やす。
		/// </summary>
		public void ComputeEdgeUsedCountsWithChilds(NodeBetweenness[][] nodesArray, bool increase_only_parents, float[] distanceThresholds) {
			this.ComputeEdgeUsedCountsWithChilds(nodesArray, increase_only_parents, null, distanceThresholds);
		}

		/// <summary>
		/// nodesで指定されたノードを経由した時、生じた経路が使用するエッジの使用回数を増やす。
		/// </summary>
		public void ComputeEdgeUsedCountsWithChilds(NodeBetweenness[] nodes, bool increase_only_parents, float distanceThreshold) {
			this.ComputeEdgeUsedCountsWithChilds(nodes, increase_only_parents, null, distanceThreshold);
		}

		/// <summary>
		/// nodesで指定されたノードを経由した時、生じた経路が使用するエッジの使用回数を増やす。
		/// </summary>
		public void ComputeEdgeUsedCountsWithChilds(NodeBetweenness[] nodes, bool increase_only_parents) {
			this.ComputeEdgeUsedCountsWithChilds(nodes, increase_only_parents, null, float.MaxValue);
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		protected virtual void Dispose(bool explicitDisposing) {
			if (explicitDisposing) {
				this.Dispose_();
				return;
			}
			this.Dispose_common_();
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		private void Dispose_() {
			this.Dispose_common_();
			this.disposed = true;
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		private void Dispose_common_() {
			// Returns early after explicit disposal; the finalizer path never sets disposed.
			if (this.disposed) {
				return;
			}
			// Wrappers are cleared before the native graph is destructed, and the memory is then
			// released with delete to match @new.
			this.ClearGraph();
			Graph2.Graph* pGraph = this.m_pGraph;
			if (pGraph != null) {
				Module1.DestructGraph(pGraph);
				Module1.delete(pGraph);
			}
		}
	}
}
