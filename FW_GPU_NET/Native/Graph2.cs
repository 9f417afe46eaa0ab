/*
 * The native half's data, laid out in unmanaged memory at fixed offsets: a node's ID at 0 and its
 * use counts at 20 and 24; an edge's start and end IDs at 0 and 4, its cost at 8 and its use count
 * at 12; a position's node pointer at 0 and its X and Y at 8 and 16; a betweenness record's node
 * pointer at 0 and its counts at 8 and 12.
 */
using System.Runtime.InteropServices;

namespace Graph2
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct Graph
	{
		public enum ComputeType : int
		{
			Cpu,
			CpuFloydWarshall = 10,
			CpuDijkstraOriginal = 20,
			CpuParallel,
			CpuDijkstraBasic
		}

		/// <summary>The key of the graph's node and edge lists.</summary>
		public int Handle;
		public ComputeType Type;
		/// <summary>The node count that the two path tables below were made for.</summary>
		public int PathNodeCount;
		/// <summary>distances[i * n + j]: the shortest path length from node i to node j.</summary>
		public float* Distances;
		/// <summary>nextNodes[i * n + j]: the node that the path from i to j passes through; -1 for a direct edge.</summary>
		public int* NextNodes;
	}

	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public struct Node
	{
		[FieldOffset(0)] public int Id;
		/// <summary>The node's place in its graph's node list, the row of the path tables.</summary>
		[FieldOffset(4)] public int Index;
		[FieldOffset(20)] public int UsedCount;
		[FieldOffset(24)] public int UsedStepSum;
	}

	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe struct Edge
	{
		[FieldOffset(0)] public int StartId;
		[FieldOffset(4)] public int EndId;
		[FieldOffset(8)] public float Cost;
		[FieldOffset(12)] public int UsedCount;
		[FieldOffset(16)] public Node* Start;
		[FieldOffset(24)] public Node* End;
	}

	[StructLayout(LayoutKind.Explicit, Size = 24)]
	public unsafe struct NodePosition
	{
		[FieldOffset(0)] public Node* Node;
		[FieldOffset(8)] public double X;
		[FieldOffset(16)] public double Y;
	}

	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct NodeBetweenness
	{
		[FieldOffset(0)] public Node* Node;
		[FieldOffset(8)] public int UsedCount;
		[FieldOffset(12)] public int UsedStepSum;
	}
}
