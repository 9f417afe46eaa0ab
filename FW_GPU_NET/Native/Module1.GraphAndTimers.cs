/*
 * Reads and writes the graph library's native structures through raw byte offsets: a sampling
 * timer, growable lists held as three pointers, edges linked to their nodes, and the setup of the
 * all-pairs shortest-path run. A Timer holds only a pointer to a 436-byte TimerImpl. CreateTimer
 * allocates and initializes it, RecordTimerSample and GetAverageSample work on it, and
 * DestroyTimer frees it. Every list helper shares one layout and one append pattern, differing
 * only in element type and growth routine. Each Destruct or Delete helper runs its own cleanup, if
 * any, and frees memory only when bit 0 of flags is set.
 */
using System;
using System.Runtime.InteropServices;

using Graph2;

internal unsafe partial class Module1
{
  /// <summary>
  /// The upper bound on element count that MaxAllocationCount and MaxElementCount both return,
  /// whatever allocator they are given.
  /// </summary>
  private const uint MaxContainerProxyCount = 178956970u;

  /// <summary>
  /// A list is three pointers: the first element at offset 0, one past the last used element at 4,
  /// and one past the allocated capacity at 8; the count is last minus first.
  /// </summary>
  private const int VectorLastOffset = 4;
  private const int VectorEndOffset = 8;

  /// <summary>
  /// TimerImpl layout: the first 400 bytes are a ring of 100 uint samples, followed by the ring
  /// index, the sample count, the device caps, the start time, the name pointer and the print flag,
  /// 436 bytes in all.
  /// </summary>
  private const int TimerSampleCapacity = 100;
  private const int TimerMaxSampleCount = 65535;
  private const int TimerSampleIndexOffset = 400;
  private const int TimerSampleCountOffset = 404;
  private const int TimerCapsOffset = 408;
  private const int TimerStartTimeOffset = 416;
  private const int TimerNameOffset = 428;
  private const int TimerPrintResultOffset = 432;
  private const uint TimerImplSize = 436u;

  /// <summary>
  /// Offsets inside an edge as this file reads them: the start node pointer at 0, then the end
  /// node, the cost and the use count.
  /// </summary>
  private const int EdgeEndOffset = 4;
  private const int EdgeCostOffset = 8;
  private const int EdgeUsageOffset = 12;

  private const int PositionXOffset = 8;
  private const int PositionYOffset = 16;

  /// <summary>
  /// Offsets inside the native graph of the distance table, the next-node table and the compute
  /// type, used by ComputeAllPairsParallel.
  /// </summary>
  private const int GraphDistancesOffset = 52;
  private const int GraphNextNodesOffset = 56;
  private const int GraphComputeTypeOffset = 64;

  /// <summary>
  /// Compares only the first 4 bytes of each value, read as ints.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsSameValue(std.ce* left, std.ce* _Right)
  {
    return *(int*)left == *(int*)_Right;
  }

  internal static uint MaxAllocationCount(std.mu* _Al)
  {
    return MaxContainerProxyCount;
  }

  /// <summary>
  /// Does nothing; target keeps its value.
  /// </summary>
  internal static void NoOpAssign(std.ce* target, std.ce* source)
  {
  }

  internal static uint MaxElementCount(std.mu* allocator)
  {
    return MaxContainerProxyCount;
  }

  /// <summary>
  /// Copies the two ints at offsets 0 and 4 from _V0 into _Ptr; a null _Ptr means there is no slot,
  /// so nothing is written.
  /// </summary>
  internal static void ConstructPair(std.mu* _Al, std.hn* _Ptr, std.oe* _V0)
  {
    if (_Ptr != null)
    {
      *(int*)_Ptr = *(int*)_V0;
      *(int*)((byte*)_Ptr + 4) = *(int*)((byte*)_V0 + 4);
    }
  }

  /// <summary>
  /// Returns _Node unchanged; tree and value are not read.
  /// </summary>
  internal static std.HashNode* PassThroughNode(std.hb* tree, std.HashNode* _Node, std.hn* value)
  {
    return _Node;
  }

  /// <summary>
  /// Copies the pointer held by _V0 into the slot at _Ptr, unless the slot address is null.
  /// </summary>
  internal static void AssignBetweennessIfSet(std.BetweennessAllocator* allocator, NodeBetweenness** _Ptr, NodeBetweenness** _V0)
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }
  }

  /// <summary>
  /// Nothing is released: the pointed-to NodeBetweenness record is left alone.
  /// </summary>
  internal static void ReleaseBetweennessKs(std.BetweennessAllocator* allocator, NodeBetweenness** _Ptr)
  {
  }

  /// <summary>
  /// The same null-checked two-int copy as ConstructPair.
  /// </summary>
  internal static void ConstructPairChecked(std.mu* allocator, std.hn* _Ptr, std.oe* _V0)
  {
    if (_Ptr != null)
    {
      *(int*)_Ptr = *(int*)_V0;
      *(int*)((byte*)_Ptr + 4) = *(int*)((byte*)_V0 + 4);
    }
  }

  /// <summary>
  /// Returns the slot address it was given.
  /// </summary>
  internal static NodeBetweenness** AddressOfBetweenness(NodeBetweenness** _Arg)
  {
    return _Arg;
  }

  /// <summary>
  /// The same null-checked pointer copy as AssignBetweennessIfSet.
  /// </summary>
  internal static void AssignBetweennessSlot(std.NodeBetweennessAllocator* _Al, NodeBetweenness** _Ptr, NodeBetweenness** _V0)
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }
  }

  internal static void ReleaseBetweennessSlot(std.NodeBetweennessAllocator* _Al, NodeBetweenness** _Ptr)
  {
  }

  /// <summary>
  /// Again a null-checked pointer copy into the slot.
  /// </summary>
  internal static void CopyBetweennessSlot(std.NodeBetweennessAllocator* allocator, NodeBetweenness** _Ptr, NodeBetweenness** _Val)
  {
    if (_Ptr != null)
    {
      *_Ptr = *_Val;
    }
  }

  /// <summary>
  /// The two-int copy of ConstructPair without the null check, so target must point to writable
  /// memory; returns target.
  /// </summary>
  internal static std.hn* CopyPair(std.hn* target, std.oe* _Right, void** unused)
  {
    *(int*)target = *(int*)_Right;
    *(int*)((byte*)target + 4) = *(int*)((byte*)_Right + 4);
    return target;
  }

  internal static void DestroyBetweennessSlot(std.NodeBetweennessAllocator* allocator, NodeBetweenness** _Ptr)
  {
  }

  /// <summary>
  /// Like EdgeSlotAddress below, returns the slot address it was given.
  /// </summary>
  internal static Node** NodeSlotAddress(Node** _Arg)
  {
    return _Arg;
  }

  internal static Edge** EdgeSlotAddress(Edge** _Arg)
  {
    return _Arg;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool AreIntsEqual(int* _Left, int* _Right)
  {
    return *_Left == *_Right;
  }

  internal static int InvalidIndex()
  {
    return -1;
  }

  /// <summary>
  /// Clears the sample count and ring index, stores the name pointer (not a copy) and the print
  /// flag, fills the device caps, and asks for 1 ms timer resolution; the start time is written
  /// only when timeBeginPeriod returns 0, which means success.
  /// </summary>
  internal static TimerImpl* InitializeTimer(TimerImpl* timer, sbyte* name_, [MarshalAs(UnmanagedType.U1)] bool print_erg)
  {
    *(bool*)((byte*)timer + TimerPrintResultOffset) = print_erg;
    *(sbyte**)((byte*)timer + TimerNameOffset) = name_;
    *(int*)((byte*)timer + TimerSampleCountOffset) = 0;
    *(int*)((byte*)timer + TimerSampleIndexOffset) = 0;
    timeGetDevCaps((timecaps_tag*)((byte*)timer + TimerCapsOffset), 8u);
    if (timeBeginPeriod(1u) == 0u)
    {
      *(uint*)((byte*)timer + TimerStartTimeOffset) = timeGetTime();
    }
    return timer;
  }

  /// <summary>
  /// Milliseconds since the start time; unsigned subtraction stays right across one wrap of
  /// timeGetTime, e.g. start 4294967290 and now 10 give 16.
  /// </summary>
  internal static uint ElapsedMilliseconds(TimerImpl* timer)
  {
    return timeGetTime() - *(uint*)((byte*)timer + TimerStartTimeOffset);
  }

  /// <summary>
  /// Clears the samples, then ends and begins the 1 ms period again so each timeBeginPeriod stays
  /// paired with a timeEndPeriod, and restarts the start time if the new begin succeeds.
  /// </summary>
  internal static void ResetTimer(TimerImpl* timer)
  {
    *(int*)((byte*)timer + TimerSampleCountOffset) = 0;
    *(int*)((byte*)timer + TimerSampleIndexOffset) = 0;
    timeEndPeriod(1u);
    if (timeBeginPeriod(1u) == 0u)
    {
      *(uint*)((byte*)timer + TimerStartTimeOffset) = timeGetTime();
    }
  }

  /// <summary>
  /// Stores elapsed milliseconds divided by percent, rounded to the nearest integer, in the ring
  /// slot at the current index; e.g. 250 ms at percent 0.5 stores 500.
  /// </summary>
  internal static void RecordSample(TimerImpl* timer, float percent)
  {
    int count = *(int*)((byte*)timer + TimerSampleCountOffset);
    // The count saturates at 65535 instead of wrapping, while the ring keeps only the latest 100
    // samples.
    if (count < TimerMaxSampleCount)
    {
      *(int*)((byte*)timer + TimerSampleCountOffset) = count + 1;
    }
    uint elapsed = timeGetTime() - *(uint*)((byte*)timer + TimerStartTimeOffset);
    int index = *(int*)((byte*)timer + TimerSampleIndexOffset);
    ((uint*)timer)[index] = (uint)Math.Floor((double)elapsed / (double)percent + 0.5);
    index = index + 1;
    // Wraps index 100 back to 0, so the next sample overwrites the oldest slot.
    if (index >= TimerSampleCapacity)
    {
      index = index - TimerSampleCapacity;
    }
    *(int*)((byte*)timer + TimerSampleIndexOffset) = index;
  }

  /// <summary>
  /// Averages the filled slots. Under 100 recorded samples the ring index equals the number filled,
  /// since both start at 0 and rise together; from 100 on, all slots are used. The mean is rounded
  /// to nearest, e.g. 10, 11 and 13 give 34 / 3 ≈ 11.33, so 11.
  /// </summary>
  internal static uint ComputeAverageSample(TimerImpl* timer)
  {
    int count;
    if (*(int*)((byte*)timer + TimerSampleCountOffset) < TimerSampleCapacity)
    {
      count = *(int*)((byte*)timer + TimerSampleIndexOffset);
    }
    else
    {
      count = TimerSampleCapacity;
    }
    uint sum = 0u;
    for (int i = 0; i < count; i++)
    {
      sum = sum + ((uint*)timer)[i];
    }
    // With no samples count is 0, the division is skipped and 0 is returned.
    if (count > 0)
    {
      sum = (uint)Math.Floor((double)sum / (double)count + 0.5);
    }
    return sum;
  }

  /// <summary>
  /// Allocates a TimerImpl, initializes it with no name and printing on, and stores it in the
  /// Timer. If initialization throws, constructed is still false, so the finally block frees the
  /// allocation and the exception goes on with the Timer untouched; a null allocation leaves the
  /// Timer holding null.
  /// </summary>
  internal static Timer* CreateTimer(Timer* timer)
  {
    TimerImpl* impl = (TimerImpl*)@new(TimerImplSize);
    TimerImpl* created = null;
    bool constructed = false;
    try
    {
      if (impl != null)
      {
        created = InitializeTimer(impl, null, true);
      }
      constructed = true;
    }
    finally
    {
      if (!constructed)
      {
        delete((void*)impl);
      }
    }
    *(TimerImpl**)timer = created;
    return timer;
  }

  /// <summary>
  /// As the overload above, with the caller's name and print flag.
  /// </summary>
  internal static Timer* CreateTimer(Timer* timer, sbyte* name_, [MarshalAs(UnmanagedType.U1)] bool print_erg)
  {
    TimerImpl* impl = (TimerImpl*)@new(TimerImplSize);
    TimerImpl* created = null;
    bool constructed = false;
    try
    {
      if (impl != null)
      {
        created = InitializeTimer(impl, name_, print_erg);
      }
      constructed = true;
    }
    finally
    {
      if (!constructed)
      {
        delete((void*)impl);
      }
    }
    *(TimerImpl**)timer = created;
    return timer;
  }

  /// <summary>
  /// Runs czp on the implementation and frees it, then nulls the Timer's pointer, so a second call
  /// finds null and does nothing.
  /// </summary>
  internal static void DestroyTimer(Timer* timer)
  {
    TimerImpl* impl = *(TimerImpl**)timer;
    if (impl != null)
    {
      czp(impl);
      delete((void*)impl);
    }
    *(TimerImpl**)timer = null;
  }

  internal static void* DestructTimerImpl(TimerImpl* timer, uint flags)
  {
    czp(timer);
    if ((flags & 1u) != 0u)
    {
      delete((void*)timer);
    }
    return (void*)timer;
  }

  /// <summary>
  /// Same as ElapsedMilliseconds, reached through the Timer's pointer, which must not be null;
  /// RestartTimer, RecordTimerSample and GetAverageSample likewise forward to the implementation.
  /// </summary>
  internal static uint GetElapsedTime(Timer* timer)
  {
    TimerImpl* impl = *(TimerImpl**)timer;
    return timeGetTime() - *(uint*)((byte*)impl + TimerStartTimeOffset);
  }

  internal static void RestartTimer(Timer* timer)
  {
    ResetTimer(*(TimerImpl**)timer);
  }

  internal static void RecordTimerSample(Timer* timer, float percent)
  {
    RecordSample(*(TimerImpl**)timer, percent);
  }

  internal static uint GetAverageSample(Timer* timer)
  {
    return ComputeAverageSample(*(TimerImpl**)timer);
  }

  internal static void ReleaseVectorHeader(std.vy* header)
  {
  }

  /// <summary>
  /// Forwards to the int overload and reads the incremented value back as unsigned.
  /// </summary>
  internal static uint InterlockedIncrement(uint* Addend)
  {
    return (uint)InterlockedIncrement((int*)Addend);
  }

  /// <summary>
  /// Registers dbw through _atexit_m to run at process exit.
  /// </summary>
  internal static void RegisterExitHandler()
  {
    _atexit_m((delegate*<void>)&dbw);
  }

  /// <summary>
  /// Stores the node pointer at offset 0 and zeroes the ints at offsets 4 and 8; the record itself
  /// is not allocated here.
  /// </summary>
  internal static NodeBetweenness* InitBetweenness(NodeBetweenness* betweenness, Node* node)
  {
    *(Node**)betweenness = node;
    *(int*)((byte*)betweenness + 4) = 0;
    *(int*)((byte*)betweenness + 8) = 0;
    return betweenness;
  }

  internal static void DestroyBetweenness(NodeBetweenness* betweenness)
  {
  }

  /// <summary>
  /// Writes the node at 0 and X and Y at 8 and 16, the layout of Graph2.NodePosition.
  /// </summary>
  internal static NodePosition* InitNodePosition(NodePosition* position, Node* node, double x, double y)
  {
    *(Node**)position = node;
    *(double*)((byte*)position + PositionXOffset) = x;
    *(double*)((byte*)position + PositionYOffset) = y;
    return position;
  }

  internal static void DestroyNodePosition(NodePosition* position)
  {
  }

  /// <summary>
  /// Stores both end nodes and the cost and zeroes the use count. It then calls csb on the start
  /// node with true and on the end node with false, reading the end back from the edge just
  /// written.
  /// </summary>
  internal static Edge* InitEdge(Edge* edge, Node* pStart, Node* pEnd, float fCost)
  {
    *(Node**)edge = pStart;
    *(Node**)((byte*)edge + EdgeEndOffset) = pEnd;
    *(float*)((byte*)edge + EdgeCostOffset) = fCost;
    *(int*)((byte*)edge + EdgeUsageOffset) = 0;
    csb(pStart, edge, true);
    csb(*(Node**)((byte*)edge + EdgeEndOffset), edge, false);
    return edge;
  }

  /// <summary>
  /// Calls csc with the same nodes and flags that InitEdge passed to csb, start first.
  /// </summary>
  internal static void UnlinkEdge(Edge* edge)
  {
    csc(*(Node**)edge, edge, true);
    csc(*(Node**)((byte*)edge + EdgeEndOffset), edge, false);
  }

  /// <summary>
  /// Adds this edge's use count to that of the edge csd finds from end back to start, if any; e.g.
  /// 3 and 5 give 8, and with no such edge the result is 3.
  /// </summary>
  internal static uint GetCombinedEdgeCost(Edge* edge)
  {
    uint cost = *(uint*)((byte*)edge + EdgeUsageOffset);
    Edge* reverse = csd(*(Node**)((byte*)edge + EdgeEndOffset), *(Node**)edge);
    if (reverse != null)
    {
      cost = *(uint*)((byte*)reverse + EdgeUsageOffset) + cost;
    }
    return cost;
  }

  /// <summary>
  /// Records the compute type and allocates the n × n distance and next-node tables when they are
  /// still null. Each table takes 4 bytes per cell, so 1000 nodes need 4,000,000 bytes each. It
  /// then forks threadCount threads through __vcomp_fork to run bnx with the tables, infinity, node
  /// count, type, max_path_length and graph.
  /// </summary>
  internal static void ComputeAllPairsParallel(Graph* graph, Graph.ComputeType type, float max_path_length)
  {
    *(Graph.ComputeType*)((byte*)graph + GraphComputeTypeOffset) = type;
    int nodeCount = (int)GetNodeCount((std.GraphNodeAllocatorRef*)graph);
    float infinity = InfiniteCost();
    if (*(void**)((byte*)graph + GraphDistancesOffset) == null)
    {
      *(void**)((byte*)graph + GraphDistancesOffset) = malloc((uint)(nodeCount * 4 * nodeCount));
    }
    if (*(void**)((byte*)graph + GraphNextNodesOffset) == null)
    {
      *(void**)((byte*)graph + GraphNextNodesOffset) = malloc((uint)(nodeCount * 4 * nodeCount));
    }
    float* distances = *(float**)((byte*)graph + GraphDistancesOffset);
    int* nextNodes = *(int**)((byte*)graph + GraphNextNodesOffset);
    int threadCount;
    // CpuParallel uses one thread per processor from omp_get_num_procs; every other type runs on
    // one thread.
    if (type == Graph.ComputeType.CpuParallel)
    {
      threadCount = omp_get_num_procs();
    }
    else
    {
      threadCount = 1;
    }
    __vcomp_set_num_threads(threadCount);
    __vcomp_fork(1, 8, (void*)(delegate*<void>)&bnx, threadCount, nextNodes, distances, infinity, nodeCount, type, max_path_length, graph);
  }


  /// <summary>
  /// Passes the IDs at offset 0 of both nodes, and result, to dcw.
  /// </summary>
  internal static void GetShortestPath(Graph* graph, Node* pFrom, Node* pTo, std.GraphEdgeAllocator* result)
  {
    dcw(graph, *(int*)pFrom, *(int*)pTo, result);
  }

  /// <summary>
  /// Likewise passes both node IDs to ddf and returns its float.
  /// </summary>
  internal static float GetShortestDistance(Graph* graph, Node* pFrom, Node* pTo)
  {
    return ddf(graph, *(int*)pFrom, *(int*)pTo);
  }

  internal static void* DestructIntVector(std.NodePointerHolder* list, uint flags)
  {
    ClearIndexBuffer(list);
    if ((flags & 1u) != 0u)
    {
      delete((void*)list);
    }
    return (void*)list;
  }

  internal static void* DestructFloatVector(std.ExPtr* list, uint flags)
  {
    ClearFloatBuffer(list);
    if ((flags & 1u) != 0u)
    {
      delete((void*)list);
    }
    return (void*)list;
  }

  /// <summary>
  /// Calls csc on both ends as UnlinkEdge does, before the optional free.
  /// </summary>
  internal static void* DestructEdge(Edge* edge, uint flags)
  {
    csc(*(Node**)edge, edge, true);
    csc(*(Node**)((byte*)edge + EdgeEndOffset), edge, false);
    if ((flags & 1u) != 0u)
    {
      delete((void*)edge);
    }
    return (void*)edge;
  }

  internal static void* DestructNode(Node* node, uint flags)
  {
    dcc(node);
    if ((flags & 1u) != 0u)
    {
      delete((void*)node);
    }
    return (void*)node;
  }

  internal static void* DestructTimer(Timer* timer, uint flags)
  {
    DestroyTimer(timer);
    if ((flags & 1u) != 0u)
    {
      delete((void*)timer);
    }
    return (void*)timer;
  }

  internal static void* DeleteNodePosition(NodePosition* position, uint flags)
  {
    if ((flags & 1u) != 0u)
    {
      delete((void*)position);
    }
    return (void*)position;
  }

  internal static void* DeleteBetweenness(NodeBetweenness* betweenness, uint flags)
  {
    if ((flags & 1u) != 0u)
    {
      delete((void*)betweenness);
    }
    return (void*)betweenness;
  }

  internal static void* DestructGraph(Graph* graph, uint flags)
  {
    dcm(graph);
    if ((flags & 1u) != 0u)
    {
      delete((void*)graph);
    }
    return (void*)graph;
  }

  /// <summary>
  /// Zeroes both ints, then stores the result of dxs, taken on the same target, in the first.
  /// </summary>
  internal static std.er* InitializeFromSource(std.er* target)
  {
    *(int*)target = 0;
    *(int*)((byte*)target + 4) = 0;
    *(int*)target = (int)dxs((std.ContainerBase*)target);
    return target;
  }

  /// <summary>
  /// Empty when the int at offset 4 is zero.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsEmpty(std.hb* tree)
  {
    return *(int*)((byte*)tree + 4) == 0;
  }

  internal static std.GraphNodeAllocatorRef* InitEmptyNodeList(std.GraphNodeAllocatorRef* nodes)
  {
    *(int*)nodes = 0;
    *(int*)((byte*)nodes + VectorLastOffset) = 0;
    *(int*)((byte*)nodes + VectorEndOffset) = 0;
    return nodes;
  }

  /// <summary>
  /// Appends *_Val. If _Val points into this list, its index is taken before dib runs on a full
  /// list (last equal to end), and the element is read again by that index from the list's first
  /// pointer, so the copy still works if dib moved the buffer. A null slot skips the write, but
  /// last still advances.
  /// </summary>
  internal static void PushBackNode(std.GraphNodeAllocatorRef* nodes, Node** _Val)
  {
    Node** first = *(Node***)nodes;
    Node** last = *(Node***)((byte*)nodes + VectorLastOffset);
    if (_Val < last && first <= _Val)
    {
      long index = _Val - first;
      if (last == *(Node***)((byte*)nodes + VectorEndOffset))
      {
        dib(nodes, 1u);
      }
      Node** slot = *(Node***)((byte*)nodes + VectorLastOffset);
      if (slot != null)
      {
        *slot = (*(Node***)nodes)[index];
      }
    }
    else
    {
      if (last == *(Node***)((byte*)nodes + VectorEndOffset))
      {
        dib(nodes, 1u);
      }
      Node** slot = *(Node***)((byte*)nodes + VectorLastOffset);
      if (slot != null)
      {
        *slot = *_Val;
      }
    }
    *(Node***)((byte*)nodes + VectorLastOffset) += 1;
  }

  internal static void ClearNodeList(std.GraphNodeAllocatorRef* nodes)
  {
    ClearNodeVector(nodes);
  }

  internal static std.NodeIterator* GetNodeBegin(std.GraphNodeAllocatorRef* nodes, std.NodeIterator* iterator)
  {
    *(Node***)iterator = *(Node***)nodes;
    return iterator;
  }

  internal static std.NodeIterator* GetNodeEnd(std.GraphNodeAllocatorRef* nodes, std.NodeIterator* iterator)
  {
    *(Node***)iterator = *(Node***)((byte*)nodes + VectorLastOffset);
    return iterator;
  }

  /// <summary>
  /// Pointer subtraction counts elements, not bytes.
  /// </summary>
  internal static uint GetNodeCount(std.GraphNodeAllocatorRef* nodes)
  {
    return (uint)(*(Node***)((byte*)nodes + VectorLastOffset) - *(Node***)nodes);
  }

  /// <summary>
  /// No bounds check: _Pos must be below GetNodeCount.
  /// </summary>
  internal static Node** GetNodeAt(std.GraphNodeAllocatorRef* nodes, uint _Pos)
  {
    return *(Node***)nodes + _Pos;
  }

  /// <summary>
  /// Despite its name, appends at the end exactly as PushBackNode does.
  /// </summary>
  internal static void InsertNode(std.GraphNodeAllocatorRef* nodes, Node** _Val)
  {
    Node** first = *(Node***)nodes;
    Node** last = *(Node***)((byte*)nodes + VectorLastOffset);
    if (_Val < last && first <= _Val)
    {
      long index = _Val - first;
      if (last == *(Node***)((byte*)nodes + VectorEndOffset))
      {
        dib(nodes, 1u);
      }
      Node** slot = *(Node***)((byte*)nodes + VectorLastOffset);
      if (slot != null)
      {
        *slot = (*(Node***)nodes)[index];
      }
    }
    else
    {
      if (last == *(Node***)((byte*)nodes + VectorEndOffset))
      {
        dib(nodes, 1u);
      }
      Node** slot = *(Node***)((byte*)nodes + VectorLastOffset);
      if (slot != null)
      {
        *slot = *_Val;
      }
    }
    *(Node***)((byte*)nodes + VectorLastOffset) += 1;
  }

  /// <summary>
  /// Calls fvp, then sets last back to first, so the count drops to 0 while the end pointer, and
  /// with it the capacity, is kept.
  /// </summary>
  internal static void ResetNodeList(std.GraphNodeAllocatorRef* nodes)
  {
    fvp((std._Container_base0*)nodes);
    *(Node***)((byte*)nodes + VectorLastOffset) = *(Node***)nodes;
  }

  /// <summary>
  /// Zeroes all three pointers, giving an empty list with no buffer, as every Init helper here
  /// starts.
  /// </summary>
  internal static std.GraphEdgeAllocator* InitEdgeList(std.GraphEdgeAllocator* edges)
  {
    *(int*)edges = 0;
    *(int*)((byte*)edges + VectorLastOffset) = 0;
    *(int*)((byte*)edges + VectorEndOffset) = 0;
    return edges;
  }

  internal static std.GraphEdgeAllocator* InitEdgeList(std.GraphEdgeAllocator* edges, std.GraphEdgeAllocator* _Right)
  {
    *(int*)edges = 0;
    *(int*)((byte*)edges + VectorLastOffset) = 0;
    *(int*)((byte*)edges + VectorEndOffset) = 0;
    MoveEdgeVector(edges, _Right);
    return edges;
  }

  internal static void ClearEdgeList(std.GraphEdgeAllocator* edges)
  {
    ClearEdgeVector(edges);
  }

  internal static std.he* GetEdgeBegin(std.GraphEdgeAllocator* edges, std.he* iterator)
  {
    *(Edge***)iterator = *(Edge***)edges;
    return iterator;
  }

  internal static std.he* GetEdgeEnd(std.GraphEdgeAllocator* edges, std.he* iterator)
  {
    *(Edge***)iterator = *(Edge***)((byte*)edges + VectorLastOffset);
    return iterator;
  }

  internal static uint GetEdgeCount(std.GraphEdgeAllocator* edges)
  {
    return (uint)(*(Edge***)((byte*)edges + VectorLastOffset) - *(Edge***)edges);
  }

  internal static Edge** GetEdgeAt(std.GraphEdgeAllocator* edges, uint _Pos)
  {
    return *(Edge***)edges + _Pos;
  }

  /// <summary>
  /// The same append as PushBackNode, including the case where _Val points into the list, growing
  /// through dik.
  /// </summary>
  internal static void PushBackEdge(std.GraphEdgeAllocator* edges, Edge** _Val)
  {
    Edge** first = *(Edge***)edges;
    Edge** last = *(Edge***)((byte*)edges + VectorLastOffset);
    if (_Val < last && first <= _Val)
    {
      long index = _Val - first;
      if (last == *(Edge***)((byte*)edges + VectorEndOffset))
      {
        dik(edges, 1u);
      }
      Edge** slot = *(Edge***)((byte*)edges + VectorLastOffset);
      if (slot != null)
      {
        *slot = (*(Edge***)edges)[index];
      }
    }
    else
    {
      if (last == *(Edge***)((byte*)edges + VectorEndOffset))
      {
        dik(edges, 1u);
      }
      Edge** slot = *(Edge***)((byte*)edges + VectorLastOffset);
      if (slot != null)
      {
        *slot = *_Val;
      }
    }
    *(Edge***)((byte*)edges + VectorLastOffset) += 1;
  }

  /// <summary>
  /// Same reset as ResetNodeList: count 0, capacity kept.
  /// </summary>
  internal static void ResetEdgeList(std.GraphEdgeAllocator* edges)
  {
    fvp((std._Container_base0*)edges);
    *(Edge***)((byte*)edges + VectorLastOffset) = *(Edge***)edges;
  }

  internal static std.NodePtrRangeHelper* InitAdjacencyList(std.NodePtrRangeHelper* list)
  {
    *(int*)list = 0;
    *(int*)((byte*)list + VectorLastOffset) = 0;
    *(int*)((byte*)list + VectorEndOffset) = 0;
    return list;
  }

  /// <summary>
  /// The same append again, growing through dis.
  /// </summary>
  internal static void PushBackAdjacency(std.NodePtrRangeHelper* list, std.NodePointerHolder** _Val)
  {
    std.NodePointerHolder** first = *(std.NodePointerHolder***)list;
    std.NodePointerHolder** last = *(std.NodePointerHolder***)((byte*)list + VectorLastOffset);
    if (_Val < last && first <= _Val)
    {
      long index = _Val - first;
      if (last == *(std.NodePointerHolder***)((byte*)list + VectorEndOffset))
      {
        dis(list, 1u);
      }
      std.NodePointerHolder** slot = *(std.NodePointerHolder***)((byte*)list + VectorLastOffset);
      if (slot != null)
      {
        *slot = (*(std.NodePointerHolder***)list)[index];
      }
    }
    else
    {
      if (last == *(std.NodePointerHolder***)((byte*)list + VectorEndOffset))
      {
        dis(list, 1u);
      }
      std.NodePointerHolder** slot = *(std.NodePointerHolder***)((byte*)list + VectorLastOffset);
      if (slot != null)
      {
        *slot = *_Val;
      }
    }
    *(std.NodePointerHolder***)((byte*)list + VectorLastOffset) += 1;
  }

  internal static void ClearAdjacencyList(std.NodePtrRangeHelper* list)
  {
    ClearEdgeBucket(list);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsAdjacencyEmpty(std.NodePtrRangeHelper* list)
  {
    return *(std.NodePointerHolder***)list == *(std.NodePointerHolder***)((byte*)list + VectorLastOffset);
  }

  internal static std.NodePointerHolder** GetAdjacencyAt(std.NodePtrRangeHelper* list, uint _Pos)
  {
    return *(std.NodePointerHolder***)list + _Pos;
  }

  /// <summary>
  /// Steps last back one element unless the list is empty; the removed pointer is neither cleared
  /// nor freed.
  /// </summary>
  internal static void PopBackAdjacency(std.NodePtrRangeHelper* list)
  {
    std.NodePointerHolder** last = *(std.NodePointerHolder***)((byte*)list + VectorLastOffset);
    if (*(std.NodePointerHolder***)list != last)
    {
      *(std.NodePointerHolder***)((byte*)list + VectorLastOffset) = last - 1;
    }
  }

  internal static std.ExPtrRangeHelper* InitMatrixRows(std.ExPtrRangeHelper* rows)
  {
    *(int*)rows = 0;
    *(int*)((byte*)rows + VectorLastOffset) = 0;
    *(int*)((byte*)rows + VectorEndOffset) = 0;
    return rows;
  }

  /// <summary>
  /// The same append, growing through dja.
  /// </summary>
  internal static void PushBackMatrixRow(std.ExPtrRangeHelper* rows, std.ExPtr** _Val)
  {
    std.ExPtr** first = *(std.ExPtr***)rows;
    std.ExPtr** last = *(std.ExPtr***)((byte*)rows + VectorLastOffset);
    if (_Val < last && first <= _Val)
    {
      long index = _Val - first;
      if (last == *(std.ExPtr***)((byte*)rows + VectorEndOffset))
      {
        dja(rows, 1u);
      }
      std.ExPtr** slot = *(std.ExPtr***)((byte*)rows + VectorLastOffset);
      if (slot != null)
      {
        *slot = (*(std.ExPtr***)rows)[index];
      }
    }
    else
    {
      if (last == *(std.ExPtr***)((byte*)rows + VectorEndOffset))
      {
        dja(rows, 1u);
      }
      std.ExPtr** slot = *(std.ExPtr***)((byte*)rows + VectorLastOffset);
      if (slot != null)
      {
        *slot = *_Val;
      }
    }
    *(std.ExPtr***)((byte*)rows + VectorLastOffset) += 1;
  }

  internal static void ClearMatrixRows(std.ExPtrRangeHelper* rows)
  {
    ClearNodeListBuffer(rows);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsMatrixEmpty(std.ExPtrRangeHelper* rows)
  {
    return *(std.ExPtr***)rows == *(std.ExPtr***)((byte*)rows + VectorLastOffset);
  }

  internal static std.ExPtr** GetMatrixRowAt(std.ExPtrRangeHelper* rows, uint _Pos)
  {
    return *(std.ExPtr***)rows + _Pos;
  }

  /// <summary>
  /// Same as PopBackAdjacency: an empty list stays unchanged.
  /// </summary>
  internal static void PopBackMatrixRow(std.ExPtrRangeHelper* rows)
  {
    std.ExPtr** last = *(std.ExPtr***)((byte*)rows + VectorLastOffset);
    if (*(std.ExPtr***)rows != last)
    {
      *(std.ExPtr***)((byte*)rows + VectorLastOffset) = last - 1;
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsHeapEmpty(boost.heap.hh* heap)
  {
    return *(int*)heap == 0;
  }

  /// <summary>
  /// Returns the address 8 bytes into the block whose pointer is stored at offset 12 of the heap.
  /// </summary>
  internal static std.NodeRank* GetHeapTop(boost.heap.hh* heap)
  {
    return (std.NodeRank*)(*(byte**)((byte*)heap + 12) + 8);
  }

  internal static std.NodePointerHolder* InitIntList(std.NodePointerHolder* list)
  {
    *(int*)list = 0;
    *(int*)((byte*)list + VectorLastOffset) = 0;
    *(int*)((byte*)list + VectorEndOffset) = 0;
    return list;
  }

  internal static void ClearIntList(std.NodePointerHolder* list)
  {
    ClearIndexBuffer(list);
  }

  internal static std.IntIterator* GetIntBegin(std.NodePointerHolder* list, std.IntIterator* iterator)
  {
    *(int**)iterator = *(int**)list;
    return iterator;
  }

  internal static std.IntIterator* GetIntEnd(std.NodePointerHolder* list, std.IntIterator* iterator)
  {
    *(int**)iterator = *(int**)((byte*)list + VectorLastOffset);
    return iterator;
  }

  internal static uint GetIntCount(std.NodePointerHolder* list)
  {
    return (uint)(*(int**)((byte*)list + VectorLastOffset) - *(int**)list);
  }

  /// <summary>
  /// The same append for ints, growing through dju; a value inside the list is read again by index
  /// after growth.
  /// </summary>
  internal static void PushBackInt(std.NodePointerHolder* list, int* _Val)
  {
    int* first = *(int**)list;
    int* last = *(int**)((byte*)list + VectorLastOffset);
    if (_Val < last && first <= _Val)
    {
      long index = _Val - first;
      if (last == *(int**)((byte*)list + VectorEndOffset))
      {
        dju(list, 1u);
      }
      int* slot = *(int**)((byte*)list + VectorLastOffset);
      if (slot != null)
      {
        *slot = (*(int**)list)[index];
      }
    }
    else
    {
      if (last == *(int**)((byte*)list + VectorEndOffset))
      {
        dju(list, 1u);
      }
      int* slot = *(int**)((byte*)list + VectorLastOffset);
      if (slot != null)
      {
        *slot = *_Val;
      }
    }
    *(int**)((byte*)list + VectorLastOffset) += 1;
  }

  internal static std.ExPtr* InitFloatList(std.ExPtr* list)
  {
    *(int*)list = 0;
    *(int*)((byte*)list + VectorLastOffset) = 0;
    *(int*)((byte*)list + VectorEndOffset) = 0;
    return list;
  }

  internal static void ClearFloatList(std.ExPtr* list)
  {
    ClearFloatBuffer(list);
  }

  /// <summary>
  /// Counts floats, not bytes: last and first 12 bytes apart give 3.
  /// </summary>
  internal static uint GetFloatCount(std.ExPtr* list)
  {
    return (uint)(*(float**)((byte*)list + VectorLastOffset) - *(float**)list);
  }

  internal static float* GetFloatAt(std.ExPtr* list, uint _Pos)
  {
    // No bounds check: _Pos must be below GetFloatCount.
    return *(float**)list + _Pos;
  }
}
