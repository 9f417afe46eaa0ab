/*
 * Wraps a native edge pointer together with its managed start and end nodes, and registers itself
 * with both nodes when constructed. Cost and DirectedUsedCount read and write the native edge
 * directly. UsedCount also looks up the opposite-direction native edge through Module1 and adds
 * its count. Disposal only detaches the wrapper from its two nodes; no native edge memory is freed
 * here.
 */
using System;
namespace FW_GPU_NET {
	/// <summary>
	/// 図探索ライブラリの辺（完全カプセル化のC#ラッパークラス）。
	/// </summary>
	[System.Serializable]
	public unsafe class Edge : IDisposable {
		/// <summary>
		/// Native edge that Cost and the usage counts read from; it is set once in the constructor.
		/// </summary>
		private Graph2.Edge* m_pEdge;

		private Node m_pStart;

		private Node m_pEnd;

		private object m_pUserData;

		private bool disposed;

		/// <summary>
		/// Edge型のポインタと始点・終点を渡してインスタンスを生成する。
		/// </summary>
		/// <param name="pStart"></param>
		/// <param name="pEdge"></param>
		/// <param name="pEnd"></param>
		public Edge(Graph2.Edge* pEdge, Node pStart, Node pEnd) {
			this.m_pEdge = pEdge;
			this.m_pStart = pStart;
			this.m_pEnd = pEnd;
			this.m_pUserData = null;
			this.disposed = false;
			// The start node is registered with flag true and the end node with flag false, and
			// disposal removes them with the same flags, so the two pairs must stay matched.
			this.m_pStart.AddEdge(this, true);
			this.m_pEnd.AddEdge(this, false);
		}
		~Edge() {
			this.Dispose(false);
		}

		/// <summary>
		/// 辺のコストを取得・指定する。
		/// </summary>
		public float Cost {
			get {
				return this.m_pEdge->Cost;
			}
			set {
				this.m_pEdge->Cost = value;
			}
		}

		/// <summary>
		/// このエッジの始点を取得する。
		/// </summary>
		public Node Start {
			get {
				return this.m_pStart;
			}
		}

		/// <summary>
		/// このエッジの終点を取得する。
		/// </summary>
		public Node End {
			get {
				return this.m_pEnd;
			}
		}

		/// <summary>
		/// このエッジの始点から終点または終点から始点の方向に、経由された合計の回数。
		/// </summary>
		public uint UsedCount {
			get {
				Graph2.Edge* pEdge = this.m_pEdge;
				uint count = (uint)pEdge->UsedCount;
				// The reverse edge is found by swapping the ids. For example, a forward count of 3
				// and a reverse count of 2 give 5; with no reverse edge the result is 3.
				Graph2.Edge* pReverseEdge = Module1.FindEdge(pEdge->EndId, pEdge->StartId);
				if (pReverseEdge != null) {
					count += (uint)pReverseEdge->UsedCount;
				}
				return count;
			}
		}

		/// <summary>
		/// このエッジの始点から終点の方向に、経由された回数。
		/// </summary>
		public uint DirectedUsedCount {
			get {
				return (uint)this.m_pEdge->UsedCount;
			}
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
			// Only explicit disposal marks the wrapper disposed; the finalizer path just detaches
			// it from its nodes.
			if (explicitDisposing) {
				this.Dispose_Connected_();
				return;
			}
			this.Dispose_Connected_common_();
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		private void Dispose_Connected_() {
			this.Dispose_Connected_common_();
			this.disposed = true;
		}

		/// <summary>
		/// Dispose実装用。
		/// </summary>
		private void Dispose_Connected_common_() {
			this.m_pStart.RemoveEdge(this, true);
			this.m_pEnd.RemoveEdge(this, false);
		}
	}
}
