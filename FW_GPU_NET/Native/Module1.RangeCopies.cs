/*
 * Helpers for native graph code that operate on raw memory through pointers and byte offsets. One
 * group copies single slots (pointers, ints, floats, two-int pairs) when the destination is
 * non-null, and copies whole ranges with memmove, returning one past the last written element. A
 * second group builds, moves and releases three-int records: each construction zeroes the target,
 * moves the source in with MoveAssignTriple and guards the step with a try/finally. Other members
 * initialize or assign small fixed-layout structures by writing fields at fixed offsets, drive a
 * per-thread all-pairs shortest-path loop, time with clock(), and seed a random edge generator
 * whose first endpoint pair is drawn right after construction.
 */
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Copies one node pointer into the slot; a null destination is skipped and the allocator is
    /// not used.
    /// </summary>
    internal static void CopyNodePointer(NodeAllocator* allocator, Graph2.Node** _Ptr, Graph2.Node** _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Same null-checked single-pointer copy as CopyNodePointer.
    /// </summary>
    internal static void CopyNodeSlot(NodeAllocator* allocator, Graph2.Node** _Ptr, Graph2.Node** _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Copies one edge pointer into the slot when the destination is non-null.
    /// </summary>
    internal static void CopyEdgeSlot(EdgeAllocator* allocator, Graph2.Edge** _Ptr, Graph2.Edge** _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Copies one holder pointer into the slot when the destination is non-null.
    /// </summary>
    internal static void CopyWeakSlot(NodePointerAllocator* allocator, NodePointerHolder** _Ptr, NodePointerHolder** _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Has an empty body, so the slot keeps its value.
    /// </summary>
    internal static void DestroyWeakSlot(NodePointerAllocator* allocator, NodePointerHolder** _Ptr)
    {
    }

    /// <summary>
    /// Copies one ExPtr pointer into the slot when the destination is non-null.
    /// </summary>
    internal static void CopyLinkSlot(ExPtrAllocator* allocator, ExPtr** _Ptr, ExPtr** _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Has an empty body, so the slot keeps its value.
    /// </summary>
    internal static void DestroyLinkSlot(ExPtrAllocator* allocator, ExPtr** _Ptr)
    {
    }

    /// <summary>
    /// Copies one int when the destination is non-null.
    /// </summary>
    internal static void CopyIntSlot(IntAllocator* allocator, int* _Ptr, int* _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Copies one float when the destination is non-null.
    /// </summary>
    internal static void CopyFloatSlot(FloatAllocator* allocator, float* _Ptr, float* _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Copies the two leading ints of the source into the key, treating both as two-int blocks; a
    /// null destination skips the copy, while the source is read without a check.
    /// </summary>
    internal static void CopyPairSlot(FloatTreeDeallocator* allocator, FloatTreeKey* _Ptr, IntPair* _V0)
    {
        if (_Ptr != null)
        {
            ((int*)_Ptr)[0] = ((int*)_V0)[0];
            ((int*)_Ptr)[1] = ((int*)_V0)[1];
        }
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static FloatTreeKey* ForwardPairPointer(FloatTreeKey* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies one betweenness pointer when the destination is non-null.
    /// </summary>
    internal static void CopyBetweennessSlot2(NodeBetweennessAllocator* allocator, Graph2.NodeBetweenness** _Ptr, Graph2.NodeBetweenness** _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Always returns true, whatever the two allocators are.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocatorsAlwaysEqual(NodeBetweennessAllocator* left, NodeBetweennessAllocator* right)
    {
        return true;
    }

    /// <summary>
    /// Copies the pointer range [_First, _Last) to _Dest and returns the end of the written range.
    /// </summary>
    internal static Graph2.NodeBetweenness** CopyBetweennessRange(Graph2.NodeBetweenness** _First, Graph2.NodeBetweenness** _Last, Graph2.NodeBetweenness** _Dest, BetweennessAllocator* allocator, std._Scalar_ptr_iterator_tag tag)
    {
        // The element count is scaled to bytes; for example 4 pointers of 4 bytes give 16 bytes.
        uint byteCount = (uint)((_Last - _First) * sizeof(Graph2.NodeBetweenness*));
        // memmove returns _Dest, so adding byteCount yields the position one past the last copied
        // element; an empty range returns _Dest.
        return (Graph2.NodeBetweenness**)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
    }

    /// <summary>
    /// Copies two ints from the handle into the key when the destination is non-null.
    /// </summary>
    internal static void CopyPairValue(IntTreeDeallocator* allocator, IntTreeKey* _Ptr, ConstIntHandle* _V0)
    {
        if (_Ptr != null)
        {
            ((int*)_Ptr)[0] = ((int*)_V0)[0];
            ((int*)_Ptr)[1] = ((int*)_V0)[1];
        }
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static IntTreeKey* ForwardPairValue(IntTreeKey* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Constructs a record in place by calling csq; if csq throws, the finally block runs delete on
    /// the slot.
    /// </summary>
    internal static void CopyTripleChecked(ElementAllocator* allocator, BetweennessSlot* _Ptr, BetweennessSlot* _V0)
    {
        // Kept separately so the cleanup refers to the slot the call started with.
        BetweennessSlot* slot = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
                csq(_Ptr, _V0);
            // Reached only if csq returned normally, which turns off the cleanup below.
            constructed = true;
        }
        finally
        {
            // Runs only when an exception left the construction unfinished.
            if (!constructed)
                delete(slot, _Ptr);
        }
    }

    /// <summary>
    /// Ignores its argument and returns null.
    /// </summary>
    internal static Graph2.Node** NullNodePointer(Graph2.Node** pointer)
    {
        return null;
    }

    /// <summary>
    /// Moves the node-pointer range to _Dest byte-wise and returns one past the last element
    /// written; allocator, hint and tag are not read.
    /// </summary>
    internal static Graph2.Node** CopyNodeRange(Graph2.Node** _First, Graph2.Node** _Last, Graph2.Node** _Dest, GraphNodeSlotAllocator* allocator, Graph2.Node** hint, std._Scalar_ptr_iterator_tag tag)
    {
        // Two elements on a 4-byte pointer layout give 8 bytes.
        uint byteCount = (uint)((_Last - _First) * sizeof(Graph2.Node*));
        // Because memmove allows overlap, the range may shift within the same array.
        return (Graph2.Node**)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
    }

    /// <summary>
    /// Ignores its argument and returns null.
    /// </summary>
    internal static Graph2.Edge** NullEdgePointer(Graph2.Edge** pointer)
    {
        return null;
    }

    /// <summary>
    /// Moves the edge-pointer range with memmove and returns one past the last written element.
    /// </summary>
    internal static Graph2.Edge** CopyEdgeRange(Graph2.Edge** _First, Graph2.Edge** _Last, Graph2.Edge** _Dest, EdgeArrayAllocator* allocator, Graph2.Edge** hint, std._Scalar_ptr_iterator_tag tag)
    {
        uint byteCount = (uint)((_Last - _First) * sizeof(Graph2.Edge*));
        return (Graph2.Edge**)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
    }

    /// <summary>
    /// Ignores its argument and returns null.
    /// </summary>
    internal static NodePointerHolder** NullWeakPointer(NodePointerHolder** pointer)
    {
        return null;
    }

    /// <summary>
    /// Moves the holder-pointer range with memmove and returns one past the last written element.
    /// </summary>
    internal static NodePointerHolder** CopyWeakRange(NodePointerHolder** _First, NodePointerHolder** _Last, NodePointerHolder** _Dest, NodePointerRangeAllocator* allocator, NodePointerHolder** hint, std._Scalar_ptr_iterator_tag tag)
    {
        uint byteCount = (uint)((_Last - _First) * sizeof(NodePointerHolder*));
        return (NodePointerHolder**)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
    }

    /// <summary>
    /// Ignores its argument and returns null.
    /// </summary>
    internal static ExPtr** NullLinkPointer(ExPtr** pointer)
    {
        return null;
    }

    /// <summary>
    /// Moves the ExPtr pointer range with memmove and returns one past the last written element.
    /// </summary>
    internal static ExPtr** CopyLinkRange(ExPtr** _First, ExPtr** _Last, ExPtr** _Dest, ExPtrSlotAllocator* allocator, ExPtr** hint, std._Scalar_ptr_iterator_tag tag)
    {
        uint byteCount = (uint)((_Last - _First) * sizeof(ExPtr*));
        return (ExPtr**)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
    }

    /// <summary>
    /// Ignores its argument and returns null.
    /// </summary>
    internal static int* NullIntPointer(int* pointer)
    {
        return null;
    }

    /// <summary>
    /// Moves an int range; three ints become 12 bytes and the result is _Dest + 3.
    /// </summary>
    internal static int* CopyIntRange(int* _First, int* _Last, int* _Dest, IntArrayAllocator* allocator, int* hint, std._Scalar_ptr_iterator_tag tag)
    {
        uint byteCount = (uint)((_Last - _First) * sizeof(int));
        return (int*)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
    }

    /// <summary>
    /// Ignores its argument and returns null.
    /// </summary>
    internal static float* NullFloatPointer(float* pointer)
    {
        return null;
    }

    /// <summary>
    /// Moves a float range with memmove and returns one past the last written float.
    /// </summary>
    internal static float* CopyFloatRange(float* _First, float* _Last, float* _Dest, FloatArrayAllocator* allocator, float* hint, std._Scalar_ptr_iterator_tag tag)
    {
        uint byteCount = (uint)((_Last - _First) * sizeof(float));
        return (float*)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
    }

    /// <summary>
    /// Has an empty body; the slot is left untouched.
    /// </summary>
    internal static void DestroyKnSlot(NodeHandleAllocator* allocator, FloatTreeNode** _Ptr)
    {
    }

    /// <summary>
    /// Ignores its argument and returns null.
    /// </summary>
    internal static Graph2.NodeBetweenness** NullBetweennessPointer(Graph2.NodeBetweenness** pointer)
    {
        return null;
    }

    /// <summary>
    /// Same copy as CopyBetweennessRange, with an extra hint that is not read.
    /// </summary>
    internal static Graph2.NodeBetweenness** CopyBetweennessRangeTagged(Graph2.NodeBetweenness** _First, Graph2.NodeBetweenness** _Last, Graph2.NodeBetweenness** _Dest, BetweennessAllocator* allocator, Graph2.NodeBetweenness** hint, std._Scalar_ptr_iterator_tag tag)
    {
        uint byteCount = (uint)((_Last - _First) * sizeof(Graph2.NodeBetweenness*));
        return (Graph2.NodeBetweenness**)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
    }

    /// <summary>
    /// Writes *_Val into _Count consecutive doubles and returns the position after the last one.
    /// </summary>
    internal static double* FillDoubleRange(double* _Dest, uint _Count, double* _Val)
    {
        // A count of zero writes nothing and returns _Dest itself.
        while (_Count > 0u)
        {
            *_Dest = *_Val;
            _Count--;
            _Dest++;
        }
        // For _Count 3 the result is the start of the range plus 3.
        return _Dest;
    }

    /// <summary>
    /// Has an empty body; the slot is left untouched.
    /// </summary>
    internal static void DestroyLaSlot(NodeSmallAllocator* allocator, IntTreeNode** _Ptr)
    {
    }

    /// <summary>
    /// Tears down the record by calling ctq; the allocator is not used.
    /// </summary>
    internal static void DestroyTriple(BetweennessAllocator2* allocator, BetweennessSlot* _Ptr)
    {
        ctq(_Ptr);
    }

    /// <summary>
    /// Ignores its argument and returns null.
    /// </summary>
    internal static BetweennessSlot* NullTriplePointer(BetweennessSlot* pointer)
    {
        return null;
    }

    /// <summary>
    /// Has an empty body; the key is left untouched.
    /// </summary>
    internal static void DestroyPairSlot(NodeHandleAllocator* allocator, FloatTreeKey* _Ptr)
    {
    }

    /// <summary>
    /// Has an empty body; the key is left untouched.
    /// </summary>
    internal static void DestroyValueSlot(NodeSmallAllocator* allocator, IntTreeKey* _Ptr)
    {
    }

    /// <summary>
    /// Copies one tree-node pointer when the destination is non-null.
    /// </summary>
    internal static void CopyKnSlot(NodeHandleAllocator* allocator, FloatTreeNode** _Ptr, FloatTreeNode** _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Copies one tree-node pointer when the destination is non-null.
    /// </summary>
    internal static void CopyLaSlot(NodeSmallAllocator* allocator, IntTreeNode** _Ptr, IntTreeNode** _V0)
    {
        if (_Ptr != null)
            *_Ptr = *_V0;
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static LinkNode* ForwardIntrusiveNode(LinkNode* uptr)
    {
        return uptr;
    }

    /// <summary>
    /// Sets _Count floats starting at _First to zero; a count of zero writes nothing.
    /// </summary>
    internal static void ZeroFloatRange(float* _First, uint _Count, FloatArrayAllocator* allocator, float* hint, std._Scalar_ptr_iterator_tag tag)
    {
        float* current = _First;
        uint remaining = _Count;
        while (remaining > 0u)
        {
            *current = 0f;
            remaining--;
            current++;
        }
    }

    /// <summary>
    /// Moves a float range and returns _Dest plus the moved byte count, one past the last moved
    /// element.
    /// </summary>
    internal static float* MoveFloatRange(float* _First, float* _Last, float* _Dest, std._Scalar_ptr_iterator_tag tag)
    {
        // Five floats become 20 bytes.
        uint byteCount = (uint)((_Last - _First) * sizeof(float));
        memmove(_Dest, _First, byteCount);
        return (float*)((byte*)_Dest + byteCount);
    }

    /// <summary>
    /// Returns a fixed constant and ignores the tree; the other Max*Count and Max*Capacity members
    /// below return the same value.
    /// </summary>
    internal static uint MaxKnAllocationCountKl(FloatTreeHeadBase* tree)
    {
        return 178956970u;
    }

    internal static uint MaxHpAllocationCount(IntTreeBase* tree)
    {
        return 178956970u;
    }

    /// <summary>
    /// Calls ehw on the iterator viewed as a tree head, then returns the same pointer.
    /// </summary>
    internal static FloatTreeIterator* ReleaseWwReturn(FloatTreeIterator* iterator)
    {
        ehw((FloatTreeHead*)iterator);
        return iterator;
    }

    /// <summary>
    /// Calls ehv on the iterator viewed as a DequeBase, then returns the same pointer.
    /// </summary>
    internal static IntTreeIterator* ReleaseWzReturn(IntTreeIterator* iterator)
    {
        ehv((DequeBase*)iterator);
        return iterator;
    }

    internal static uint MaxPairAllocationCount(FloatTreeDeallocator* allocator)
    {
        return 178956970u;
    }

    internal static uint MaxXkAllocationCount(IntTreeDeallocator* allocator)
    {
        return 178956970u;
    }

    internal static uint MaxKnAllocationCount(NodeHandleAllocator* _Al)
    {
        return 178956970u;
    }

    internal static uint MaxLaAllocationCount(NodeSmallAllocator* _Al)
    {
        return 178956970u;
    }

    internal static uint MaxKnCapacity(NodeHandleAllocator* allocator)
    {
        return 178956970u;
    }

    internal static uint MaxLaCapacity(NodeSmallAllocator* allocator)
    {
        return 178956970u;
    }

    /// <summary>
    /// Copies two ints into the key when the destination is non-null.
    /// </summary>
    internal static void CopyPairConstructed(NodeHandleAllocator* _Al, FloatTreeKey* _Ptr, IntPair* _V0)
    {
        if (_Ptr != null)
        {
            ((int*)_Ptr)[0] = ((int*)_V0)[0];
            ((int*)_Ptr)[1] = ((int*)_V0)[1];
        }
    }

    /// <summary>
    /// Returns the node it was given; the tree and key are not read.
    /// </summary>
    internal static FloatTreeNode* ForwardKnNode(FloatTreeHeadBase* tree, FloatTreeNode* _Node, FloatTreeKey* key)
    {
        return _Node;
    }

    /// <summary>
    /// Copies two ints into the key when the destination is non-null.
    /// </summary>
    internal static void CopyValueSlot(NodeSmallAllocator* _Al, IntTreeKey* _Ptr, ConstIntHandle* _V0)
    {
        if (_Ptr != null)
        {
            ((int*)_Ptr)[0] = ((int*)_V0)[0];
            ((int*)_Ptr)[1] = ((int*)_V0)[1];
        }
    }

    /// <summary>
    /// Returns the node it was given; the tree and key are not read.
    /// </summary>
    internal static IntTreeNode* ForwardLaNode(IntTreeBase* tree, IntTreeNode* _Node, IntTreeKey* key)
    {
        return _Node;
    }

    /// <summary>
    /// Tears down the record by calling ctq.
    /// </summary>
    internal static void DestroyTripleSlot(ElementAllocator* _Al, BetweennessSlot* _Ptr)
    {
        ctq(_Ptr);
    }

    /// <summary>
    /// Move-constructs a record in place: the three ints are zeroed first so MoveAssignTriple
    /// starts from an empty target, then the source's contents move in.
    /// </summary>
    internal static void ConstructTripleFrom(BetweennessAllocator2* allocator, BetweennessSlot* _Ptr, BetweennessSlot* _V0)
    {
        BetweennessSlot* slot = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                int* fields = (int*)_Ptr;
                fields[0] = 0;
                fields[1] = 0;
                fields[2] = 0;
                MoveAssignTriple(_Ptr, _V0);
            }
            // Set only after a normal return, which turns off the cleanup.
            constructed = true;
        }
        finally
        {
            // On an exception during the move, delete runs on the original slot.
            if (!constructed)
                delete(slot, _Ptr);
        }
    }

    /// <summary>
    /// Writes *_Val into _Count consecutive floats and returns the position after the last one
    /// written.
    /// </summary>
    internal static float* FillFloatRange(float* _Dest, uint _Count, float* _Val)
    {
        while (_Count > 0u)
        {
            *_Dest = *_Val;
            _Count--;
            _Dest++;
        }
        return _Dest;
    }

    /// <summary>
    /// Copies two ints into the key when the destination is non-null.
    /// </summary>
    internal static void CopyPairValueChecked(NodeHandleAllocator* allocator, FloatTreeKey* _Ptr, IntPair* _V0)
    {
        if (_Ptr != null)
        {
            ((int*)_Ptr)[0] = ((int*)_V0)[0];
            ((int*)_Ptr)[1] = ((int*)_V0)[1];
        }
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static FloatTreeIterator* ForwardWwPointer(FloatTreeIterator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static FloatTreeIterator* ForwardWwArgument(FloatTreeIterator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies two ints into the key when the destination is non-null.
    /// </summary>
    internal static void CopyValueChecked(NodeSmallAllocator* allocator, IntTreeKey* _Ptr, ConstIntHandle* _V0)
    {
        if (_Ptr != null)
        {
            ((int*)_Ptr)[0] = ((int*)_V0)[0];
            ((int*)_Ptr)[1] = ((int*)_V0)[1];
        }
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static IntTreeIterator* ForwardWzPointer(IntTreeIterator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static IntTreeIterator* ForwardWzArgument(IntTreeIterator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Tears down the record by calling ctq.
    /// </summary>
    internal static void DestroyTripleOwned(ElementAllocator* allocator, BetweennessSlot* _Ptr)
    {
        ctq(_Ptr);
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static BetweennessSlot* ForwardTriplePointer(BetweennessSlot* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same guarded zero-then-move construction as ConstructTripleFrom.
    /// </summary>
    internal static void ConstructTripleChecked(ElementAllocator* _Al, BetweennessSlot* _Ptr, BetweennessSlot* _V0)
    {
        BetweennessSlot* slot = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                int* fields = (int*)_Ptr;
                fields[0] = 0;
                fields[1] = 0;
                fields[2] = 0;
                MoveAssignTriple(_Ptr, _V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
                delete(slot, _Ptr);
        }
    }

    /// <summary>
    /// Always calls ctq on the record; the storage itself is freed only when bit 0 of flags is set.
    /// </summary>
    internal static void* ReleaseTripleStorage(BetweennessSlot* slot, uint flags)
    {
        ctq(slot);
        // flags 1 or 3 free the storage; flags 0 or 2 leave it allocated.
        if ((flags & 1u) != 0u)
            delete(slot);
        // The pointer is returned whether or not it was freed.
        return slot;
    }

    /// <summary>
    /// Copies two ints from the pair into the key with no null check and returns the key; hint is
    /// not read.
    /// </summary>
    internal static FloatTreeKey* AssignPairValue(FloatTreeKey* target, IntPair* _Right, void** hint)
    {
        ((int*)target)[0] = ((int*)_Right)[0];
        ((int*)target)[1] = ((int*)_Right)[1];
        return target;
    }

    /// <summary>
    /// Copies two ints from the handle into the key with no null check and returns the key.
    /// </summary>
    internal static IntTreeKey* AssignValuePair(IntTreeKey* target, ConstIntHandle* _Right, void** hint)
    {
        ((int*)target)[0] = ((int*)_Right)[0];
        ((int*)target)[1] = ((int*)_Right)[1];
        return target;
    }

    /// <summary>
    /// Same guarded zero-then-move construction as ConstructTripleFrom.
    /// </summary>
    internal static void ConstructTripleZeroed(ElementAllocator* allocator, BetweennessSlot* _Ptr, BetweennessSlot* _V0)
    {
        BetweennessSlot* slot = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                int* fields = (int*)_Ptr;
                fields[0] = 0;
                fields[1] = 0;
                fields[2] = 0;
                MoveAssignTriple(_Ptr, _V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
                delete(slot, _Ptr);
        }
    }

    /// <summary>
    /// Move-constructs without the null check or exception guard: the target is zeroed so
    /// MoveAssignTriple sees an empty record.
    /// </summary>
    internal static BetweennessSlot* MoveConstructTriple(BetweennessSlot* target, BetweennessSlot* _Right)
    {
        int* fields = (int*)target;
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
        MoveAssignTriple(target, _Right);
        return target;
    }

    /// <summary>
    /// Moves a record: after fwo runs on the pair, the three ints are copied to the target and then
    /// cleared in the source.
    /// </summary>
    internal static void MoveAssignTriple(BetweennessSlot* target, BetweennessSlot* _Right)
    {
        fwo((std._Container_base0*)target, (std._Container_base0*)_Right);
        int* targetFields = (int*)target;
        int* sourceFields = (int*)_Right;
        targetFields[0] = sourceFields[0];
        targetFields[1] = sourceFields[1];
        targetFields[2] = sourceFields[2];
        // Zeroing the source leaves it empty, so the data is held by the target alone.
        sourceFields[0] = 0;
        sourceFields[1] = 0;
        sourceFields[2] = 0;
    }

    /// <summary>
    /// Runs single-source shortest paths from every vertex this thread owns, writing row i of the
    /// n-by-n result and neighbor matrices for each owned source i.
    /// </summary>
    internal static void RunParallelShortestPaths(int maxevents, int* neighbors, float* result, float maxfloat, int n, Graph2.Graph.ComputeType alg_choice, float nodedensity, Graph2.Graph* graph)
    {
        // Scratch buffers of n four-byte entries are allocated per call and freed at the end, so
        // each caller has its own heap and visited array.
        boost.heap.detail.bw* heap = (boost.heap.detail.bw*)malloc((uint)(n * 4));
        int* visited = (int*)malloc((uint)(n * 4));
        // The calling thread's number decides which source rows it handles.
        int thread = omp_get_thread_num();
        for (int i = 0; i < n; i++)
        {
            // Sources go round-robin by i % maxevents: with maxevents 4, thread 1 handles rows 1,
            // 5, 9 and so on, so no two threads share a row index.
            if (i % maxevents != thread)
                continue;
            // Before each search, visited is cleared and row i starts with distance maxfloat and
            // neighbor -1 for every target.
            for (int k = 0; k < n; k++)
            {
                visited[k] = 0;
                result[i * n + k] = maxfloat;
                neighbors[i * n + k] = -1;
            }
            // The source's distance to itself is set to zero.
            result[i * n + i] = 0f;
            switch (alg_choice)
            {
                // Both Dijkstra variants go to dcq; the bucket variant goes to dcr; any other
                // choice leaves the initialized row unchanged.
                case Graph2.Graph.ComputeType.Dijkstra:
                case Graph2.Graph.ComputeType.DijkstraHeap:
                    dcq(graph, i, heap, visited, result, neighbors, nodedensity, false);
                    break;
                case Graph2.Graph.ComputeType.DijkstraBucket:
                    dcr(graph, i, heap, visited, result, neighbors, nodedensity, false);
                    break;
            }
        }
        free(heap);
        free(visited);
    }

    /// <summary>
    /// Returns the absolute value through Math.Abs.
    /// </summary>
    internal static float fabsf(float _X)
    {
        return Math.Abs(_X);
    }

    /// <summary>
    /// Same absolute value as fabsf.
    /// </summary>
    internal static float SingleAbs(float _X)
    {
        return Math.Abs(_X);
    }

    /// <summary>
    /// Moves _N two-byte characters; the shift by one doubles the count to bytes, for example 5
    /// characters become 10 bytes.
    /// </summary>
    internal static char* wmemmove(char* _S1, char* _S2, uint _N)
    {
        return (char*)memmove(_S1, _S2, _N << 1);
    }

    /// <summary>
    /// Returns int.MaxValue.
    /// </summary>
    internal static int MaxInt32Value()
    {
        return int.MaxValue;
    }

    /// <summary>
    /// Returns uint.MaxValue.
    /// </summary>
    internal static uint MaxUInt32Value()
    {
        return uint.MaxValue;
    }

    /// <summary>
    /// Returns ulong.MaxValue.
    /// </summary>
    internal static ulong MaxUInt64Value()
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Moves _Count two-byte characters and returns the destination.
    /// </summary>
    internal static char* WideCopyCount(char* _First1, char* _First2, uint _Count)
    {
        // A zero count returns at once without calling memmove.
        if (_Count == 0u)
            return _First1;
        return (char*)memmove(_First1, _First2, _Count << 1);
    }

    /// <summary>
    /// Copies one character.
    /// </summary>
    internal static void AssignWideChar(char* _Left, char* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Passes the error, viewed as its std.exception base, to fvx.
    /// </summary>
    internal static void ThrowInvalidArgument(std.invalid_argument* error)
    {
        fvx((std.exception*)error);
    }

    /// <summary>
    /// Returns target without copying anything from source.
    /// </summary>
    internal static boost.boolean_archetype* AssignBooleanArchetype(boost.boolean_archetype* target, boost.boolean_archetype* source)
    {
        return target;
    }

    /// <summary>
    /// Sets the first int of the map to zero and returns it.
    /// </summary>
    internal static boost.dummy_property_map* InitDummyPropertyMap(boost.dummy_property_map* map)
    {
        *(int*)map = 0;
        return map;
    }

    /// <summary>
    /// Copies the first int from x and returns the map.
    /// </summary>
    internal static boost.dummy_property_map* AssignDummyPropertyMap(boost.dummy_property_map* map, boost.dummy_property_map* x)
    {
        *(int*)map = *(int*)x;
        return map;
    }

    /// <summary>
    /// Has an empty body.
    /// </summary>
    internal static void DestroyExceptionBase(std.exception* error)
    {
    }

    /// <summary>
    /// Reads the first four bytes as a value and passes it to emd only when it is non-zero, so an
    /// empty count triggers no call.
    /// </summary>
    internal static void ReleaseSharedCount(boost.detail.shared_count* count)
    {
        uint counter = *(uint*)count;
        if (counter != 0u)
            emd(counter);
    }

    /// <summary>
    /// Passes the error, viewed as its std.exception base, to fvx.
    /// </summary>
    internal static void ThrowBadWeakPointer(boost.bad_weak_ptr* error)
    {
        fvx((std.exception*)error);
    }

    /// <summary>
    /// Returns two_bit_white.
    /// </summary>
    internal static boost.two_bit_color_type ColorWhite()
    {
        return boost.two_bit_color_type.two_bit_white;
    }

    internal static boost.two_bit_color_type ColorGray()
    {
        return boost.two_bit_color_type.two_bit_gray;
    }

    internal static boost.two_bit_color_type ColorBlack()
    {
        return boost.two_bit_color_type.two_bit_black;
    }

    /// <summary>
    /// Passes the error, viewed as its std.exception base, to fvx.
    /// </summary>
    internal static void ThrowBadGraph(boost.bad_graph* error)
    {
        fvx((std.exception*)error);
    }

    /// <summary>
    /// Passes the error, viewed as its std.exception base, to fvx.
    /// </summary>
    internal static void ThrowNegativeEdge(boost.negative_edge* error)
    {
        fvx((std.exception*)error);
    }

    /// <summary>
    /// Sets the guard's leading bool flag to true.
    /// </summary>
    internal static void DismissScopeGuard(boost.multi_index.detail.scope_guard_impl_base* guard)
    {
        *(bool*)guard = true;
    }

    /// <summary>
    /// Moves the flag from other into guard, then sets other's flag to true as DismissScopeGuard
    /// does, so only guard keeps the earlier state.
    /// </summary>
    internal static boost.multi_index.detail.scope_guard_impl_base* AssignScopeGuard(boost.multi_index.detail.scope_guard_impl_base* guard, boost.multi_index.detail.scope_guard_impl_base* other)
    {
        *(bool*)guard = *(bool*)other;
        *(bool*)other = true;
        return guard;
    }

    /// <summary>
    /// Copies the single int value and returns the target.
    /// </summary>
    internal static boost.serialization.version_type* AssignVersionType(boost.serialization.version_type* target, boost.serialization.version_type* t_)
    {
        *(int*)target = *(int*)t_;
        return target;
    }

    /// <summary>
    /// Copies the single int value and returns the target.
    /// </summary>
    internal static boost.serialization.collection_size_type* AssignCollectionSizeType(boost.serialization.collection_size_type* target, boost.serialization.collection_size_type* t_)
    {
        *(int*)target = *(int*)t_;
        return target;
    }

    /// <summary>
    /// Returns _time64's result for the given pointer.
    /// </summary>
    internal static long CurrentTime64(long* _Time)
    {
        return _time64(_Time);
    }

    /// <summary>
    /// Stores the current clock() reading as the timer's start.
    /// </summary>
    internal static boost.timer* StartTimer(boost.timer* timer)
    {
        *(int*)timer = clock();
        return timer;
    }

    /// <summary>
    /// Replaces the start reading with the current clock() value.
    /// </summary>
    internal static void RestartTimer(boost.timer* timer)
    {
        *(int*)timer = clock();
    }

    /// <summary>
    /// Divides the ticks since the start by 1000; a start of 1000 and a current reading of 3500
    /// give 2.5.
    /// </summary>
    internal static double ElapsedTimerSeconds(boost.timer* timer)
    {
        return (clock() - *(int*)timer) / 1000d;
    }

    /// <summary>
    /// Clears the reminder's bool flag and returns it.
    /// </summary>
    internal static boost.detail.report_errors_reminder* DisableErrorReminder(boost.detail.report_errors_reminder* reminder)
    {
        *(bool*)reminder = false;
        return reminder;
    }

    /// <summary>
    /// Registers eow to run at process exit through _atexit_m.
    /// </summary>
    internal static void RegisterExitHandler2()
    {
        _atexit_m(&eow);
    }

    /// <summary>
    /// Reads the element array pointer stored at byte offset 52 of the graph.
    /// </summary>
    internal static Graph2.Graph.matrixElement* GetMatrixElements(Graph2.Graph* graph)
    {
        return *(Graph2.Graph.matrixElement**)((byte*)graph + 52);
    }

    /// <summary>
    /// Reads the link array pointer stored at byte offset 56 of the graph.
    /// </summary>
    internal static Graph2.Graph.matrixElementNext* GetMatrixElementLinks(Graph2.Graph* graph)
    {
        return *(Graph2.Graph.matrixElementNext**)((byte*)graph + 56);
    }

    /// <summary>
    /// Subtracts the int at offset 12 from the int at offset 16 and shifts right by 2, counting
    /// four-byte entries; a 40-byte gap gives 10.
    /// </summary>
    internal static uint GetVertexCount(Graph2.Graph* graph)
    {
        return (uint)((*(int*)((byte*)graph + 16) - *(int*)((byte*)graph + 12)) >> 2);
    }

    /// <summary>
    /// Calls run_test with 10 and 50 and returns 0; the arguments are not read.
    /// </summary>
    internal static int main(int argc, sbyte** argv)
    {
        run_test(10u, 50u);
        return 0;
    }

    /// <summary>
    /// Calls epv on the string with true and 0.
    /// </summary>
    internal static void ReleaseStringBuffer(std.eo* text)
    {
        epv(text, true, 0u);
    }

    /// <summary>
    /// Sets the first int to zero and returns the info.
    /// </summary>
    internal static boost.exception_detail.gy* InitExceptionInfo(boost.exception_detail.gy* info)
    {
        *(int*)info = 0;
        return info;
    }

    /// <summary>
    /// Passes x's container pointer to epz together with info, then returns info.
    /// </summary>
    internal static boost.exception_detail.gy* AssignExceptionInfo(boost.exception_detail.gy* info, boost.exception_detail.gy* x)
    {
        epz(info, *(boost.exception_detail.error_info_container**)x);
        return info;
    }

    /// <summary>
    /// Returns the container pointer stored at the start of the info.
    /// </summary>
    internal static boost.exception_detail.error_info_container* GetErrorInfoContainer(boost.exception_detail.gy* info)
    {
        return *(boost.exception_detail.error_info_container**)info;
    }

    /// <summary>
    /// Writes default_value into the map's first field and returns it.
    /// </summary>
    internal static boost.detail.abl* InitDefaultColor(boost.detail.abl* colorMap, boost.default_color_type default_value)
    {
        *(boost.default_color_type*)colorMap = default_value;
        return colorMap;
    }

    /// <summary>
    /// Seeds the generator by calling eqb with x0, then returns it.
    /// </summary>
    internal static boost.random.acd* SeedRandomGenerator(boost.random.acd* generator, uint* x0)
    {
        eqb(generator, x0);
        return generator;
    }

    /// <summary>
    /// Zeroes the generator, pointer, vertex count, edge count, self-loop flag and both endpoint
    /// fields, and returns it.
    /// </summary>
    internal static boost.yt* InitRandomGraphGenerator(boost.yt* generator)
    {
        *(int*)generator = 0;
        *(int*)((byte*)generator + 4) = 0;
        *(int*)((byte*)generator + 8) = 0;
        *(bool*)((byte*)generator + 12) = false;
        *(int*)((byte*)generator + 16) = 0;
        *(int*)((byte*)generator + 20) = 0;
        return generator;
    }

    /// <summary>
    /// Stores the random source, vertex count and self-loop flag, computes the edge count, clears
    /// both endpoints and draws the first endpoint pair.
    /// </summary>
    internal static boost.yt* ConstructRandomGraphGenerator(boost.yt* generator, boost.random.acd* gen, uint n, double fraction, [MarshalAs(UnmanagedType.U1)] bool allow_self_loops)
    {
        *(boost.random.acd**)generator = gen;
        *(int*)((byte*)generator + 4) = (int)n;
        // The edge count is n * fraction * n truncated to uint and then halved; n 10 and fraction
        // 0.5 give 50, stored as 25.
        double vertexCount = n;
        *(uint*)((byte*)generator + 8) = (uint)(vertexCount * fraction * vertexCount);
        *(bool*)((byte*)generator + 12) = allow_self_loops;
        *(int*)((byte*)generator + 16) = 0;
        *(int*)((byte*)generator + 20) = 0;
        *(uint*)((byte*)generator + 8) = *(uint*)((byte*)generator + 8) >> 1;
        // Draws the first source and target, so the generator holds a valid edge as soon as it is
        // constructed.
        GenerateRandomEdges(generator);
        return generator;
    }

    /// <summary>
    /// Delegates to ClearVectorStorage.
    /// </summary>
    internal static void ClearVectorWrapper(std.acf* vector)
    {
        ClearVectorStorage(vector);
    }

    /// <summary>
    /// Frees the block whose pointer sits at the start of the handle.
    /// </summary>
    internal static void ReleaseHandleStorage(boost.acg* handle)
    {
        delete(*(void**)handle);
    }

    /// <summary>
    /// Sets the handle's first int to zero.
    /// </summary>
    internal static boost.detail.aci* InitSmartHandle(boost.detail.aci* handle)
    {
        *(int*)handle = 0;
        return handle;
    }

    /// <summary>
    /// Frees the block whose pointer sits at the start of the handle.
    /// </summary>
    internal static void ReleaseSmartHandle(std.ack* handle)
    {
        delete(*(void**)handle);
    }

    /// <summary>
    /// Resets the size and capacity fields at offsets 16 and 20, calls csu, then copies all of
    /// _Right through css from position 0 with the count uint.MaxValue.
    /// </summary>
    internal static std.dh* AssignBufferContents(std.dh* buffer, std.dh* _Right)
    {
        *(int*)((byte*)buffer + 16) = 0;
        *(int*)((byte*)buffer + 20) = 0;
        csu(buffer, false, 0u);
        css(buffer, _Right, 0u, uint.MaxValue);
        return buffer;
    }

    /// <summary>
    /// Clears the size and capacity fields, calls epv with false, then copies _Right through eql
    /// from position 0 with the count uint.MaxValue.
    /// </summary>
    internal static std.eo* AssignStringContents(std.eo* text, std.eo* _Right)
    {
        *(int*)((byte*)text + 16) = 0;
        *(int*)((byte*)text + 20) = 0;
        epv(text, false, 0u);
        eql(text, _Right, 0u, uint.MaxValue);
        return text;
    }

    /// <summary>
    /// Returns the length stored at byte offset 16.
    /// </summary>
    internal static uint GetStringLength(std.eo* text)
    {
        return *(uint*)((byte*)text + 16);
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static std.ig* ForwardIteratorArgument(std.ig* iterator)
    {
        return iterator;
    }

    /// <summary>
    /// Zeroes the fields at offsets 16 and 20; source is not read.
    /// </summary>
    internal static std.ih* InitIteratorRange(std.ih* range, std.ig* source)
    {
        *(int*)((byte*)range + 16) = 0;
        *(int*)((byte*)range + 20) = 0;
        return range;
    }

    /// <summary>
    /// Returns the second argument; the first is not read.
    /// </summary>
    internal static std.ij* ForwardSecondArgument(std.ih* first, std.ij* second)
    {
        return second;
    }

    /// <summary>
    /// Picks a uniform source in [0, n-1], then redraws the target while it equals the source and
    /// self-loops are off.
    /// </summary>
    internal static void GenerateRandomEdges(boost.yt* generator)
    {
        // The upper bound is inclusive, so for n 10 the draws fall in 0 to 9.
        uint lastVertex = (uint)(*(int*)((byte*)generator + 4) - 1);
        // The source lands at offset 16 before the target loop compares against it.
        boost.random.acd* random = *(boost.random.acd**)generator;
        *(uint*)((byte*)generator + 16) = eyk(random, 0u, lastVertex, default(boost.mpl.zr));
        uint target;
        do
        {
            // Each draw is written to offset 20, so the stored target is always the last one
            // drawn; with self-loops allowed the first draw is kept even if it equals the source.
            target = eyk(*(boost.random.acd**)generator, 0u, lastVertex, default(boost.mpl.zr));
            *(uint*)((byte*)generator + 20) = target;
        } while (*(uint*)((byte*)generator + 16) == target && !*(bool*)((byte*)generator + 12));
    }

    /// <summary>
    /// Delegates to eqy.
    /// </summary>
    internal static void ClearAceContents(std.ace* container)
    {
        eqy(container);
    }

    /// <summary>
    /// Frees the block whose pointer sits at the start of the list.
    /// </summary>
    internal static void ReleaseAclStorage(std.acl* list)
    {
        delete(*(void**)list);
    }

    /// <summary>
    /// Frees the vector's buffer and resets its three pointers, the first two being the used range
    /// passed to erb.
    /// </summary>
    internal static void ClearVectorStorage(std.acf* vector)
    {
        void** fields = (void**)vector;
        // A null first pointer means there is no buffer, so a second call does nothing.
        if (fields[0] != null)
        {
            // fvp runs first, then erb over the stored range, and only then is the buffer freed.
            fvp((std._Container_base0*)vector);
            erb(vector, fields[0], fields[1]);
            delete(fields[0]);
            // Clearing all three pointers leaves an empty vector that can be freed again without
            // harm.
            fields[0] = null;
            fields[1] = null;
            fields[2] = null;
        }
    }

    /// <summary>
    /// Zeroes both int counters and returns the block.
    /// </summary>
    internal static std.acm* InitPairCounters(std.acm* counters)
    {
        *(int*)counters = 0;
        *(int*)((byte*)counters + 4) = 0;
        return counters;
    }

    /// <summary>
    /// Sets the handle's first int to zero.
    /// </summary>
    internal static boost.aco* InitCounterHandle(boost.aco* handle)
    {
        *(int*)handle = 0;
        return handle;
    }

    /// <summary>
    /// Reinterprets the pointer as the storage type; nothing is read.
    /// </summary>
    internal static boost.detail.aci* CastToHandleStorage(boost.acj* handle)
    {
        return (boost.detail.aci*)handle;
    }

    internal static boost.detail.aci* CastToHandleStorageAlt(boost.acj* handle)
    {
        return (boost.detail.aci*)handle;
    }

    /// <summary>
    /// Returns the second argument; the first is not read.
    /// </summary>
    internal static std.hy* ForwardHyPointer(std.hy* first, std.hy* second)
    {
        return second;
    }

    /// <summary>
    /// Stores the new length at offset 16 and writes a terminating '\0' at that index.
    /// </summary>
    internal static void SetStringLength(std.eo* text, uint _Newsize)
    {
        *(int*)((byte*)text + 16) = (int)_Newsize;
        // A capacity of 8 or more at offset 20 means the characters sit in a separate buffer whose
        // pointer heads the object; below 8 they sit inline at the object's start.
        char* buffer = 8u <= *(uint*)((byte*)text + 20) ? *(char**)text : (char*)text;
        buffer[_Newsize] = '\0';
    }

    /// <summary>
    /// Returns the second argument; the first is not read.
    /// </summary>
    internal static std.ij* ForwardIterator2Pointer(std.ij* first, std.ij* second)
    {
        return second;
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static std.ij* ForwardIteratorSelf(std.ij* iterator)
    {
        return iterator;
    }

    /// <summary>
    /// Frees the buffer; the allocator and count are not read.
    /// </summary>
    internal static void ReleaseWideBuffer(std.ij* allocator, char* _Ptr, uint _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Zeroes the fields at offsets 16 and 20 and returns the state.
    /// </summary>
    internal static std.im* InitIterationState(std.im* state)
    {
        *(int*)((byte*)state + 16) = 0;
        *(int*)((byte*)state + 20) = 0;
        return state;
    }

    /// <summary>
    /// Always returns 1.
    /// </summary>
    internal static uint UnitCount()
    {
        return 1u;
    }

    /// <summary>
    /// Returns a fixed limit constant.
    /// </summary>
    internal static uint MaxIndexCount()
    {
        return 2147483646u;
    }

    /// <summary>
    /// Frees the node; the list is not read.
    /// </summary>
    internal static void ReleaseAclNode(std.acl* list, std.acq* _Pnode)
    {
        delete(_Pnode);
    }

    /// <summary>
    /// Sets the handle's first int to zero and returns it.
    /// </summary>
    internal static std.zq* InitZqHandle(std.zq* handle)
    {
        *(int*)handle = 0;
        return handle;
    }
}
