/*
 * Provides raw-memory helpers for native containers stored as 32-bit words: three-word vectors
 * whose word 0 is the buffer start and word 4 the end of live elements, with a third word at
 * offset 8 that the growth helpers measure capacity to; one-word iterators that hold an element
 * address; tree nodes with links at 0, 4 and 8 and the value at 16; and intrusive list headers.
 * Vector buffers come from @new through the *Allocate methods, which cap the count so the byte
 * size fits in a uint, and go back through the external delete. Growth helpers choose one and a
 * half times the current capacity, or the requested count if that is larger. Several init methods
 * zero a structure and then store the result of an external call in word 0, so helpers that read
 * word 0 rely on that order. Pointers are stored and compared as int, so every offset assumes
 * 4-byte pointers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Graph2;

internal partial class Module1
{
	/// <summary>
	/// External entry point with the thiscall convention, so the vector header is passed as the
	/// receiver. TripleVectorDestroy calls it before it destroys any element or frees the buffer.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal extern unsafe static void fvp(std._Container_base0* p0);

	/// <summary>
	/// External release routine with the cdecl convention. Every deallocate, node-free and destroy
	/// helper in this class passes it the block's start address and ignores any count it was given.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal extern unsafe static void delete(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal extern static void fvy();

	/// <summary>
	/// Tears down a vector of 12-byte elements: it hands the header to fvp, destroys each live
	/// element in [word 0, word 4), frees the buffer, and then resets all three words to zero.
	/// </summary>
	internal unsafe static void TripleVectorDestroy(TripleVector* self)
	{
		// A zero buffer start means the vector is already empty or was already destroyed. Because
		// the last step zeroes word 0, a second call does nothing.
		if (*(int*)self != 0)
		{
			// fvp runs while the buffer and bounds are still intact.
			fvp((std._Container_base0*)self);
			// The elements must be destroyed before the buffer is freed, because ctq is called on
			// memory inside that buffer.
			TripleVectorDestroyRange(self, (BetweennessSlot*)*(int*)self, (BetweennessSlot*)*(int*)((byte*)self + 4));
			// After the free, all three words are cleared so no stale address survives in the
			// header.
			delete((void*)*(int*)self);
			*(int*)self = 0;
			*(int*)((byte*)self + 4) = 0;
			*(int*)((byte*)self + 8) = 0;
		}
	}

	internal unsafe static void TripleVectorAssignRangeNoOp(TripleVector* self, BetweennessSlot* first, BetweennessSlot* last)
	{
	}

	internal unsafe static ElementAllocator* TripleVectorProxySelf(ElementAllocator* self)
	{
		return self;
	}

	/// <summary>
	/// Produces the same all-zero state that TripleVectorDestroy leaves behind, and returns self so
	/// it can be chained.
	/// </summary>
	internal unsafe static TripleVectorHolder* TripleVectorHolderInit(TripleVectorHolder* self, ElementAllocator* allocator)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static BetweennessAllocator2* TripleVectorHolderBuffer(TripleVectorHolder* self, BetweennessAllocator2* result)
	{
		return result;
	}

	/// <summary>
	/// An iterator is a single word that holds an element address. This returns that word
	/// reinterpreted as a slot pointer.
	/// </summary>
	internal unsafe static NodePointerHolder** NodePtrIteratorBase(NodePtrIterator* self)
	{
		return (NodePointerHolder**)*(int*)self;
	}

	internal unsafe static ExPtr** FloatIteratorBase(FloatIterator* self)
	{
		return (ExPtr**)*(int*)self;
	}

	/// <summary>
	/// Copies the single link word from other into self and returns self. Only word 0 is copied.
	/// </summary>
	internal unsafe static IntrusiveCell* ListLinkPointerAssign(IntrusiveCell* self, IntrusiveCellRef* other)
	{
		*(int*)self = *(int*)other;
		return self;
	}

	/// <summary>
	/// The node's value sits 16 bytes past the node address, after the links at offsets 0, 4 and 8
	/// and the byte at 13.
	/// </summary>
	internal unsafe static FloatTreeKey* FloatTreeIteratorValue(FloatTreeIterator* self)
	{
		return (FloatTreeKey*)(*(int*)self + 16);
	}

	internal unsafe static FloatTreeKey* FloatTreeConstIteratorValue(FloatTreeConstIterator* self)
	{
		return (FloatTreeKey*)(*(int*)self + 16);
	}

	/// <summary>
	/// Two iterators are equal exactly when they hold the same node address. The value stored in
	/// the node is never compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool FloatTreeConstIteratorEquals(FloatTreeConstIterator* self, FloatTreeConstIterator* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// Word 0 of the head holds the root node's address.
	/// </summary>
	internal unsafe static FloatTreeNode* FloatTreeHeadRoot(FloatTreeHead* self)
	{
		return (FloatTreeNode*)*(int*)self;
	}

	internal unsafe static IntTreeKey* IntTreeIteratorValue(IntTreeIterator* self)
	{
		return (IntTreeKey*)(*(int*)self + 16);
	}

	/// <summary>
	/// Runs dmu on the object first. The block is freed only when bit 0 of flags is set: flags 1 or
	/// 3 free it, while 0 or 2 leave it allocated.
	/// </summary>
	internal unsafe static void* HeapStorageDeleteScalar(HeapElement2* self, uint flags)
	{
		dmu((HeapNode*)self);
		if ((flags & 1u) != 0u)
		{
			delete((void*)self);
		}
		// Self is returned in both cases, so when bit 0 was set the caller must not dereference
		// the result.
		return (void*)self;
	}

	internal unsafe static void HeapStorageBaseClear(HeapStorageBase* self)
	{
		dmu((HeapNode*)self);
	}

	internal unsafe static void HeapStorageClear(HeapElement2* self)
	{
		dmu((HeapNode*)self);
	}

	internal unsafe static void HeapElementRelease(HeapElement* self)
	{
	}

	/// <summary>
	/// Calls dnj on the header, then clears the words at 4 and 8. Word 0 is left as dnj leaves it.
	/// </summary>
	internal unsafe static void ListHolderReset(IntrusiveHeader* self)
	{
		dnj((IntrusiveOffsetSource*)self);
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
	}

	internal unsafe static void ListNodeBaseRelease(HookLinks* self)
	{
	}

	internal unsafe static void ListBaseRelease(ListBase* self)
	{
	}

	internal unsafe static LinkNode* HeapElementAsListNode(HeapElement* value)
	{
		return (LinkNode*)value;
	}

	/// <summary>
	/// Both this and ListHeaderSentinelNode return the node embedded at offset 4 of the header.
	/// </summary>
	internal unsafe static LinkNode* ListHeaderFirstNode(IntrusiveOffsetSource* self)
	{
		return (LinkNode*)((byte*)self + 4);
	}

	internal unsafe static LinkNode* ListHeaderSentinelNode(IntrusiveOffsetSource* self)
	{
		return (LinkNode*)((byte*)self + 4);
	}

	internal unsafe static ListSizeCounter* ListHeaderAsSizeCounter(IntrusiveOffsetSource* self)
	{
		return (ListSizeCounter*)self;
	}

	internal unsafe static HookBase* ListHeaderAsTraits(IntrusiveOffsetSource* self)
	{
		return (HookBase*)self;
	}

	/// <summary>
	/// Copies the contents of the word at offset 4, the link it holds. ListHeaderReferenceTo stores
	/// the address of that word instead.
	/// </summary>
	internal unsafe static IntrusiveCellRef* ListHeaderCopyNodeReference(IntrusiveOffsetSource* self, IntrusiveCellRef* result)
	{
		*(int*)result = *(int*)((byte*)self + 4);
		return result;
	}

	internal unsafe static void ListSizeCounterIncrement(ListSizeCounter* self)
	{
		*(int*)self = *(int*)self + 1;
	}

	/// <summary>
	/// Both words are zeroed before dxs runs, so dxs receives an already zeroed object. Its return
	/// value then becomes word 0, and word 4 stays zero.
	/// </summary>
	internal unsafe static HashTable* HashTableInit(HashTable* self, HashKeyTag* tag, AllocatorArg* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)dxs((ContainerBase*)self);
		return self;
	}

	internal unsafe static void HashNodeFree(ContainerBase* self, HashNode* _Pnode)
	{
		delete((void*)_Pnode);
	}

	/// <summary>
	/// Counts the 4-byte slots between word 4 and word 8. For example, 0x1000 and 0x1010 give 16
	/// &gt;&gt; 2 = 4.
	/// </summary>
	internal unsafe static uint PointerVectorSize(GraphNodeAllocatorRef* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4) >> 2);
	}

	internal unsafe static uint PointerVectorMaxSize(GraphNodeAllocatorRef* self)
	{
		// 1073741823 slots is the most whose byte size, count × 4 = 4294967292, still fits in a
		// uint.
		return 1073741823u;
	}

	/// <summary>
	/// Capacity here is the slot count from word 0 to word 8. For example, capacity 10 gives half 5
	/// and grown 15. A request of 20 returns 20, while a request of 12 returns 15.
	/// </summary>
	internal unsafe static uint PointerVectorGrowth(GraphNodeAllocatorRef* self, uint _Count)
	{
		uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		uint grown;
		// This prevents half + capacity from going over the cap. With capacity 1000000000, cap −
		// 500000000 = 573741823 is below the capacity, so grown becomes 0 and the request itself
		// is returned. The request is not checked against the cap here.
		if (1073741823u - half < capacity)
		{
			grown = 0;
		}
		else
		{
			grown = half + capacity;
		}
		uint result;
		if (grown >= _Count)
		{
			result = grown;
		}
		else
		{
			result = _Count;
		}
		return result;
	}

	internal unsafe static GraphNodeSlotAllocator* NodeArrayAllocatorSelf(GraphNodeSlotAllocator* self)
	{
		return self;
	}

	/// <summary>
	/// The count is ignored, and the whole block is freed from its start address.
	/// </summary>
	internal unsafe static void NodeArrayAllocatorDeallocate(GraphNodeSlotAllocator* self, Node** _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Leaves all three words zero, which is the empty-vector state the size and growth helpers
	/// read as zero slots.
	/// </summary>
	internal unsafe static PointerVectorState* PointerVectorStateInit(PointerVectorState* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Uses the same word 4 to word 8 slot count as PointerVectorSize.
	/// </summary>
	internal unsafe static uint PointerVectorBaseSize(GraphEdgeAllocator* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4) >> 2);
	}

	internal unsafe static uint PointerVectorBaseMaxSize(GraphEdgeAllocator* self)
	{
		return 1073741823u;
	}

	/// <summary>
	/// Uses the same 1.5× growth with a fallback to the request as PointerVectorGrowth. Only the
	/// header type differs.
	/// </summary>
	internal unsafe static uint PointerVectorBaseGrowth(GraphEdgeAllocator* self, uint _Count)
	{
		uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		uint grown;
		if (1073741823u - half < capacity)
		{
			grown = 0;
		}
		else
		{
			grown = half + capacity;
		}
		uint result;
		if (grown >= _Count)
		{
			result = grown;
		}
		else
		{
			result = _Count;
		}
		return result;
	}

	internal unsafe static EdgeArrayAllocator* EdgeArrayAllocatorSelf(EdgeArrayAllocator* self)
	{
		return self;
	}

	internal unsafe static void EdgeArrayAllocatorDeallocate(EdgeArrayAllocator* self, Edge** _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static EdgeVectorState* EdgeVectorStateInit(EdgeVectorState* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Counts the slots from word 4 to word 8. NodePtrStorageSize counts from word 0 to word 4, and
	/// NodePtrStorageSpan counts from word 0 to word 8.
	/// </summary>
	internal unsafe static uint NodePtrStorageCapacity(NodePtrRangeHelper* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4) >> 2);
	}

	/// <summary>
	/// With word 0 = 0x2000 and word 4 = 0x200C, this returns 12 &gt;&gt; 2 = 3.
	/// </summary>
	internal unsafe static uint NodePtrStorageSize(NodePtrRangeHelper* self)
	{
		return (uint)(*(int*)((byte*)self + 4) - *(int*)self >> 2);
	}

	internal unsafe static uint NodePtrStorageMaxSize(NodePtrRangeHelper* self)
	{
		return 1073741823u;
	}

	internal unsafe static void NodePtrStorageAssignRange(NodePtrRangeHelper* self, NodePointerHolder** _First, NodePointerHolder** _Last)
	{
	}

	internal unsafe static uint NodePtrStorageGrowth(NodePtrRangeHelper* self, uint _Count)
	{
		uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		uint grown;
		if (1073741823u - half < capacity)
		{
			grown = 0;
		}
		else
		{
			grown = half + capacity;
		}
		uint result;
		if (grown >= _Count)
		{
			result = grown;
		}
		else
		{
			result = _Count;
		}
		return result;
	}

	internal unsafe static NodePointerRangeAllocator* NodePtrArrayAllocatorSelf(NodePointerRangeAllocator* self)
	{
		return self;
	}

	internal unsafe static void NodePtrArrayAllocatorDeallocate(NodePointerRangeAllocator* self, NodePointerHolder** _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static NodePtrVectorState* NodePtrVectorStateInit(NodePtrVectorState* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Counts the slots from word 4 to word 8. FloatStorageCount measures word 0 to word 4 instead.
	/// </summary>
	internal unsafe static uint FloatStorageSize(ExPtrRangeHelper* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4) >> 2);
	}

	internal unsafe static uint FloatStorageCount(ExPtrRangeHelper* self)
	{
		return (uint)(*(int*)((byte*)self + 4) - *(int*)self >> 2);
	}

	internal unsafe static uint FloatStorageMaxSize(ExPtrRangeHelper* self)
	{
		return 1073741823u;
	}

	internal unsafe static void FloatStorageAssignRange(ExPtrRangeHelper* self, ExPtr** _First, ExPtr** _Last)
	{
	}

	internal unsafe static uint FloatStorageGrowth(ExPtrRangeHelper* self, uint _Count)
	{
		uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		uint grown;
		if (1073741823u - half < capacity)
		{
			grown = 0;
		}
		else
		{
			grown = half + capacity;
		}
		uint result;
		if (grown >= _Count)
		{
			result = grown;
		}
		else
		{
			result = _Count;
		}
		return result;
	}

	internal unsafe static ExPtrSlotAllocator* FloatPtrArrayAllocatorSelf(ExPtrSlotAllocator* self)
	{
		return self;
	}

	internal unsafe static void FloatPtrArrayAllocatorDeallocate(ExPtrSlotAllocator* self, ExPtr** _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static FloatVectorState* FloatVectorStateInit(FloatVectorState* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Returns true when left has the higher float score at offset 0. When the scores tie, it
	/// returns true when left has the higher int at offset 4. For example, (0.5, 3) against (0.2,
	/// 7) gives true, and (0.5, 3) against (0.5, 7) gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ScoreComparatorLess(ScoreComparator* self, NodeRank* _Left, NodeRank* _Right)
	{
		float rightScore = *(float*)_Right;
		float leftScore = *(float*)_Left;
		if (rightScore < leftScore)
		{
			return true;
		}
		// This line is reached when right's score is not below left's. A NaN score fails both
		// float tests, so only the int at offset 4 decides. Equal ints give false, which keeps the
		// relation strict.
		if (leftScore < rightScore || *(int*)((byte*)_Right + 4) >= *(int*)((byte*)_Left + 4))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Clears only word 0. The ScoreComparator is not copied in, since HeapComparatorScore locates
	/// the comparator at offset 4 of the same object.
	/// </summary>
	internal unsafe static HeapComparator* HeapComparatorInit(HeapComparator* self, ScoreComparator* cmp)
	{
		*(int*)self = 0;
		return self;
	}

	/// <summary>
	/// The comparator lives 4 bytes into the heap comparator, right after the word that
	/// HeapComparatorInit clears.
	/// </summary>
	internal unsafe static ScoreComparator* HeapComparatorScore(HeapComparator* self)
	{
		return (ScoreComparator*)((byte*)self + 4);
	}

	internal unsafe static uint HeapSizeCounterGet(HeapSizeCounter* self)
	{
		return (uint)(*(int*)self);
	}

	internal unsafe static void HeapSizeCounterSet(HeapSizeCounter* self, uint size)
	{
		*(int*)self = (int)size;
	}

	/// <summary>
	/// Adds −1 with no lower bound, so decrementing a zero count gives −1. HeapSizeCounterGet then
	/// reads that as 4294967295.
	/// </summary>
	internal unsafe static void HeapSizeCounterDecrement(HeapSizeCounter* self)
	{
		*(int*)self = *(int*)self + -1;
	}

	internal unsafe static HeapAllocator* HeapAllocatorSelf(HeapAllocator* self)
	{
		return self;
	}

	internal unsafe static void HeapAllocatorDeallocate(HeapAllocator* self, HeapElement2* _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Counts the slots from word 4 to word 8, the same measure the other vector headers use.
	/// </summary>
	internal unsafe static uint NodePtrVectorSize(NodePointerHolder* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4) >> 2);
	}

	internal unsafe static uint NodePtrVectorMaxSize(NodePointerHolder* self)
	{
		return 1073741823u;
	}

	internal unsafe static void NodePtrVectorAssignRange(NodePointerHolder* self, int* _First, int* _Last)
	{
	}

	/// <summary>
	/// For capacity 0, half and grown are both 0, so the result is always the requested count.
	/// </summary>
	internal unsafe static uint NodePtrVectorGrowth(NodePointerHolder* self, uint _Count)
	{
		uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		uint grown;
		if (1073741823u - half < capacity)
		{
			grown = 0;
		}
		else
		{
			grown = half + capacity;
		}
		uint result;
		if (grown >= _Count)
		{
			result = grown;
		}
		else
		{
			result = _Count;
		}
		return result;
	}

	internal unsafe static IntArrayAllocator* IntArrayAllocatorSelf(IntArrayAllocator* self)
	{
		return self;
	}

	internal unsafe static void IntArrayAllocatorDeallocate(IntArrayAllocator* self, int* _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static IntVectorState* IntVectorStateInit(IntVectorState* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static uint FloatVectorSize(ExPtr* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4) >> 2);
	}

	internal unsafe static uint FloatVectorMaxSize(ExPtr* self)
	{
		return 1073741823u;
	}

	internal unsafe static void FloatVectorAssignRange(ExPtr* self, float* _First, float* _Last)
	{
	}

	internal unsafe static uint FloatVectorGrowth(ExPtr* self, uint _Count)
	{
		// Capacity is measured from word 0 to word 8 in 4-byte float slots.
		uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		uint grown;
		if (1073741823u - half < capacity)
		{
			grown = 0;
		}
		else
		{
			grown = half + capacity;
		}
		uint result;
		if (grown >= _Count)
		{
			result = grown;
		}
		else
		{
			result = _Count;
		}
		return result;
	}

	internal unsafe static FloatArrayAllocator* FloatArrayAllocatorSelf(FloatArrayAllocator* self)
	{
		return self;
	}

	internal unsafe static void FloatArrayAllocatorDeallocate(FloatArrayAllocator* self, float* _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static FloatArrayVectorState* FloatArrayVectorStateInit(FloatArrayVectorState* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Stores only the element address. The owning-vector argument is not kept, so the iterator is
	/// exactly one word.
	/// </summary>
	internal unsafe static EdgeIterator* EdgeIteratorInit(EdgeIterator* self, Edge** _Parg, std._Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	/// <summary>
	/// Moves forward by one 4-byte pointer slot and returns self, the pre-increment form.
	/// </summary>
	internal unsafe static EdgeIterator* EdgeIteratorIncrement(EdgeIterator* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	internal unsafe static void EdgeIteratorAssign(EdgeIterator* self, EdgeIterator* other)
	{
	}

	internal unsafe static NodeIterator2* NodeIteratorInit(NodeIterator2* self, Node** _Parg, std._Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal unsafe static NodeIterator2* NodeIteratorIncrement(NodeIterator2* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	internal unsafe static void NodeIteratorAssign(NodeIterator2* self, NodeIterator2* other)
	{
	}

	internal unsafe static IntPtrHolder* IntPtrHolderInit(IntPtrHolder* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal unsafe static IntIterator* IntIteratorInit(IntIterator* self, int* _Parg, std._Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal unsafe static void IntIteratorAssign(IntIterator* self, IntIterator* other)
	{
	}

	/// <summary>
	/// Reinterprets the key's first 4 bytes as an int. No conversion is performed.
	/// </summary>
	internal unsafe static int* FloatTreeKeyToInt(FloatTreeHeadBase* self, FloatTreeKey* _Val)
	{
		return (int*)_Val;
	}

	/// <summary>
	/// Follows the same order as HashTableInit: both words are zeroed, then word 0 receives the
	/// result of dya on this object.
	/// </summary>
	internal unsafe static FloatTree* FloatTreeInit(FloatTree* self, FloatTreeAllocatorTag* tag, FloatTreeAllocator* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)dya((FloatTreeNodeAllocator*)self);
		return self;
	}

	internal unsafe static void FloatTreeNodeFree(FloatTreeNodeAllocator* self, FloatTreeNode* _Pnode)
	{
		delete((void*)_Pnode);
	}

	/// <summary>
	/// The value sits at offset 16, the same location FloatTreeIteratorValue reaches through an
	/// iterator.
	/// </summary>
	internal unsafe static FloatTreeKey* FloatTreeNodeValue(FloatTreeNode* _Pnode)
	{
		return (FloatTreeKey*)((byte*)_Pnode + 16);
	}

	/// <summary>
	/// Treats the slot as a three-word header and counts the 4-byte entries between its words at 4
	/// and 8.
	/// </summary>
	internal unsafe static uint TripleBufferSize(BetweennessSlot* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4) >> 2);
	}

	internal unsafe static uint TripleBufferGrowth(BetweennessSlot* self, uint _Count)
	{
		uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		uint grown;
		if (1073741823u - half < capacity)
		{
			grown = 0;
		}
		else
		{
			grown = half + capacity;
		}
		uint result;
		if (grown >= _Count)
		{
			result = grown;
		}
		else
		{
			result = _Count;
		}
		return result;
	}

	internal unsafe static void DoubleVectorAssignRange(DoubleArrayArg* self, double* _First, double* _Last)
	{
	}

	/// <summary>
	/// Writes *_Pval into _Count consecutive doubles and returns the address just past them. For
	/// example, _Count 3 at 0x100 fills 0x100, 0x108 and 0x110 and returns 0x118.
	/// </summary>
	internal unsafe static double* DoubleVectorFillN(DoubleArrayArg* self, double* _Ptr, uint _Count, double* _Pval)
	{
		uint remaining = _Count;
		double* cursor = _Ptr;
		// With a count of 0 the loop is skipped, and the return value equals _Ptr.
		if (0 < _Count)
		{
			do
			{
				*cursor = *_Pval;
				remaining -= 1;
				cursor = (double*)((byte*)cursor + 8);
			}
			while (0 < remaining);
		}
		// The end address is computed from _Count, not from the cursor, so it matches the cursor's
		// final position.
		return (double*)((byte*)_Ptr + (int)(_Count * 8u));
	}

	internal unsafe static DoubleAllocator2* DoubleArrayAllocatorSelf(DoubleAllocator2* self)
	{
		return self;
	}

	internal unsafe static void DoubleArrayAllocatorDeallocate(DoubleAllocator2* self, double* _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static DoubleVectorState* DoubleVectorStateInit(DoubleVectorState* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static int* IntTreeKeyToInt(IntTreeBase* self, IntTreeKey* _Val)
	{
		return (int*)_Val;
	}

	/// <summary>
	/// Mirrors FloatTreeInit, using dye to produce the value stored in word 0.
	/// </summary>
	internal unsafe static IntTree* IntTreeInit(IntTree* self, FloatTreeAllocatorTag* tag, IntTreeAllocator* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)dye((IntTreeNodeAllocator*)self);
		return self;
	}

	internal unsafe static void IntTreeNodeFree(IntTreeNodeAllocator* self, IntTreeNode* _Pnode)
	{
		delete((void*)_Pnode);
	}

	internal unsafe static IntTreeKey* IntTreeNodeValue(IntTreeNode* _Pnode)
	{
		return (IntTreeKey*)((byte*)_Pnode + 16);
	}

	internal unsafe static IntTreeKey* IntTreeHeadValue(IntTreeHead* self)
	{
		return (IntTreeKey*)(*(int*)self + 16);
	}

	internal unsafe static DequeBase* IntTreeIteratorInit(DequeBase* self, IntTreeNode* _Pnode, IntTreeSentinelTag* _Plist)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	/// <summary>
	/// Elements are 12 bytes. Words 4 and 8 at 0x100 and 0x124 give 36 / 12 = 3 elements.
	/// </summary>
	internal unsafe static uint TripleVectorCount(TripleVector* self)
	{
		return (uint)((*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4)) / 12);
	}

	internal unsafe static uint TripleVectorMaxSize(TripleVector* self)
	{
		// 357913941 × 12 = 4294967292, the largest 12-byte multiple that fits in a uint.
		return 357913941u;
	}

	/// <summary>
	/// Calls ctq on each 12-byte element from _First up to but not including _Last. An empty range
	/// does nothing. _Last has to lie an exact multiple of 12 bytes past _First, or the loop never
	/// meets it.
	/// </summary>
	internal unsafe static void TripleVectorDestroyRange(TripleVector* self, BetweennessSlot* _First, BetweennessSlot* _Last)
	{
		BetweennessSlot* cursor = _First;
		if (_First != _Last)
		{
			do
			{
				ctq(cursor);
				cursor = (BetweennessSlot*)((byte*)cursor + 12);
			}
			while (cursor != _Last);
		}
	}

	/// <summary>
	/// The same 1.5× rule in 12-byte units. Capacity 4 gives grown 6, and a request of 5 returns 6.
	/// </summary>
	internal unsafe static uint TripleVectorGrowth(TripleVector* self, uint _Count)
	{
		uint capacity = (uint)((*(int*)((byte*)self + 8) - *(int*)self) / 12);
		uint half = capacity >> 1;
		uint grown;
		if (357913941u - half < capacity)
		{
			grown = 0;
		}
		else
		{
			grown = half + capacity;
		}
		uint result;
		if (grown >= _Count)
		{
			result = grown;
		}
		else
		{
			result = _Count;
		}
		return result;
	}

	internal unsafe static BetweennessAllocator2* TripleAllocatorSelf(BetweennessAllocator2* self)
	{
		return self;
	}

	internal unsafe static void TripleAllocatorDeallocate(BetweennessAllocator2* self, BetweennessSlot* _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static TripleVectorState* TripleVectorStateInit(TripleVectorState* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static NodePtrIterator* NodePtrIteratorInit(NodePtrIterator* self, NodePointerHolder** _Parg, std._Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	/// <summary>
	/// Adds _Off × −4, which moves the address back by _Off slots. For example, _Off 2 subtracts 8
	/// bytes, and a negative _Off moves it forward.
	/// </summary>
	internal unsafe static NodePtrIterator* NodePtrIteratorAdvance(NodePtrIterator* self, int _Off)
	{
		*(int*)self = *(int*)self + _Off * -4;
		return self;
	}

	internal unsafe static NodePointerHolder** NodePtrConstIteratorBase(IteratorCursor* self)
	{
		return (NodePointerHolder**)*(int*)self;
	}

	internal unsafe static FloatIterator* FloatIteratorInit(FloatIterator* self, ExPtr** _Parg, std._Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	/// <summary>
	/// The same backward step by _Off 4-byte slots as NodePtrIteratorAdvance.
	/// </summary>
	internal unsafe static FloatIterator* FloatIteratorAdvance(FloatIterator* self, int _Off)
	{
		*(int*)self = *(int*)self + _Off * -4;
		return self;
	}

	internal unsafe static ExPtr** FloatConstIteratorBase(ConstIteratorCursor* self)
	{
		return (ExPtr**)*(int*)self;
	}

	/// <summary>
	/// Copies the link stored in *nodeptr, not the address of nodeptr. The traits pointer is not
	/// read.
	/// </summary>
	internal unsafe static IntrusiveCellRef* ListNodeReferenceInit(IntrusiveCellRef* self, LinkNode** nodeptr, HookBase** traits_ptr)
	{
		*(int*)self = *(int*)nodeptr;
		return self;
	}

	internal unsafe static LinkNode** ListNodeReferenceAsPointer(IntrusiveCellRef* self)
	{
		return (LinkNode**)self;
	}

	internal unsafe static HookBase* ListNodeReferenceTraits(IntrusiveCellRef* self)
	{
		return null;
	}

	/// <summary>
	/// Stores the node address read through n_ptr as the iterator's single word.
	/// </summary>
	internal unsafe static ListIteratorBase* ListIteratorBaseInit(ListIteratorBase* self, LinkNode** n_ptr, HookBase** traits_ptr)
	{
		*(int*)self = *(int*)n_ptr;
		return self;
	}

	internal unsafe static FloatTreeIterator* FloatTreeIteratorInit(FloatTreeIterator* self, FloatTreeNode* _Pnode, FloatTreeSentinelTag* _Plist)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static FloatTreeKey* FloatTreeIteratorValueAt(FloatTreeIterator* self)
	{
		return (FloatTreeKey*)(*(int*)self + 16);
	}

	internal unsafe static FloatTreeConstIterator* FloatTreeConstIteratorInit(FloatTreeConstIterator* self, FloatTreeNode* _Pnode, FloatTreeSentinelTag* _Plist)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static FloatTreeKey* FloatTreeConstIteratorValueAt(FloatTreeConstIterator* self)
	{
		return (FloatTreeKey*)(*(int*)self + 16);
	}

	internal unsafe static IntTreeIterator* IntTreeIteratorInit(IntTreeIterator* self, IntTreeNode* _Pnode, IntTreeSentinelTag* _Plist)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static IntTreeKey* IntTreeIteratorValueAt(IntTreeIterator* self)
	{
		return (IntTreeKey*)(*(int*)self + 16);
	}

	/// <summary>
	/// Keeps only the allocator's address in word 0.
	/// </summary>
	internal unsafe static HeapAllocatorHolder* HeapAllocatorHolderInit(HeapAllocatorHolder* self, HeapAllocator* alloc)
	{
		*(int*)self = (int)alloc;
		return self;
	}

	internal unsafe static IntTreeKey* IntTreeKeyPassThrough(IntTreeKey* _Val)
	{
		return _Val;
	}

	internal unsafe static FloatTreeKey* FloatTreeKeyPassThrough(FloatTreeKey* _Val)
	{
		return _Val;
	}

	internal unsafe static FloatTreeKey* FloatTreeKeyIdentity(FloatTreeKey* _Val)
	{
		return _Val;
	}

	internal unsafe static IntTreeKey* IntTreeKeyIdentity(IntTreeKey* _Val)
	{
		return _Val;
	}

	internal unsafe static LinkNode* ListNodeIdentity(LinkNode* r)
	{
		return r;
	}

	internal unsafe static HookBase* ListHeaderAsTraitsPointer(IntrusiveOffsetSource* self)
	{
		return (HookBase*)self;
	}

	/// <summary>
	/// Stores the address of the header's offset-4 node itself, whereas ListHeaderCopyNodeReference
	/// copies the contents of that word.
	/// </summary>
	internal unsafe static IntrusiveCellRef* ListHeaderReferenceTo(IntrusiveOffsetSource* self, IntrusiveCellRef* result)
	{
		*(int*)result = (int)((byte*)self + 4);
		return result;
	}

	internal unsafe static void ListSizeCounterSet(ListSizeCounter* self, uint size)
	{
		*(int*)self = (int)size;
	}

	internal unsafe static void ListSizeCounterDecrement(ListSizeCounter* self)
	{
		*(int*)self = *(int*)self + -1;
	}

	internal unsafe static LinkNode* ListRootNodeAsNode(ListRootNode* self)
	{
		return (LinkNode*)self;
	}

	internal unsafe static LinkNode* ListRootNodeSentinel(ListRootNode* self)
	{
		return (LinkNode*)self;
	}

	/// <summary>
	/// Follows the same zero-then-dxs order as HashTableInit.
	/// </summary>
	internal unsafe static HashSet* HashSetInit(HashSet* self, AllocatorArg* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)dxs((ContainerBase*)self);
		return self;
	}

	/// <summary>
	/// Counts 4-byte slots from word 0 to word 8. This is the capacity figure the growth helper
	/// starts from.
	/// </summary>
	internal unsafe static uint PointerVectorCount(GraphNodeAllocatorRef* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static void NodeAllocatorDeallocate(NodeAllocator* self, Node** _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static Node** NodeArrayAllocate(GraphNodeSlotAllocator* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0)
		{
			// A count over the cap skips @new, so ptr stays null and the failure branch below
			// runs. This keeps _Count << 2 from wrapping past a uint.
			if (_Count <= 1073741823u)
			{
				ptr = @new(_Count << 2);
			}
			// Reached both for an oversized request and when @new returns null.
			if (ptr == null)
			{
				fvy();
				return null;
			}
		}
		return (Node**)ptr;
	}

	internal unsafe static uint NodeArrayMaxSize(GraphNodeSlotAllocator* self)
	{
		return 1073741823u;
	}

	internal unsafe static uint PointerVectorBaseCount(GraphEdgeAllocator* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static void EdgeArrayRefDeallocate(EdgeAllocator* self, Edge** _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static Edge** EdgeArrayAllocate(EdgeArrayAllocator* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0)
		{
			if (_Count <= 1073741823u)
			{
				ptr = @new(_Count << 2);
			}
			if (ptr == null)
			{
				fvy();
				return null;
			}
		}
		return (Edge**)ptr;
	}

	internal unsafe static uint EdgeArrayMaxSize(EdgeArrayAllocator* self)
	{
		return 1073741823u;
	}

	internal unsafe static uint NodePtrStorageSpan(NodePtrRangeHelper* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static void NodePtrArrayRefDeallocate(NodePointerAllocator* self, NodePointerHolder** _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Same allocation rules for node-pointer slots, at 4 bytes per slot.
	/// </summary>
	internal unsafe static NodePointerHolder** NodePtrArrayAllocate(NodePointerRangeAllocator* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0)
		{
			if (_Count <= 1073741823u)
			{
				ptr = @new(_Count << 2);
			}
			if (ptr == null)
			{
				fvy();
				return null;
			}
		}
		return (NodePointerHolder**)ptr;
	}

	internal unsafe static uint NodePtrArrayMaxSize(NodePointerRangeAllocator* self)
	{
		return 1073741823u;
	}

	internal unsafe static uint FloatStorageSpan(ExPtrRangeHelper* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static void FloatPtrArrayRefDeallocate(ExPtrAllocator* self, ExPtr** _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Same allocation rules for 4-byte pointer slots.
	/// </summary>
	internal unsafe static ExPtr** FloatPtrArrayAllocate(ExPtrSlotAllocator* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0)
		{
			if (_Count <= 1073741823u)
			{
				ptr = @new(_Count << 2);
			}
			if (ptr == null)
			{
				fvy();
				return null;
			}
		}
		return (ExPtr**)ptr;
	}

	internal unsafe static uint FloatPtrArrayMaxSize(ExPtrSlotAllocator* self)
	{
		return 1073741823u;
	}

	internal unsafe static HeapSizeCounter* HeapSizeCounterZero(HeapSizeCounter* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal unsafe static uint NodePtrVectorSpan(NodePointerHolder* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static void IntArrayRefDeallocate(IntAllocator* self, int* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Same allocation rules for 4-byte ints.
	/// </summary>
	internal unsafe static int* IntArrayAllocate(IntArrayAllocator* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0)
		{
			if (_Count <= 1073741823u)
			{
				ptr = @new(_Count << 2);
			}
			if (ptr == null)
			{
				fvy();
				return null;
			}
		}
		return (int*)ptr;
	}

	internal unsafe static uint IntArrayMaxSize(IntArrayAllocator* self)
	{
		return 1073741823u;
	}

	internal unsafe static uint FloatVectorSpan(ExPtr* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static void FloatArrayRefDeallocate(FloatAllocator* self, float* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Same allocation rules for 4-byte floats.
	/// </summary>
	internal unsafe static float* FloatArrayAllocate(FloatArrayAllocator* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0)
		{
			if (_Count <= 1073741823u)
			{
				ptr = @new(_Count << 2);
			}
			if (ptr == null)
			{
				fvy();
				return null;
			}
		}
		return (float*)ptr;
	}

	internal unsafe static uint FloatArrayMaxSize(FloatArrayAllocator* self)
	{
		return 1073741823u;
	}

	/// <summary>
	/// Delegates to ReadSlistHookValue on the part that starts 16 bytes into the heap node.
	/// </summary>
	internal unsafe static uint HeapNodeSize(HeapNode* self)
	{
		return ReadSlistHookValue((IntrusiveOffsetSource*)((byte*)self + 16));
	}

	internal unsafe static FloatTreeNode** FloatTreeHeadNodes(FloatTreeHeadBase* self)
	{
		return (FloatTreeNode**)*(int*)self;
	}

	/// <summary>
	/// Returns the address of the root node's offset-4 word, the slot that FloatTreeNodeParent
	/// yields for any node.
	/// </summary>
	internal unsafe static FloatTreeNode** FloatTreeHeadSentinel(FloatTreeHeadBase* self)
	{
		return (FloatTreeNode**)(*(int*)self + 4);
	}

	/// <summary>
	/// Same zero-then-dya order as FloatTreeInit.
	/// </summary>
	internal unsafe static FloatTreeStorage* FloatTreeStorageInit(FloatTreeStorage* self, FloatTreeAllocator* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)dya((FloatTreeNodeAllocator*)self);
		return self;
	}

	internal unsafe static FloatTreeDeallocator* FloatTreeAllocatorSelf(FloatTreeNodeAllocator* self, FloatTreeDeallocator* result)
	{
		return result;
	}

	internal unsafe static void FloatTreeNodeDeallocate(FloatTreeDeallocator* self, FloatTreeNode* _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Exposes the single byte at offset 13 of a node, between the links and the value at 16.
	/// </summary>
	internal unsafe static sbyte* FloatTreeNodeColor(FloatTreeNode* _Pnode)
	{
		return (sbyte*)((byte*)_Pnode + 13);
	}

	/// <summary>
	/// Links are laid out as left at 0, parent at 4 and right at 8. Each accessor returns the
	/// slot's address so callers can rewrite it in place.
	/// </summary>
	internal unsafe static FloatTreeNode** FloatTreeNodeLeft(FloatTreeNode* _Pnode)
	{
		return (FloatTreeNode**)_Pnode;
	}

	internal unsafe static FloatTreeNode** FloatTreeNodeParent(FloatTreeNode* _Pnode)
	{
		return (FloatTreeNode**)((byte*)_Pnode + 4);
	}

	internal unsafe static FloatTreeNode** FloatTreeNodeRight(FloatTreeNode* _Pnode)
	{
		return (FloatTreeNode**)((byte*)_Pnode + 8);
	}

	/// <summary>
	/// 536870911 × 8 = 4294967288, the largest count of 8-byte doubles whose byte size fits in a
	/// uint.
	/// </summary>
	internal unsafe static uint DoubleVectorMaxSize(DoubleArrayArg* self)
	{
		return 536870911u;
	}

	internal unsafe static void DoubleArrayRefDeallocate(DoubleAllocator* self, double* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Same null-on-zero and fvy-on-failure rules as the 4-byte allocators, with the byte count
	/// computed as _Count &lt;&lt; 3.
	/// </summary>
	internal unsafe static double* DoubleArrayAllocate(DoubleAllocator2* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0)
		{
			if (_Count <= 536870911u)
			{
				ptr = @new(_Count << 3);
			}
			if (ptr == null)
			{
				fvy();
				return null;
			}
		}
		return (double*)ptr;
	}

	internal unsafe static IntTreeNode** IntTreeRoot(IntTreeBase* self)
	{
		return (IntTreeNode**)*(int*)self;
	}

	internal unsafe static IntTreeNode** IntTreeHeadSentinel(IntTreeBase* self)
	{
		return (IntTreeNode**)(*(int*)self + 4);
	}

	internal unsafe static IntTreeStorage* IntTreeStorageInit(IntTreeStorage* self, IntTreeAllocator* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)dye((IntTreeNodeAllocator*)self);
		return self;
	}

	internal unsafe static IntTreeDeallocator* IntTreeAllocatorSelf(IntTreeNodeAllocator* self, IntTreeDeallocator* result)
	{
		return result;
	}

	internal unsafe static void IntTreeNodeDeallocate(IntTreeDeallocator* self, IntTreeNode* _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static sbyte* IntTreeNodeColor(IntTreeNode* _Pnode)
	{
		return (sbyte*)((byte*)_Pnode + 13);
	}

	internal unsafe static IntTreeNode** IntTreeNodeLeft(IntTreeNode* _Pnode)
	{
		return (IntTreeNode**)_Pnode;
	}

	internal unsafe static IntTreeNode** IntTreeNodeParent(IntTreeNode* _Pnode)
	{
		return (IntTreeNode**)((byte*)_Pnode + 4);
	}

	internal unsafe static IntTreeNode** IntTreeNodeRight(IntTreeNode* _Pnode)
	{
		return (IntTreeNode**)((byte*)_Pnode + 8);
	}

	/// <summary>
	/// Compares only the word-0 addresses of the two heads.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IntTreeHeadNotEquals(IntTreeHead* self, IntTreeHead* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// Counts 12-byte elements from word 0 to word 8. TripleVectorCount measures word 4 to word 8
	/// instead.
	/// </summary>
	internal unsafe static uint TripleVectorElementCount(TripleVector* self)
	{
		return (uint)((*(int*)((byte*)self + 8) - *(int*)self) / 12);
	}

	internal unsafe static void TripleVectorProxyDeallocate(ElementAllocator* self, BetweennessSlot* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// The cap keeps _Count × 12 within a uint. A count of 357913942 would need 4294967304 bytes,
	/// so it takes the null path.
	/// </summary>
	internal unsafe static BetweennessSlot* TripleAllocatorAllocate(BetweennessAllocator2* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0)
		{
			if (_Count <= 357913941u)
			{
				ptr = @new(_Count * 12u);
			}
			if (ptr == null)
			{
				fvy();
				return null;
			}
		}
		return (BetweennessSlot*)ptr;
	}

	internal unsafe static uint TripleAllocatorMaxSize(BetweennessAllocator2* self)
	{
		return 357913941u;
	}

	/// <summary>
	/// Adds _Off × 4, which moves forward by _Off slots. This is the opposite direction from
	/// NodePtrIteratorAdvance.
	/// </summary>
	internal unsafe static NodePtrIterator* NodePtrIteratorRetreat(NodePtrIterator* self, int _Off)
	{
		*(int*)self = *(int*)self + (_Off << 2);
		return self;
	}

	/// <summary>
	/// Like the other iterator inits, this keeps only the element address and drops the vector
	/// argument.
	/// </summary>
	internal unsafe static IteratorCursor* NodePtrConstIteratorInit(IteratorCursor* self, NodePointerHolder** _Parg, std._Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal unsafe static FloatIterator* FloatIteratorRetreat(FloatIterator* self, int _Off)
	{
		*(int*)self = *(int*)self + (_Off << 2);
		return self;
	}

	internal unsafe static ConstIteratorCursor* FloatConstIteratorInit(ConstIteratorCursor* self, ExPtr** _Parg, std._Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}
}
