/*
 * The native half of the graph library, in C# over unmanaged memory: nodes, edges and the two
 * all-pairs path tables live in memory from @new, so that the wrappers can read them through
 * their pointers; each graph's node and edge lists are kept in a table keyed by its handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Graph2;

internal static unsafe partial class Module1
{
	/// <summary>
	/// The bookkeeping for one graph. Each node's Index is its position in Nodes, and that index is
	/// the row and column used in the path tables. IndexOfId maps a node ID back to that index.
	/// </summary>
	private class GraphData
	{
		public readonly List<IntPtr> Nodes = new List<IntPtr>();
		public readonly Dictionary<int, int> IndexOfId = new Dictionary<int, int>();
		public readonly List<IntPtr> Edges = new List<IntPtr>();
	}

	/// <summary>
	/// Maps each graph handle to its data. Code that reads or changes this map locks on the map
	/// itself.
	/// </summary>
	private static readonly Dictionary<int, GraphData> Graphs = new Dictionary<int, GraphData>();
	/// <summary>Every edge by its start and end node IDs, which are unique across graphs.</summary>
	private static readonly Dictionary<long, IntPtr> EdgesByIds = new Dictionary<long, IntPtr>();
	/// <summary>
	/// Graph handles are issued under the Graphs lock and start at 1. Node IDs come from one
	/// counter shared by all graphs, so an ID never repeats between graphs.
	/// </summary>
	private static int lastGraphHandle;
	private static int lastNodeId;

	/// <summary>
	/// Allocates unmanaged memory and zero-fills it. New nodes and edges therefore start with zero
	/// counters and null pointers, and new tables start at zero.
	/// </summary>
	internal static void* @new(uint size)
	{
		IntPtr memory = Marshal.AllocHGlobal((int)size);
		byte* bytes = (byte*)memory;
		for (uint i = 0; i < size; i++)
			bytes[i] = 0;
		return (void*)memory;
	}

	/// <summary>
	/// Null is ignored, so callers can free path tables that were never allocated.
	/// </summary>
	internal static void delete(void* memory)
	{
		if (memory != null)
			Marshal.FreeHGlobal((IntPtr)memory);
	}

	/// <summary>
	/// Float.MaxValue marks an unreachable pair. The path code compares against it exactly.
	/// </summary>
	internal static float InfiniteCost()
	{
		return float.MaxValue;
	}

	/// <summary>
	/// The lock covers only the lookup; the returned lists are used without it. An unknown handle
	/// makes the dictionary indexer throw KeyNotFoundException.
	/// </summary>
	private static GraphData DataOf(Graph* graph)
	{
		lock (Graphs)
			return Graphs[graph->Handle];
	}

	/// <summary>
	/// Packs the start ID into the high 32 bits and the end ID into the low 32 bits. The cast to
	/// uint stops a negative end ID from sign-extending over the start ID. For example, start 1 and
	/// end 2 give 4294967298.
	/// </summary>
	private static long IdPair(int startId, int endId)
	{
		return ((long)startId << 32) | (uint)endId;
	}

	internal static Graph* ConstructGraph(Graph* graph)
	{
		lock (Graphs)
		{
			graph->Handle = ++lastGraphHandle;
			Graphs.Add(graph->Handle, new GraphData());
		}
		return graph;
	}

	/// <summary>
	/// Index is read from Count before the pointer is added, so it equals the node's position in
	/// Nodes.
	/// </summary>
	internal static Graph2.Node* CreateNode(Graph* graph)
	{
		GraphData data = DataOf(graph);
		Graph2.Node* node = (Graph2.Node*)@new((uint)sizeof(Graph2.Node));
		node->Id = Interlocked.Increment(ref lastNodeId);
		node->Index = data.Nodes.Count;
		data.IndexOfId.Add(node->Id, node->Index);
		data.Nodes.Add((IntPtr)node);
		return node;
	}

	/// <summary>
	/// Every edge joins the graph's Edges list, including a second edge between the same two nodes.
	/// Only the first edge for a start/end pair is registered in EdgesByIds, so FindEdge returns
	/// that first one.
	/// </summary>
	internal static Graph2.Edge* CreateDirectedEdge(Graph* graph, Graph2.Node* start, Graph2.Node* end, float cost)
	{
		Graph2.Edge* edge = (Graph2.Edge*)@new((uint)sizeof(Graph2.Edge));
		edge->StartId = start->Id;
		edge->EndId = end->Id;
		edge->Cost = cost;
		edge->Start = start;
		edge->End = end;
		DataOf(graph).Edges.Add((IntPtr)edge);
		lock (EdgesByIds)
		{
			if (!EdgesByIds.ContainsKey(IdPair(start->Id, end->Id)))
				EdgesByIds.Add(IdPair(start->Id, end->Id), (IntPtr)edge);
		}
		return edge;
	}

	/// <summary>The edge from the node with startId to the node with endId, or null.</summary>
	internal static Graph2.Edge* FindEdge(int startId, int endId)
	{
		IntPtr edge;
		lock (EdgesByIds)
			return EdgesByIds.TryGetValue(IdPair(startId, endId), out edge) ? (Graph2.Edge*)edge : null;
	}

	/// <summary>
	/// A registry entry is removed only when it points at this exact edge, because a later
	/// duplicate edge was never registered. Node memory is freed after the edges, and the path
	/// tables are kept.
	/// </summary>
	internal static void ClearNativeGraph(Graph* graph)
	{
		GraphData data = DataOf(graph);
		lock (EdgesByIds)
		{
			foreach (IntPtr edge in data.Edges)
			{
				long key = IdPair(((Graph2.Edge*)edge)->StartId, ((Graph2.Edge*)edge)->EndId);
				IntPtr registered;
				if (EdgesByIds.TryGetValue(key, out registered) && registered == edge)
					EdgesByIds.Remove(key);
				delete((void*)edge);
			}
		}
		foreach (IntPtr node in data.Nodes)
			delete((void*)node);
		data.Edges.Clear();
		data.Nodes.Clear();
		data.IndexOfId.Clear();
	}

	/// <summary>
	/// Clearing must run while the handle is still in Graphs, because DataOf looks it up. That is
	/// why the handle is removed last.
	/// </summary>
	internal static void DestructGraph(Graph* graph)
	{
		ClearNativeGraph(graph);
		delete(graph->Distances);
		delete(graph->NextNodes);
		graph->Distances = null;
		graph->NextNodes = null;
		lock (Graphs)
			Graphs.Remove(graph->Handle);
	}

	/// <summary>Makes the path tables fit the node count, and returns it.</summary>
	private static int PreparePathTables(Graph* graph)
	{
		// The tables are square and row-major: the cell for row i and column j is i * n + j, so
		// with n = 3, row 1 and column 2 is cell 5. They are reallocated only when the node count
		// changes. Otherwise the old contents remain until the caller overwrites them.
		int nodeCount = DataOf(graph).Nodes.Count;
		if (graph->Distances == null || graph->PathNodeCount != nodeCount)
		{
			delete(graph->Distances);
			delete(graph->NextNodes);
			graph->Distances = (float*)@new((uint)(nodeCount * sizeof(float) * nodeCount));
			graph->NextNodes = (int*)@new((uint)(nodeCount * sizeof(int) * nodeCount));
			graph->PathNodeCount = nodeCount;
		}
		return nodeCount;
	}

	/// <summary>Starts the path tables from the edges alone: their costs, zero on the diagonal, infinite elsewhere.</summary>
	internal static void InitializePaths(Graph* graph)
	{
		// i / n == i % n picks the diagonal; with n = 3, cell 4 gives 1 == 1 and is set to 0.
		// NextNodes is set to -1, meaning no intermediate node. Edge costs only ever lower a cell,
		// so among parallel edges the cheapest cost is kept.
		int nodeCount = PreparePathTables(graph);
		float* distances = graph->Distances;
		int* nextNodes = graph->NextNodes;
		for (int i = 0; i < nodeCount * nodeCount; i++)
		{
			distances[i] = i / nodeCount == i % nodeCount ? 0f : InfiniteCost();
			nextNodes[i] = -1;
		}
		foreach (IntPtr pointer in DataOf(graph).Edges)
		{
			Graph2.Edge* edge = (Graph2.Edge*)pointer;
			int cell = edge->Start->Index * nodeCount + edge->End->Index;
			if (edge->Cost < distances[cell])
				distances[cell] = edge->Cost;
		}
	}

	/// <summary>Floyd–Warshall over the tables that InitializePaths started.</summary>
	internal static void ComputeShortestPaths(Graph* graph)
	{
		// Uses PathNodeCount and the existing tables without resizing, so InitializePaths must run
		// first. Rows where i cannot reach k are skipped. The sum is formed in double, so an
		// unreachable k→j at float.MaxValue stays above any finite cost instead of rounding down.
		// NextNodes records k as the intermediate node that GetPathIndices later splits on.
		graph->Type = Graph.ComputeType.CpuFloydWarshall;
		int nodeCount = graph->PathNodeCount;
		int* nextNodes = graph->NextNodes;
		float* distances = graph->Distances;
		for (int k = 0; k < nodeCount; k++)
		{
			for (int i = 0; i < nodeCount; i++)
			{
				float viaCost = distances[i * nodeCount + k];
				if (viaCost != InfiniteCost())
				{
					for (int j = 0; j < nodeCount; j++)
					{
						double candidate = (double)distances[k * nodeCount + j] + viaCost;
						if (candidate < distances[i * nodeCount + j])
						{
							distances[i * nodeCount + j] = (float)candidate;
							nextNodes[i * nodeCount + j] = k;
						}
					}
				}
			}
		}
	}

	/// <summary>One pass that shortens every path through each other node; true while something changed.</summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool RelaxPaths(Graph* graph)
	{
		// Pairs where k equals i or j are skipped, and unreachable legs are skipped explicitly.
		// Updates are made in place, so later cells in the same pass already see the shortened
		// distances. A caller repeats passes until this returns false.
		graph->Type = Graph.ComputeType.Cpu;
		int nodeCount = graph->PathNodeCount;
		bool changed = false;
		float* distances = graph->Distances;
		int* nextNodes = graph->NextNodes;
		for (int k = 0; k < nodeCount; k++)
		{
			for (int i = 0; i < nodeCount; i++)
			{
				if (k == i)
				{
					continue;
				}
				for (int j = 0; j < nodeCount; j++)
				{
					if (j == i || k == j)
					{
						continue;
					}
					float toTarget = distances[k * nodeCount + j];
					if (toTarget == InfiniteCost())
					{
						continue;
					}
					float toVia = distances[i * nodeCount + k];
					if (toVia == InfiniteCost())
					{
						continue;
					}
					float candidate = (float)((double)toVia + toTarget);
					if (candidate < distances[i * nodeCount + j])
					{
						distances[i * nodeCount + j] = candidate;
						nextNodes[i * nodeCount + j] = k;
						changed = true;
					}
				}
			}
		}
		return changed;
	}

	/// <summary>
	/// Dijkstra from every node, paths no longer than max_path_length; CpuParallel runs the
	/// sources in parallel.
	/// </summary>
	internal static void ComputeAllPairsParallel(Graph* graph, Graph.ComputeType type, float max_path_length)
	{
		// Adjacency lists are built once and only read afterwards. Each source writes only its own
		// row of Distances and NextNodes, which lets CpuParallel run the sources concurrently.
		graph->Type = type;
		int nodeCount = PreparePathTables(graph);
		var adjacency = new List<KeyValuePair<int, float>>[nodeCount];
		for (int i = 0; i < nodeCount; i++)
			adjacency[i] = new List<KeyValuePair<int, float>>();
		foreach (IntPtr pointer in DataOf(graph).Edges)
		{
			Graph2.Edge* edge = (Graph2.Edge*)pointer;
			adjacency[edge->Start->Index].Add(new KeyValuePair<int, float>(edge->End->Index, edge->Cost));
		}
		float* distances = graph->Distances;
		int* nextNodes = graph->NextNodes;
		Action<int> fromSource = source =>
		{
			float* row = distances + source * nodeCount;
			int* via = nextNodes + source * nodeCount;
			for (int j = 0; j < nodeCount; j++)
			{
				row[j] = InfiniteCost();
				via[j] = -1;
			}
			row[source] = 0f;
			// The comparer orders by distance and then by node index. Without the index, two nodes
			// at the same distance would compare equal and the SortedSet would keep only one of
			// them.
			var queue = new SortedSet<KeyValuePair<float, int>>(Comparer<KeyValuePair<float, int>>.Create(
				(a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : a.Value.CompareTo(b.Value)));
			queue.Add(new KeyValuePair<float, int>(0f, source));
			while (queue.Count > 0)
			{
				KeyValuePair<float, int> nearest = queue.Min;
				queue.Remove(nearest);
				int u = nearest.Value;
				foreach (KeyValuePair<int, float> next in adjacency[u])
				{
					float candidate = (float)((double)row[u] + next.Value);
					// A path longer than max_path_length is never recorded, so its target stays at
					// InfiniteCost.
					if (candidate < row[next.Key] && candidate <= max_path_length)
					{
						// A decrease-key done by hand: the old distance/node pair is removed
						// before the new one is added. If the node was never queued, Remove simply
						// finds nothing.
						queue.Remove(new KeyValuePair<float, int>(row[next.Key], next.Key));
						row[next.Key] = candidate;
						// Records the node just before the target, or -1 when the target is
						// reached straight from the source.
						via[next.Key] = u == source ? -1 : u;
						queue.Add(new KeyValuePair<float, int>(candidate, next.Key));
					}
				}
			}
		};
		if (type == Graph.ComputeType.CpuParallel)
			Parallel.For(0, nodeCount, fromSource);
		else
			for (int source = 0; source < nodeCount; source++)
				fromSource(source);
	}

	/// <summary>
	/// Node IDs are mapped to table indices through IndexOfId, and an unknown ID throws. The tables
	/// must have been computed after the last node was added.
	/// </summary>
	internal static float GetShortestDistance(Graph* graph, int fromId, int toId)
	{
		GraphData data = DataOf(graph);
		int n = graph->PathNodeCount;
		return graph->Distances[data.IndexOfId[fromId] * n + data.IndexOfId[toId]];
	}

	/// <summary>
	/// The straight-line distance between two positions; for example, (0,0) and (3,4) give 5.
	/// </summary>
	internal static double ComputeDistance(Graph* graph, Graph2.NodePosition* first, Graph2.NodePosition* second)
	{
		double dy = first->Y - second->Y;
		double dx = first->X - second->X;
		return Math.Sqrt(dx * dx + dy * dy);
	}

	internal static Graph2.Node* NodeAt(Graph* graph, int index)
	{
		return (Graph2.Node*)DataOf(graph).Nodes[index];
	}

	/// <summary>The node indices of the shortest path from node index i to j; empty when there is none.</summary>
	internal static List<int> GetPathIndices(Graph* graph, int from, int to)
	{
		int n = graph->PathNodeCount;
		var path = new List<int>();
		if (from == to || graph->Distances[from * n + to] == InfiniteCost())
			return path;
		path.Add(from);
		var pending = new Stack<KeyValuePair<int, int>>();
		pending.Push(new KeyValuePair<int, int>(from, to));
		while (pending.Count > 0)
		{
			KeyValuePair<int, int> part = pending.Pop();
			int k = graph->NextNodes[part.Key * n + part.Value];
			if (k < 0 || k == part.Key || k == part.Value)
			{
				path.Add(part.Value);
				continue;
			}
			pending.Push(new KeyValuePair<int, int>(k, part.Value));
			pending.Push(new KeyValuePair<int, int>(part.Key, k));
		}
		return path;
	}

	/// <summary>Counts one use on each edge of the path and on each node inside it, with the path's step count.</summary>
	internal static void CountPathUsage(Graph* graph, List<int> path, bool countEdges)
	{
		// An empty path gives steps = -1, and the loop does nothing. The p > 0 check counts each
		// node that starts a step after the first one, which is every interior node, while both
		// endpoints are left out. Counters are updated with Interlocked operations.
		int steps = path.Count - 1;
		for (int p = 0; p < steps; p++)
		{
			Graph2.Node* start = NodeAt(graph, path[p]);
			Graph2.Node* end = NodeAt(graph, path[p + 1]);
			if (countEdges)
			{
				Graph2.Edge* edge = CheapestEdge(graph, start, end);
				if (edge != null)
					Interlocked.Increment(ref edge->UsedCount);
			}
			if (p > 0)
			{
				Interlocked.Increment(ref start->UsedCount);
				Interlocked.Add(ref start->UsedStepSum, steps);
			}
		}
	}

	/// <summary>
	/// A linear scan over all edges. Among parallel edges the lowest cost wins, and on equal cost
	/// the first one in the list is kept.
	/// </summary>
	private static Graph2.Edge* CheapestEdge(Graph* graph, Graph2.Node* start, Graph2.Node* end)
	{
		Graph2.Edge* best = null;
		foreach (IntPtr pointer in DataOf(graph).Edges)
		{
			Graph2.Edge* edge = (Graph2.Edge*)pointer;
			if (edge->Start == start && edge->End == end && (best == null || edge->Cost < best->Cost))
				best = edge;
		}
		return best;
	}

	/// <summary>Counts, from zero, how many shortest paths between all node pairs use each edge and node.</summary>
	internal static void CountEdgeUsage(Graph* graph)
	{
		// Counters are reset before counting. Every ordered pair is visited; pairs with i == j
		// give empty paths and add nothing. The path tables must already be computed.
		GraphData data = DataOf(graph);
		foreach (IntPtr edge in data.Edges)
			((Graph2.Edge*)edge)->UsedCount = 0;
		foreach (IntPtr node in data.Nodes)
		{
			((Graph2.Node*)node)->UsedCount = 0;
			((Graph2.Node*)node)->UsedStepSum = 0;
		}
		int n = graph->PathNodeCount;
		for (int i = 0; i < n; i++)
			for (int j = 0; j < n; j++)
				CountPathUsage(graph, GetPathIndices(graph, i, j), true);
	}
}
