/*
 * Low-level memory helpers for a graph's containers, which treat every container and iterator as
 * raw 32-bit words. Array allocators check a per-type element limit before calling @new, and call
 * fvy and return null when the limit is passed or @new gives null. Vector records hold three words
 * at offsets 0, 4 and 8: start, end, and a third word. Init, move and reset helpers set these
 * words in a fixed order, and iterators and cells are single words. Slot helpers copy one value
 * into a non-null slot; range helpers shift raw pointers with memmove or step through 12-byte
 * elements.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static partial class Module1
{
internal static unsafe float* AllocateFloats(uint _Count, float* hint)
{
  void *@this;

  @this = null;
  if (_Count != 0)
  {
    if (1073741823U < _Count || (@this = @new(_Count * 4U)) == null)
    {
      fvy();
      return null;
    }
  }

  return (float *)@this;
}

internal static unsafe double* AllocateDoubles(uint _Count, double* hint)
{
  void *@this;

  @this = null;
  if (_Count != 0)
  {
    if (536870911U < _Count || (@this = @new(_Count * 8U)) == null)
    {
      fvy();
      return null;
    }
  }

  return (double *)@this;
}

/// <summary>
/// Elements are 12 bytes, the same stride DestroyElementRange walks. The limit gives 357913941 * 12
/// = 4294967292 bytes, the largest multiple of 12 that fits in uint.
/// </summary>
internal static unsafe BetweennessSlot* AllocateElements(uint _Count, BetweennessSlot* hint)
{
  void *@this;

  @this = null;
  if (_Count != 0)
  {
    if (357913941U < _Count || (@this = @new(_Count * 12U)) == null)
    {
      fvy();
      return null;
    }
  }

  return (BetweennessSlot *)@this;
}

/// <summary>
/// Writes the single value *_Val into each of _Count consecutive slots, so _Val is never advanced.
/// It returns the slot just past the last one written, for example _Dest + 3 for a count of 3. A
/// zero count writes nothing and returns _Dest.
/// </summary>
internal static unsafe HeapElement2** CopyHeapNodePointers(HeapElement2** _Dest, uint _Count, HeapElement2** _Val)
{
  HeapElement2 **ReturnValue = default;
  uint _Cnt;

  _Cnt = _Count;
  ReturnValue = _Dest;
  if (0U < _Count)
  {
    do
    {
      *ReturnValue = *_Val;
      _Cnt -= 1U;
      ReturnValue += 1;
    } while (_Cnt > 0);
  }

  return ReturnValue;
}

internal static unsafe HookBase* IdentityTraits(HookBase* obj)
{
  return obj;
}

internal static unsafe LinkNode* IdentityLinkNode(LinkNode* obj)
{
  return obj;
}

/// <summary>
/// If the copy throws before the flag is set, the finally block passes the slot to delete. On the
/// normal path nothing is released. A null _Ptr skips the copy but still counts as constructed.
/// </summary>
internal static unsafe void ConstructNodePointer(FloatTreeDeallocator* a, FloatTreeNode** _Ptr, FloatTreeNode** _V0)
{
  FloatTreeNode** pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe void ConstructSmallNodePointer(IntTreeDeallocator* a, IntTreeNode** _Ptr, IntTreeNode** _V0)
{
  IntTreeNode** pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe HeapElement* IdentityHeapHandle(HeapElement* obj)
{
  return obj;
}

internal static unsafe FloatTreeNode* AllocateLargeNodes(uint _Count, FloatTreeNode* hint)
{
  void *@this;

  @this = null;
  if (_Count != 0)
  {
    if (178956970U < _Count || (@this = @new(_Count * 24U)) == null)
    {
      fvy();
      return null;
    }
  }

  return (FloatTreeNode *)@this;
}

internal static unsafe IntTreeNode* AllocateSmallNodes(uint _Count, IntTreeNode* hint)
{
  void *@this;

  @this = null;
  if (_Count != 0)
  {
    if (178956970U < _Count || (@this = @new(_Count * 24U)) == null)
    {
      fvy();
      return null;
    }
  }

  return (IntTreeNode *)@this;
}

/// <summary>
/// Copies the int stored at a + 4 into the cell, unlike StoreOffsetAddress, which stores the
/// address a + 4 itself.
/// </summary>
internal static unsafe IntrusiveCell* StoreOffsetCell(IntrusiveOffsetSource* a, IntrusiveCell* b)
{
  *(int*)b = *(int*)((byte*)a + 4);
  return b;
}

/// <summary>
/// Stores the address a + 4, cut to 32 bits, rather than the value held there.
/// </summary>
internal static unsafe IntrusiveCell* StoreOffsetAddress(IntrusiveOffsetSource* a, IntrusiveCell* b)
{
  *(int*)b = (int)((byte*)a + 4);
  return b;
}

/// <summary>
/// All three words are zeroed first, so ede receives an empty vector together with _Count.
/// </summary>
internal static unsafe ExPtr* InitVector(ExPtr* a, uint _Count)
{
  *(int*)a = 0;
  *(int*)((byte*)a + 4) = 0;
  *(int*)((byte*)a + 8) = 0;
  ede(a, _Count);
  return a;
}

/// <summary>
/// The target's words are zeroed before MoveAssignVector runs, so fwo sees an empty target rather
/// than leftover memory.
/// </summary>
internal static unsafe ExPtr* InitVector(ExPtr* a, ExPtr* _Right)
{
  *(int*)a = 0;
  *(int*)((byte*)a + 4) = 0;
  *(int*)((byte*)a + 8) = 0;
  MoveAssignVector(a, _Right);
  return a;
}

/// <summary>
/// Takes the start word at offset 0 and adds _Pos * 4 bytes. For a start of 1000 and _Pos 5, the
/// result is 1020. No range check is made.
/// </summary>
internal static unsafe float* ElementAtOffset(ExPtr* a, uint _Pos)
{
  return (float *)(*(int*)a + (int)(_Pos * 4U));
}

/// <summary>
/// The byte distance between the end word (offset 4) and the start word (offset 0), shifted right
/// by 3, gives a count of 8-byte doubles. For example, 1048 - 1000 = 48 bytes gives 6.
/// </summary>
internal static unsafe uint SizeInElements(DoubleArrayArg* a)
{
  return (uint)((*(int*)((byte*)a + 4) - *(int*)a) >> 3);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool CellsNotEqual(IntrusiveCell* l, IntrusiveCell* r)
{
  return *(int*)l != *(int*)r;
}

internal static unsafe HeapElement* ReadCellHandle(IntrusiveCell* a)
{
  return (HeapElement*)*(int*)a;
}

internal static unsafe IntrusiveCellRef* CopyCellRef(IntrusiveCell* a, IntrusiveCellRef* b)
{
  *(int*)b = *(int*)a;
  return b;
}

/// <summary>
/// Same word copy as StoreOffsetCell: it reads the value at a + 4, not its address.
/// </summary>
internal static unsafe IntrusiveCell* LoadOffsetCell(IntrusiveOffsetSource* a, IntrusiveCell* b)
{
  *(int*)b = *(int*)((byte*)a + 4);
  return b;
}

internal static unsafe IntrusiveCell* LoadOffsetAddress(IntrusiveOffsetSource* a, IntrusiveCell* b)
{
  *(int*)b = (int)((byte*)a + 4);
  return b;
}

/// <summary>
/// fwo runs on both vectors before any word is overwritten. The three words are then copied and the
/// source is zeroed, so afterwards only a refers to the storage and _Right reads as empty.
/// </summary>
internal static unsafe void MoveAssignVector(ExPtr* a, ExPtr* _Right)
{
  fwo((std._Container_base0*)a, (std._Container_base0*)_Right);
  *(int*)a = *(int*)_Right;
  *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
  *(int*)((byte*)a + 8) = *(int*)((byte*)_Right + 8);
  *(int*)_Right = 0;
  *(int*)((byte*)_Right + 4) = 0;
  *(int*)((byte*)_Right + 8) = 0;
}

/// <summary>
/// Ignores the cell and returns null every time.
/// </summary>
internal static unsafe HookBase* NullTraitsFrom(IntrusiveCell* a)
{
  return null;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool CellsEqual(IntrusiveCell* l, IntrusiveCell* r)
{
  return *(int*)l == *(int*)r;
}

internal static unsafe HeapElement* ReadCellHandleValue(IntrusiveCell* a)
{
  return (HeapElement*)*(int*)a;
}

/// <summary>
/// Copies the start word (offset 0) into the iterator.
/// </summary>
internal static unsafe FloatIterator2* ReadVectorFirst(ExPtr* a, FloatIterator2* b)
{
  *(int*)b = *(int*)a;
  return b;
}

/// <summary>
/// Copies the end word (offset 4) into the iterator.
/// </summary>
internal static unsafe FloatIterator2* ReadVectorSecond(ExPtr* a, FloatIterator2* b)
{
  *(int*)b = *(int*)((byte*)a + 4);
  return b;
}

/// <summary>
/// Only the node pointer is stored; traits_ptr is not read.
/// </summary>
internal static unsafe IntrusiveCell* StoreLinkPointer(IntrusiveCell* a, LinkNode** nodeptr, HookBase** traits_ptr)
{
  *(int*)a = *(int*)nodeptr;
  return a;
}

/// <summary>
/// The tag parameter is not read, so this gives the same result as ReadCellHandle.
/// </summary>
internal static unsafe HeapElement* ReadTaggedCellHandle(IntrusiveCell* a, IntrusiveTag tag)
{
  return (HeapElement*)*(int*)a;
}

/// <summary>
/// fvp runs first; then the end word is set to the start word, so SizeInElements gives 0 while the
/// start word stays in place.
/// </summary>
internal static unsafe void ResetVectorToStart(ExPtr* a)
{
  fvp((std._Container_base0*)a);
  *(int*)((byte*)a + 4) = *(int*)a;
}

/// <summary>
/// Stores _Parg as a 32-bit word; the vector argument is not read.
/// </summary>
internal static unsafe FloatIterator2* SetFloatIterator(FloatIterator2* a, float* _Parg, std._Container_base0* _Pvector)
{
  *(int*)a = (int)_Parg;
  return a;
}

/// <summary>
/// _Off is a count of floats turned into bytes: _Off 3 adds 12, and _Off -2 subtracts 8.
/// </summary>
internal static unsafe FloatIterator2* AdvanceFloatIterator(FloatIterator2* a, int _Off)
{
  *(int*)a = *(int*)a + (_Off << 2);
  return a;
}

/// <summary>
/// Iterators are compared only by their first word.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IteratorsEqual(VectorIterator* a, VectorIterator* _Right)
{
  return *(int*)a == *(int*)_Right;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IteratorsNotEqual(VectorIterator* a, VectorIterator* _Right)
{
  return *(int*)a != *(int*)_Right;
}

internal static unsafe VectorIterator* SetVectorIterator(VectorIterator* a, float* _Parg, std._Container_base0* _Pvector)
{
  *(int*)a = (int)_Parg;
  return a;
}

/// <summary>
/// Same 4-byte stride as AdvanceFloatIterator: an offset of 4 moves 16 bytes.
/// </summary>
internal static unsafe VectorIterator* AdvanceVectorIterator(VectorIterator* a, int _Off)
{
  *(int*)a = *(int*)a + (_Off << 2);
  return a;
}

/// <summary>
/// Has an empty body, so a is left unchanged.
/// </summary>
internal static unsafe void NoOpIteratorAssign(VectorIterator* a, VectorIterator* other)
{
}

internal static unsafe int* IdentityIntPointer(int* _Arg)
{
  return _Arg;
}

internal static unsafe int* IdentityIntPointerAlt(int* _Arg)
{
  return _Arg;
}

/// <summary>
/// Writes the first value at offset 0 and the second at offset 4; the last argument is not read.
/// </summary>
internal static unsafe IntPair* InitPairInt(IntPair* a, int* _Val1, int* _Val2, void** unused)
{
  *(int*)a = *_Val1;
  *(int*)((byte*)a + 4) = *_Val2;
  return a;
}

internal static unsafe IntPair* AssignPairInt(IntPair* a, IntPair* _Right, void** unused)
{
  *(int*)a = *(int*)_Right;
  *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
  return a;
}

internal static unsafe float* IdentityFloatPointer(float* _Arg)
{
  return _Arg;
}

/// <summary>
/// Float at offset 0 and int at offset 4, the layout PairFloatIntLess compares.
/// </summary>
internal static unsafe NodeRank* InitPairFloatInt(NodeRank* a, float* _Val1, int* _Val2, void** unused)
{
  *(float*)a = *_Val1;
  *(int*)((byte*)a + 4) = *_Val2;
  return a;
}

internal static unsafe NodeRank* AssignPairFloatInt(NodeRank* a, NodeRank* _Right, void** unused)
{
  *(float*)a = *(float*)_Right;
  *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
  return a;
}

internal static unsafe uint* IdentityUIntPointer(uint* _Arg)
{
  return _Arg;
}

/// <summary>
/// The uint is copied through an int pointer, so its bits are kept as they are.
/// </summary>
internal static unsafe FloatIntPair* InitPairFloatUInt(FloatIntPair* a, float* _Val1, uint* _Val2, void** unused)
{
  *(float*)a = *_Val1;
  *(int*)((byte*)a + 4) = *(int*)_Val2;
  return a;
}

internal static unsafe FloatIntPair* AssignPairFloatUInt(FloatIntPair* a, FloatIntPair* _Right, void** unused)
{
  *(float*)a = *(float*)_Right;
  *(int*)((byte*)a + 4) = *(int*)((byte*)_Right + 4);
  return a;
}

internal static unsafe float* IdentityFloatPointerAlt(float* _Arg)
{
  return _Arg;
}

internal static unsafe uint* IdentityUIntPointerAlt(uint* _Arg)
{
  return _Arg;
}

/// <summary>
/// Linear search that compares the 32-bit words of the pointers. It returns the first slot equal to
/// *_Val, or _Last when there is no match. An empty range returns _First, which equals _Last. _Val
/// is read only once, before the loop.
/// </summary>
internal static unsafe Graph2.Node** FindNodePointer(Graph2.Node** _First, Graph2.Node** _Last, Graph2.Node** _Val)
{
  uint _V;

  if (_First != _Last)
  {
    _V = (uint)(*(int*)_Val);
    while (*(int*)_First != (int)_V)
    {
      _First += 1;
      if (_First == _Last)
      {
        break;
      }
    }
  }

  return _First;
}

internal static unsafe NodeIterator* SetNodeIterator(NodeIterator* _Iter, Graph2.Node** _Right)
{
  *(int*)_Iter = (int)_Right;
  return _Iter;
}

/// <summary>
/// Same copy-then-flag pattern as ConstructNodePointer: delete runs only if the copy throws.
/// </summary>
internal static unsafe void ConstructNodeSlot(NodeAllocator* _Al, Graph2.Node** _Ptr, Graph2.Node** _V0)
{
  Graph2.Node **pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe void ConstructNodeSlotAlt(NodeAllocator* _Al, Graph2.Node** _Ptr, Graph2.Node** _V0)
{
  Graph2.Node **pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe Graph2.Node** IdentityNodePointer(Graph2.Node** _Arg)
{
  return _Arg;
}

/// <summary>
/// Copies the value into a non-null slot with no exception guard; a null slot is skipped.
/// </summary>
internal static unsafe void AssignNodeSlot(NodeAllocator* _Al, Graph2.Node** _Ptr, Graph2.Node** _V0)
{
  if (_Ptr != null)
  {
    *_Ptr = *_V0;
  }
}

/// <summary>
/// Returns a default tag and does not read first or last. Its type matches the tag parameter of
/// MoveNodeRange.
/// </summary>
internal static unsafe std._Scalar_ptr_iterator_tag NodeScalarIteratorTag(Graph2.Node** first, Graph2.Node** last)
{
  std._Scalar_ptr_iterator_tag ReturnValue = default;

  return ReturnValue;
}

/// <summary>
/// The byte distance is shifted right by 2 and multiplied by 4, so it is rounded down to whole
/// 4-byte entries. For 3 pointers this gives 12 bytes. memmove allows the two ranges to overlap.
/// The return value is the end of the copied block at _Dest.
/// </summary>
internal static unsafe Graph2.Node** MoveNodeRange(Graph2.Node** _First, Graph2.Node** _Last, Graph2.Node** _Dest, std._Scalar_ptr_iterator_tag tag)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  memmove(_Dest, _First, _Count);
  return (Graph2.Node **)((byte*)_Dest + _Count);
}

internal static unsafe void ConstructEdgeSlot(EdgeAllocator* _Al, Graph2.Edge** _Ptr, Graph2.Edge** _V0)
{
  Graph2.Edge **pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe Graph2.Edge** IdentityEdgePointer(Graph2.Edge** _Arg)
{
  return _Arg;
}

internal static unsafe void AssignEdgeSlot(EdgeAllocator* _Al, Graph2.Edge** _Ptr, Graph2.Edge** _V0)
{
  if (_Ptr != null)
  {
    *_Ptr = *_V0;
  }
}

/// <summary>
/// A null _Ptr leaves the slot untouched but still sets the flag, so delete is not reached.
/// </summary>
internal static unsafe void ConstructNodePointerSlot(NodePointerAllocator* _Al, NodePointerHolder** _Ptr, NodePointerHolder** _V0)
{
  NodePointerHolder **pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

/// <summary>
/// Has an empty body, so neither the slot nor the holder it points to is changed.
/// </summary>
internal static unsafe void DestroyNodePointerSlot(NodePointerAllocator* _Al, NodePointerHolder** _Ptr)
{
}

internal static unsafe void ConstructVectorSlot(ExPtrAllocator* _Al, ExPtr** _Ptr, ExPtr** _V0)
{
  ExPtr **pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe void DestroyVectorSlot(ExPtrAllocator* _Al, ExPtr** _Ptr)
{
}

/// <summary>
/// Int version of the guarded copy; delete runs only if the copy throws.
/// </summary>
internal static unsafe void ConstructIntSlot(IntAllocator* _Al, int* _Ptr, int* _V0)
{
  int *pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe int* IdentityIntSlot(int* _Arg)
{
  return _Arg;
}

internal static unsafe void AssignIntSlot(IntAllocator* _Al, int* _Ptr, int* _V0)
{
  if (_Ptr != null)
  {
    *_Ptr = *_V0;
  }
}

/// <summary>
/// Float version of the same pattern: the slot is handed to delete only if the copy throws.
/// </summary>
internal static unsafe void ConstructFloatSlot(FloatAllocator* _Al, float* _Ptr, float* _V0)
{
  float *pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe float* IdentityFloatSlot(float* _Arg)
{
  return _Arg;
}

internal static unsafe void AssignFloatSlot(FloatAllocator* _Al, float* _Ptr, float* _V0)
{
  if (_Ptr != null)
  {
    *_Ptr = *_V0;
  }
}

internal static unsafe IntPair* IdentityPairInt(IntPair* _Arg)
{
  return _Arg;
}

/// <summary>
/// Same guarded copy for slots that hold NodeBetweenness pointers.
/// </summary>
internal static unsafe void ConstructBetweennessSlot(NodeBetweennessAllocator* _Al, Graph2.NodeBetweenness** _Ptr, Graph2.NodeBetweenness** _V0)
{
  Graph2.NodeBetweenness **pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

/// <summary>
/// Returns true without reading either allocator.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AllocatorsEqual(BetweennessAllocator* _Left, BetweennessAllocator* _Right)
{
  return true;
}

/// <summary>
/// Same byte count as MoveNodeRange; for example, 5 pointers give 20 bytes moved, and the result is
/// _Dest + 5.
/// </summary>
internal static unsafe Graph2.NodeBetweenness** MoveBetweennessRange(Graph2.NodeBetweenness** _First, Graph2.NodeBetweenness** _Last, Graph2.NodeBetweenness** _Dest, std._Scalar_ptr_iterator_tag tag)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  memmove(_Dest, _First, _Count);
  return (Graph2.NodeBetweenness **)((byte*)_Dest + _Count);
}

/// <summary>
/// Adds the byte count to the pointer memmove returns, which is _Dest, so the result equals
/// MoveBetweennessRange's.
/// </summary>
internal static unsafe Graph2.NodeBetweenness** MoveBetweennessRangeAlloc(Graph2.NodeBetweenness** _First, Graph2.NodeBetweenness** _Last, Graph2.NodeBetweenness** _Dest, BetweennessAllocator* _Al)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  return (Graph2.NodeBetweenness **)((byte*)memmove(_Dest, _First, _Count) + _Count);
}

internal static unsafe Graph2.NodePosition** IdentityNodePosition(Graph2.NodePosition** _Arg)
{
  return _Arg;
}

internal static unsafe ConstIntHandle* IdentityConstIntHandle(ConstIntHandle* _Arg)
{
  return _Arg;
}

internal static unsafe BetweennessSlot* IdentityElement(BetweennessSlot* _Arg)
{
  return _Arg;
}

/// <summary>
/// csq builds the element in place. If it throws before the flag is set, the finally block hands
/// the slot to delete.
/// </summary>
internal static unsafe void ConstructElement(ElementAllocator* _Al, BetweennessSlot* _Ptr, BetweennessSlot* _V0)
{
  BetweennessSlot *pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      csq(_Ptr, _V0);
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe BetweennessSlot* IdentityElementAlt(BetweennessSlot* _Arg)
{
  return _Arg;
}

internal static unsafe void ConstructElementAlt(ElementAllocator* _Al, BetweennessSlot* _Ptr, BetweennessSlot* _V0)
{
  BetweennessSlot *pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      csq(_Ptr, _V0);
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

/// <summary>
/// Has an empty body, so the element is left in place.
/// </summary>
internal static unsafe void DisposeNothing(boost.intrusive.detail.null_disposer* a, HeapElement* element)
{
}

/// <summary>
/// Has an empty body, so the pointed-to nodes are not touched.
/// </summary>
internal static unsafe void DestroyNodeRange(Graph2.Node** _First, Graph2.Node** _Last, GraphNodeSlotAllocator* _Al, std._Scalar_ptr_iterator_tag tag)
{
}

internal static unsafe std._Scalar_ptr_iterator_tag EdgeScalarIteratorTag(Graph2.Edge** first, Graph2.Edge** last)
{
  std._Scalar_ptr_iterator_tag ReturnValue = default;

  return ReturnValue;
}

internal static unsafe void DestroyEdgeRange(Graph2.Edge** _First, Graph2.Edge** _Last, EdgeArrayAllocator* _Al, std._Scalar_ptr_iterator_tag tag)
{
}

/// <summary>
/// Reads the header at byte offset 16 of the node through eis and adds one. A result of 0 from eis
/// gives 1, and the uint wraps to 0 only if eis returns 4294967295.
/// </summary>
internal static unsafe uint HeapNodeOffsetCount(HeapElement2* n)
{
  return eis((IntrusiveHeader*)((byte*)n + 16)) + 1U;
}

/// <summary>
/// Same 4-byte-entry count as MoveNodeRange, taken through the memmove return value.
/// </summary>
internal static unsafe Graph2.Node** MoveNodeRangeAlloc(Graph2.Node** _First, Graph2.Node** _Last, Graph2.Node** _Dest, GraphNodeSlotAllocator* _Al)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  return (Graph2.Node **)((byte*)memmove(_Dest, _First, _Count) + _Count);
}

internal static unsafe Graph2.Edge** MoveEdgeRangeAlloc(Graph2.Edge** _First, Graph2.Edge** _Last, Graph2.Edge** _Dest, EdgeArrayAllocator* _Al)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  return (Graph2.Edge **)((byte*)memmove(_Dest, _First, _Count) + _Count);
}

internal static unsafe std._Scalar_ptr_iterator_tag NodePointerScalarIteratorTag(NodePointerHolder** first, NodePointerHolder** last)
{
  std._Scalar_ptr_iterator_tag ReturnValue = default;

  return ReturnValue;
}

internal static unsafe void DestroyNodePointerRange(NodePointerHolder** _First, NodePointerHolder** _Last, NodePointerRangeAllocator* _Al, std._Scalar_ptr_iterator_tag tag)
{
}

/// <summary>
/// Moves raw holder pointers only; the holders themselves are neither copied nor released.
/// </summary>
internal static unsafe NodePointerHolder** MoveNodePointerRange(NodePointerHolder** _First, NodePointerHolder** _Last, NodePointerHolder** _Dest, NodePointerRangeAllocator* _Al)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  return (NodePointerHolder **)((byte*)memmove(_Dest, _First, _Count) + _Count);
}

internal static unsafe std._Scalar_ptr_iterator_tag VectorScalarIteratorTag(ExPtr** first, ExPtr** last)
{
  std._Scalar_ptr_iterator_tag ReturnValue = default;

  return ReturnValue;
}

internal static unsafe void DestroyVectorRange(ExPtr** _First, ExPtr** _Last, ExPtrSlotAllocator* _Al, std._Scalar_ptr_iterator_tag tag)
{
}

/// <summary>
/// The result is _Dest advanced by the same number of bytes that were moved.
/// </summary>
internal static unsafe ExPtr** MoveVectorRange(ExPtr** _First, ExPtr** _Last, ExPtr** _Dest, ExPtrSlotAllocator* _Al)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  return (ExPtr **)((byte*)memmove(_Dest, _First, _Count) + _Count);
}

internal static unsafe HeapElement2** IdentityHeapNodePointer(HeapElement2** _Arg)
{
  return _Arg;
}

/// <summary>
/// Compares pairs in lexicographic order: first the float, and on a tie the int at offset 4. For
/// example, (1.0, 5) &lt; (1.0, 7) is true and (2.0, 0) &lt; (1.0, 9) is false. If either float is
/// NaN, both float tests fail and the ints decide the result.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool PairFloatIntLess(NodeRank* _Left, NodeRank* _Right)
{
  float _V1;
  float _V2;

  _V1 = *(float*)_Left;
  _V2 = *(float*)_Right;
  if (!((double)_V1 < (double)_V2))
  {
    if (((double)_V2 < (double)_V1) || (*(int*)((byte*)_Left + 4) >= *(int*)((byte*)_Right + 4)))
    {
      return false;
    }
  }

  return true;
}

internal static unsafe std._Scalar_ptr_iterator_tag IntScalarIteratorTag(int* first, int* last)
{
  std._Scalar_ptr_iterator_tag ReturnValue = default;

  return ReturnValue;
}

/// <summary>
/// Has an empty body: ints need no teardown here.
/// </summary>
internal static unsafe void DestroyIntRange(int* _First, int* _Last, IntArrayAllocator* _Al, std._Scalar_ptr_iterator_tag tag)
{
}

/// <summary>
/// For ints the 4-byte rounding is exact: 7 ints give 28 bytes, and the result is _Dest + 7.
/// </summary>
internal static unsafe int* MoveIntRange(int* _First, int* _Last, int* _Dest, IntArrayAllocator* _Al)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  return (int*)((byte*)memmove(_Dest, _First, _Count) + _Count);
}

internal static unsafe std._Scalar_ptr_iterator_tag FloatScalarIteratorTag(float* first, float* last)
{
  std._Scalar_ptr_iterator_tag ReturnValue = default;

  return ReturnValue;
}

internal static unsafe void DestroyFloatRange(float* _First, float* _Last, FloatArrayAllocator* _Al, std._Scalar_ptr_iterator_tag tag)
{
}

/// <summary>
/// Same count as MoveIntRange, applied to floats.
/// </summary>
internal static unsafe float* MoveFloatRange(float* _First, float* _Last, float* _Dest, FloatArrayAllocator* _Al)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  return (float *)((byte*)memmove(_Dest, _First, _Count) + _Count);
}

internal static unsafe void DestroyNodeHandleSlot(NodeHandleAllocator* _Al, FloatTreeNode** _Ptr)
{
}

/// <summary>
/// Gives the same result as MoveBetweennessRangeAlloc.
/// </summary>
internal static unsafe Graph2.NodeBetweenness** MoveBetweennessRangeBlock(Graph2.NodeBetweenness** _First, Graph2.NodeBetweenness** _Last, Graph2.NodeBetweenness** _Dest, BetweennessAllocator* _Al)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  return (Graph2.NodeBetweenness **)((byte*)memmove(_Dest, _First, _Count) + _Count);
}

internal static unsafe std._Scalar_ptr_iterator_tag DoubleScalarIteratorTag(double* first, double* last)
{
  std._Scalar_ptr_iterator_tag ReturnValue = default;

  return ReturnValue;
}

internal static unsafe void DestroyDoubleRange(double* _First, double* _Last, DoubleAllocator2* _Al, std._Scalar_ptr_iterator_tag tag)
{
}

/// <summary>
/// Returns null without reading its argument.
/// </summary>
internal static unsafe double* NullDoublePointer(double* pointer)
{
  return null;
}

/// <summary>
/// Writes *_Pval into _Count doubles starting at _First; a count of zero writes nothing. The last
/// unnamed double pointer is not read.
/// </summary>
internal static unsafe void FillDoubleRange(double* _First, uint _Count, double* _Pval, DoubleAllocator2* allocator, double* unusedValue, std._Scalar_ptr_iterator_tag tag)
{
  double *_Reserved1;
  uint _Cnt;

  _Cnt = _Count;
  _Reserved1 = _First;
  if (0U < _Count)
  {
    do
    {
      *_Reserved1 = *_Pval;
      _Cnt -= 1U;
      _Reserved1 += 1;
    } while (_Cnt > 0);
  }
}

internal static unsafe void DestroySmallNodePointerSlot(NodeSmallAllocator* _Al, IntTreeNode** _Ptr)
{
}

/// <summary>
/// Returns the non-scalar tag, the tag type taken by DestroyElementRange and passed on by
/// MoveElementRange.
/// </summary>
internal static unsafe std._Nonscalar_ptr_iterator_tag ElementNonScalarIteratorTag(BetweennessSlot* first, BetweennessSlot* last)
{
  std._Nonscalar_ptr_iterator_tag ReturnValue = default;

  return ReturnValue;
}

/// <summary>
/// Walks in 12-byte steps, the size AllocateElements uses, and calls ctq on each element. _Last
/// must lie a whole number of 12-byte steps past _First, or the loop never reaches it. Equal
/// pointers do nothing.
/// </summary>
internal static unsafe void DestroyElementRange(BetweennessSlot* _First, BetweennessSlot* _Last, BetweennessAllocator2* _Al, std._Nonscalar_ptr_iterator_tag tag)
{
  if (_First != _Last)
  {
    do
    {
      ctq(_First);
      _First = (BetweennessSlot*)((byte*)_First + 12);
    } while (_First != _Last);
  }
}

/// <summary>
/// Passes a default non-scalar tag to ejm and returns ejm's result unchanged.
/// </summary>
internal static unsafe BetweennessSlot* MoveElementRange(BetweennessSlot* _First, BetweennessSlot* _Last, BetweennessSlot* _Dest, BetweennessAllocator2* _Al)
{
  std._Nonscalar_ptr_iterator_tag _Ncat;

  _Ncat = default;
  return ejm(_First, _Last, _Dest, _Al, default, _Ncat);
}

internal static unsafe void DestroyNodeLargeHandle(NodeHandleAllocator* _Al, FloatTreeKey* _Ptr)
{
}

internal static unsafe void DestroyNodeSmallHandle(NodeSmallAllocator* _Al, IntTreeKey* _Ptr)
{
}

internal static unsafe HeapElement2** IdentityHeapNodeSource(HeapElement2** _Src)
{
  return _Src;
}

/// <summary>
/// Same as CopyHeapNodePointers: *_Val is repeated _Count times, and the slot after the last one
/// written is returned.
/// </summary>
internal static unsafe HeapElement2** FillHeapNodePointers(HeapElement2** _Dest, uint _Count, HeapElement2** _Val)
{
  HeapElement2 **ReturnValue = default;
  uint _Cnt;

  _Cnt = _Count;
  ReturnValue = _Dest;
  if (0U < _Count)
  {
    do
    {
      *ReturnValue = *_Val;
      _Cnt -= 1U;
      ReturnValue += 1;
    } while (_Cnt > 0);
  }

  return ReturnValue;
}

/// <summary>
/// Stores _Src into *_Dest and returns the destination, not the stored value.
/// </summary>
internal static unsafe HeapElement2*** SetHeapNodePointer(HeapElement2*** _Dest, HeapElement2** _Src)
{
  *_Dest = _Src;
  return _Dest;
}

internal static unsafe FloatTreeNode** IdentityNodePointerSlot(FloatTreeNode** _Arg)
{
  return _Arg;
}

/// <summary>
/// Delete runs only if the copy fails before the flag is set; otherwise the slot keeps *_V0.
/// </summary>
internal static unsafe void ConstructNodeHandleSlot(NodeHandleAllocator* _Al, FloatTreeNode** _Ptr, FloatTreeNode** _V0)
{
  FloatTreeNode **pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe IntTreeNode** IdentitySmallNodePointer(IntTreeNode** _Arg)
{
  return _Arg;
}

/// <summary>
/// Small-node version of the same guarded pointer copy.
/// </summary>
internal static unsafe void ConstructSmallNodeSlot(NodeSmallAllocator* _Al, IntTreeNode** _Ptr, IntTreeNode** _V0)
{
  IntTreeNode **pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      *_Ptr = *_V0;
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe ExPtr* IdentityVector(ExPtr* _Arg)
{
  return _Arg;
}

/// <summary>
/// The allocator argument is not read; the node is passed to dmu as a HeapNode.
/// </summary>
internal static unsafe void ReleaseHeapNode(HeapAllocator* a, HeapElement2* _Ptr)
{
  dmu((HeapNode*)_Ptr);
}

internal static unsafe LinkNode* ReadLinkNode(LinkNode** ptr)
{
  return *ptr;
}

/// <summary>
/// Writes 0f into _Count consecutive floats; the allocator argument is not read.
/// </summary>
internal static unsafe void ZeroFloatRange(float* _First, uint _Count, FloatArrayAllocator* _Al)
{
  float *_Reserved1;
  uint _Cnt;

  _Cnt = _Count;
  _Reserved1 = _First;
  if (0U < _Count)
  {
    do
    {
      *_Reserved1 = 0f;
      _Cnt -= 1U;
      _Reserved1 += 1;
    } while (_Cnt > 0);
  }
}

/// <summary>
/// The byte count is the same as in the other range moves. The result is _Dest advanced by that
/// count, so a chained copy can continue from it.
/// </summary>
internal static unsafe float* CopyFloatRange(float* _First, float* _Last, float* _Dest)
{
  uint _Count;

  _Count = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
  memmove(_Dest, _First, _Count);
  return (float *)((byte*)_Dest + _Count);
}

/// <summary>
/// A null _Ptr is skipped; otherwise the value is written with no exception handling.
/// </summary>
internal static unsafe void AssignNodeSlotNoCheck(NodeAllocator* a, Graph2.Node** _Ptr, Graph2.Node** _Val)
{
  if (_Ptr != null)
  {
    *_Ptr = *_Val;
  }
}

internal static unsafe void AssignEdgeSlotNoCheck(EdgeAllocator* a, Graph2.Edge** _Ptr, Graph2.Edge** _Val)
{
  if (_Ptr != null)
  {
    *_Ptr = *_Val;
  }
}

internal static unsafe void AssignIntSlotNoCheck(IntAllocator* a, int* _Ptr, int* _Val)
{
  if (_Ptr != null)
  {
    *_Ptr = *_Val;
  }
}

internal static unsafe void AssignFloatSlotNoCheck(FloatAllocator* a, float* _Ptr, float* _Val)
{
  if (_Ptr != null)
  {
    *_Ptr = *_Val;
  }
}

/// <summary>
/// Stores the slot address as one 32-bit word, which ReadNodeIteratorValue turns back into a
/// pointer.
/// </summary>
internal static unsafe NodeIterator* SetNodeIteratorValue(NodeIterator* a, Graph2.Node** _Right)
{
  *(int*)a = (int)_Right;
  return a;
}

internal static unsafe Graph2.Node** ReadNodeIteratorValue(NodeIterator* a)
{
  return (Graph2.Node**)*(int*)a;
}

/// <summary>
/// The count is the int at offset 4, reinterpreted as uint.
/// </summary>
internal static unsafe uint ListSizeValue(FloatTreeHeadBase* a)
{
  return (uint)(*(int*)((byte*)a + 4));
}

/// <summary>
/// The head argument is not read; only the node is passed to delete.
/// </summary>
internal static unsafe void ReleaseListNode(FloatTreeHeadBase* a, FloatTreeNode* _Newnode)
{
  delete((void*)_Newnode);
}

internal static unsafe void ReleaseListNodeAlt(FloatTreeStorage* a, FloatTreeNode* _Pnode)
{
  delete((void*)_Pnode);
}

internal static unsafe void ReleaseSmallListNode(IntTreeBase* a, IntTreeNode* _Newnode)
{
  delete((void*)_Newnode);
}

internal static unsafe void ReleaseSmallListNodeAlt(IntTreeStorage* a, IntTreeNode* _Pnode)
{
  delete((void*)_Pnode);
}

/// <summary>
/// Zeroes only the first word before the head is used.
/// </summary>
internal static unsafe IntTreeHead* InitListHead(IntTreeHead* a)
{
  *(int*)a = 0;
  return a;
}

internal static unsafe IntTreeHead* ResetListHead(IntTreeHead* a)
{
  // ehv receives the same address viewed as a DequeBase, and the head is returned.
  ehv((DequeBase*)a);
  return a;
}

/// <summary>
/// Same csq-and-flag scheme as ConstructElement: on an exception, the slot goes to delete.
/// </summary>
internal static unsafe void ConstructElementSlot(ElementAllocator* a, BetweennessSlot* _Ptr, BetweennessSlot* _Val)
{
  BetweennessSlot *pointer;
  bool constructed;

  pointer = _Ptr;
  constructed = false;
  try
  {
    if (_Ptr != null)
    {
      csq(_Ptr, _Val);
    }

    constructed = true;
  }
  finally
  {
    if (!constructed)
    {
      delete((void*)pointer, (void*)_Ptr);
    }
  }
}

internal static unsafe FloatTreeConstIterator* InitSetHead(FloatTreeConstIterator* a)
{
  *(int*)a = 0;
  return a;
}

internal static unsafe FloatTreeConstIterator* ResetSetHead(FloatTreeConstIterator* a)
{
  // ehw receives the same address viewed as a FloatTreeHead.
  ehw((FloatTreeHead*)a);
  return a;
}

/// <summary>
/// The holder's first word is set to the allocator's address.
/// </summary>
internal static unsafe HeapRootHolder* InitRootHolder(HeapRootHolder* a, HeapAllocator* alloc)
{
  *(int*)a = (int)alloc;
  return a;
}

/// <summary>
/// Like InitListHead, only the first word is cleared.
/// </summary>
internal static unsafe DequeBase* InitListHeadBase(DequeBase* a)
{
  *(int*)a = 0;
  return a;
}

/// <summary>
/// Clears only the first word, as InitSetHead does.
/// </summary>
internal static unsafe FloatTreeHead* InitSetHeadBase(FloatTreeHead* a)
{
  *(int*)a = 0;
  return a;
}

}
