/*
 * Wraps native graph records in managed classes. Node keeps a Graph2.Node pointer that it neither
 * allocates nor frees, reads ID, UsedCount and UsedStepSum through it, and holds managed lists of
 * incoming and outgoing edges plus arbitrary user data. NodePosition and NodeBetweenness each
 * allocate their own native record with Module1.@new, pointing it at a Node's native pointer, and
 * release it with Module1.delete only on explicit Dispose. Before a Node is disposed, every edge
 * must first be detached with RemoveEdge, because its Dispose throws InvalidOperationException
 * while either edge list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
[assembly: AssemblyTitleAttribute("FW_GPU_NET")]
[assembly: AssemblyDescriptionAttribute("")]
[assembly: AssemblyConfigurationAttribute("")]
[assembly: AssemblyCompanyAttribute("")]
[assembly: AssemblyProductAttribute("FW_GPU_NET")]
[assembly: AssemblyCopyrightAttribute("Copyright @  2014")]
[assembly: AssemblyTrademarkAttribute("")]
[assembly: AssemblyCultureAttribute("")]
[assembly: ComVisible(false)]
namespace FW_GPU_NET {
	/// <summary>
	/// 図探索ライブラリの頂点（完全カプセル化のC#ラッパークラス）。
	/// </summary>
	[System.Serializable]
	public unsafe class Node : IDisposable {
		/// <summary>
		/// The native node that every property reads through; Dispose never frees it, so its
		/// lifetime is managed elsewhere.
		/// </summary>
		private Graph2.Node* m_pNode;

		/// <summary>
		/// Outgoing edges in the order AddEdge(…, true) added them; FindNextEdge searches this
		/// list.
		/// </summary>
		private List<Edge> m_vOutgoingEdges;

		private List<Edge> m_vIncomingEdges;

		private object m_pUserData;

		private Node m_pParent;

		private List<Node> m_vChilds;

		private bool disposed;

		/// <summary>
		/// Nodeのbase型のポインタを渡してインスタンスを生成する。
		/// </summary>
		/// <param name="pNode"></param>
		public Node(Graph2.Node* pNode) {
			this.m_pNode = pNode;
			this.m_pUserData = null;
			this.disposed = false;
			this.m_vOutgoingEdges = new List<Edge>();
			this.m_vIncomingEdges = new List<Edge>();
			this.m_vChilds = new List<Node>();
			// Rejects a null pointer because ID, UsedCount, UsedStepSum and FindNextEdge all
			// dereference m_pNode.
			if (pNode == null) {
				throw new ArgumentNullException("pNode");
			}
		}
		/// <summary>
		/// Runs Dispose(false), which swallows the exception raised when edges remain.
		/// </summary>
		~Node() {
			this.Dispose(false);
		}

		/// <summary>
		/// 頂点IDを取得する。
		/// </summary>
		public uint ID {
			get {
				return (uint)this.m_pNode->Id;
			}
		}

		/// <summary>
		/// 辺の配列を得る。Graph.AddDirectedEdge()によって付加された順番で要素が並ぶ。
		/// </summary>
		public Edge[] OutgoingEdges {
			get {
				int index = 0;
				// Copies into a new array, so writing to the returned array leaves the node's own
				// list unchanged; the Edge objects themselves are shared.
				Edge[] result = new Edge[this.m_vOutgoingEdges.Count];
				foreach (Edge Current in this.m_vOutgoingEdges) {
					result[index] = Current;
					index++;
				}
				return result;
			}
		}

		/// <summary>
		/// 辺の配列を得る。Graph.AddDirectedEdge()によって付加された順番で要素が並ぶ。
		/// </summary>
		public Edge[] IncomingEdges {
			get {
				int index = 0;
				Edge[] result = new Edge[this.m_vIncomingEdges.Count];
				foreach (Edge Current in this.m_vIncomingEdges) {
					result[index] = Current;
					index++;
				}
				return result;
			}
		}

		/// <summary>
		/// このノードにおいて、経路算出の際に経由された回数。
		/// </summary>
		public uint UsedCount {
			get {
				return (uint)this.m_pNode->UsedCount;
			}
		}

		/// <summary>
		/// このノードにおいて、経路算出の際に経由されたのべ経路長さ。
		/// </summary>
		public uint UsedStepSum {
			get {
				return (uint)this.m_pNode->UsedStepSum;
			}
		}

		/// <summary>
		/// 親ノードを取得する。
		/// </summary>
		public Node Parent {
			get {
				return this.m_pParent;
			}
		}

		/// <summary>
		/// 子ノードの配列を得る。
		/// </summary>
		public Node[] Childs {
			get {
				int index = 0;
				Node[] result = new Node[this.m_vChilds.Count];
				foreach (Node Current in this.m_vChilds) {
					result[index] = Current;
					index++;
				}
				return result;
			}
		}

		/// <summary>
		/// There is no duplicate check: an edge added twice appears twice and needs two RemoveEdge
		/// calls.
		/// </summary>
		public void AddEdge(Edge pEdge, bool outgoing) {
			if (outgoing) {
				this.m_vOutgoingEdges.Add(pEdge);
				return;
			}
			this.m_vIncomingEdges.Add(pEdge);
		}

		public void RemoveEdge(Edge pEdge, bool outgoing) {
			if (outgoing) {
				// List.Remove drops only the first matching entry and ignores an edge that is not
				// in the list.
				this.m_vOutgoingEdges.Remove(pEdge);
				return;
			}
			this.m_vIncomingEdges.Remove(pEdge);
		}

		/// <summary>
		/// ベースノードへのポインタを返す。
		/// </summary>
		public Graph2.Node* GetBaseNode() {
			return this.m_pNode;
		}

		/// <summary>
		/// 次のノードへ向かう辺を発見する。
		/// </summary>
		/// <param name="pBaseNextNode"></param>
		public Edge FindNextEdge(Graph2.Node* pBaseNextNode) {
			foreach (Edge current in this.m_vOutgoingEdges) {
				// Matches on the end node's native pointer rather than on the wrapper, so the
				// first outgoing edge in insertion order that leads to that native node wins, and
				// null means none does.
				if (current.End.m_pNode != pBaseNextNode) {
					continue;
				}
				return current;
			}
			return null;
		}
		/// <summary>
		/// ユーザーデータの保存領域。なんでも格納できる。
		/// </summary>
		public object UserData {
			get {
				return this.m_pUserData;
			}
			set {
				this.m_pUserData = value;
			}
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		protected virtual void Dispose(bool explicitDisposing) {
			// On explicit disposal the InvalidOperationException from Dispose_common_ reaches the
			// caller, and disposed stays false.
			if (explicitDisposing) {
				this.Dispose_();
				return;
			}
			// A finalizer must not throw: a node that still holds edges is only left as it is.
			try {
				this.Dispose_common_();
			}
			catch (InvalidOperationException) {
			}
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		private void Dispose_() {
			this.Dispose_common_();
			// Set only after both edge checks have passed.
			this.disposed = true;
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		private void Dispose_common_() {
			// The edge lists must be emptied before disposal; for example, a node with one
			// incoming edge left throws here.
			if (this.m_vOutgoingEdges.Count > 0) {
				throw new InvalidOperationException();
			}
			if (this.m_vIncomingEdges.Count > 0) {
				throw new InvalidOperationException();
			}
		}
	}

	/// <summary>
	/// 図探索ライブラリの頂点の座標（完全カプセル化のC#ラッパークラス）。
	/// </summary>
	[System.Serializable]
	public unsafe class NodePosition : IDisposable {
		private Graph2.NodePosition* m_pNode;

		/// <summary>
		/// NodePositionの各値を指定して、インスタンスを生成する。
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="pNode"></param>
		public NodePosition(Node pNode, double x, double y) {
			// If anything inside the try block throws, such as a null pNode, constructed stays
			// false and the finally block frees the block.
			Graph2.NodePosition* ptr = (Graph2.NodePosition*)Module1.@new((uint)sizeof(Graph2.NodePosition));
			bool constructed = false;
			Graph2.NodePosition* position;
			try {
				if (ptr != null) {
					// Stores the node's native pointer rather than the Node wrapper.
					ptr->Node = pNode.GetBaseNode();
					ptr->X = x;
					ptr->Y = y;
				}
				position = ptr;
				constructed = true;
			}
			finally {
				if (!constructed) {
					Module1.delete(ptr);
				}
			}
			// Assigned only once the native record has been filled in.
			this.m_pNode = position;
		}

		/// <summary>
		/// ベースNodePositionへのポインタを返す。
		/// </summary>
		public Graph2.NodePosition* GetBaseNode() {
			return this.m_pNode;
		}

		/// <summary>
		/// X座標を取得する。
		/// </summary>
		public double GetX() {
			return this.m_pNode->X;
		}

		/// <summary>
		/// Y座標を取得する。
		/// </summary>
		public double GetY() {
			return this.m_pNode->Y;
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		protected virtual void Dispose(bool explicitDisposing) {
			// Native memory is released only on explicit Dispose; Dispose(false) does nothing.
			if (explicitDisposing) {
				this.Dispose_();
			}
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		private void Dispose_() {
			Graph2.NodePosition* pNode = this.m_pNode;
			if (pNode != null) {
				Module1.delete(pNode);
				// Clearing the pointer makes a second Dispose call a no-op.
				this.m_pNode = null;
			}
		}
	}

	/// <summary>
	/// 図探索ライブラリのノード経路計算記録（完全カプセル化のC#ラッパークラス）。
	/// </summary>
	[System.Serializable]
	public unsafe class NodeBetweenness : IDisposable {
		private Graph2.NodeBetweenness* m_pNode;

		/// <summary>
		/// NodeBetweennessの各値を指定して、インスタンスを生成する。
		/// </summary>
		/// <param name="pNode"></param>
		public NodeBetweenness(Node pNode) {
			Graph2.NodeBetweenness* ptr = (Graph2.NodeBetweenness*)Module1.@new((uint)sizeof(Graph2.NodeBetweenness));
			bool constructed = false;
			Graph2.NodeBetweenness* betweenness;
			try {
				if (ptr != null) {
					ptr->Node = pNode.GetBaseNode();
					// Both counters start at zero and are exposed read-only through UsedCount and
					// UsedStepSum.
					ptr->UsedCount = 0;
					ptr->UsedStepSum = 0;
				}
				betweenness = ptr;
				constructed = true;
			}
			finally {
				if (!constructed) {
					Module1.delete(ptr);
				}
			}
			this.m_pNode = betweenness;
		}

		/// <summary>
		/// ベースNodeBetweennessへのポインタを返す。
		/// </summary>
		public Graph2.NodeBetweenness* GetBaseNode() {
			return this.m_pNode;
		}

		/// <summary>
		/// このノードにおいて、経路算出の際に経由された回数。
		/// </summary>
		public uint UsedCount {
			get {
				return (uint)this.m_pNode->UsedCount;
			}
		}

		/// <summary>
		/// このノードにおいて、経路算出の際に経由されたのべ経路長さ。
		/// </summary>
		public uint UsedStepSum {
			get {
				return (uint)this.m_pNode->UsedStepSum;
			}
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
			}
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		private void Dispose_() {
			Graph2.NodeBetweenness* pNode = this.m_pNode;
			if (pNode != null) {
				Module1.delete(pNode);
				// Clearing the pointer makes a second Dispose call a no-op.
				this.m_pNode = null;
			}
		}
	}
}
