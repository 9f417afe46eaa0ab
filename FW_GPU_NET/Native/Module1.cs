/*
 * Declares the static state and the native entry points that the managed part of the module calls:
 * fields held at fixed addresses so native code can keep pointers to them, and extern methods
 * bound to C runtime, C++ standard library, COM, Win32 timer and OpenMP routines. None of the
 * methods has a managed body, so each call crosses into native code using the calling convention
 * on its declaration, and the parameter order and pointer types must match the native signatures
 * exactly. ThisCall entries take the native object they act on as their first pointer. Several
 * calls must be paired in order, such as timeBeginPeriod with timeEndPeriod, EncodePointer with
 * DecodePointer, and malloc or _strdup with free.
 */
#pragma warning disable 1591

internal partial class Module1 {
    /// <summary>
    /// Every field here carries FixedAddressValueType, so the runtime keeps each static at one
    /// address for its whole lifetime. Native code and raw pointers can therefore refer to it
    /// without pinning. Like any static, it starts at zero until something assigns it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static int StartupCount;
    
    /// <summary>
    /// Holds a value of the shared state type and starts as that type's zero value. The fixed
    /// address lets native code read or write it in place.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static o.Progress.State GuardState;
    
    /// <summary>
    /// A bool static starts as false, so any check made before something sets it sees the
    /// not-initialized case.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static bool IsInitialized;
    
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static o.Progress.State LockState;
    
    /// <summary>
    /// Signed 32-bit counter. In unchecked arithmetic, one increment past 2,147,483,647 wraps it to
    /// -2,147,483,648.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static int NestingCount;
    
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static o.Progress.State ReturnState;
    
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static o.Progress.State UpdateState;
    
    /// <summary>
    /// Unsigned 32-bit count, so it can never be negative. In unchecked code, decrementing it from
    /// 0 wraps to 4,294,967,295.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static uint __exit_list_size_app_domain;
    
    /// <summary>
    /// Raw pointer to a slot that holds a parameterless managed-convention function pointer.
    /// Because the field has a fixed address, native code can store into it directly.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    
    /// <summary>
    /// Has the same pointer type as __onexitbegin_app_domain, so the two can be compared or
    /// subtracted. C# pointer subtraction gives their distance in whole function-pointer slots, not
    /// in bytes.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    
    /// <summary>
    /// Untyped pointer of the same type that EncodePointer and DecodePointer take and return, so a
    /// value stored here can pass straight through either one.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static unsafe void* CookieValue;
    
    [System.Runtime.CompilerServices.FixedAddressValueType()]
    internal static int PointerCount;
    
    /// <summary>
    /// Binds to the Windows DecodePointer export, which reverses EncodePointer within the same
    /// process; decoding a value that was never encoded gives an unrelated address. The reliability
    /// contract allows calls inside constrained execution regions, and suppressing the unmanaged
    /// code security check skips the per-call stack walk.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical()]
    public static extern unsafe void* DecodePointer(void* Ptr);
    
    /// <summary>
    /// Transforms a pointer with a per-process secret, so the stored form differs from the raw
    /// address. Only DecodePointer in the same process turns it back, so encoded values are
    /// meaningless if saved or passed to another process.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical()]
    public static extern unsafe void* EncodePointer(void* Ptr);
    
    /// <summary>
    /// With ThisCall the first pointer argument is the native object the routine acts on.
    /// SetLastError makes the runtime save the thread's last Win32 error after the call for
    /// Marshal.GetLastWin32Error. Every ThisCall declaration below follows this same pattern.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fvp(std._Container_base0* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.locale.id* GetLocaleFacetId(std.locale.id* p0, uint p1);
    
    /// <summary>
    /// The @ prefix lets the C# keyword new be used as the method name. The uint size parameter
    /// limits a single request to 4,294,967,295 bytes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* @new(uint p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern int __CxxQueryExceptionSize();
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);
    
    /// <summary>
    /// Releases the resources of a critical section. The section must already be initialized and no
    /// thread may own it. After this call it cannot be entered again until it is reinitialized.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);
    
    /// <summary>
    /// Returns the byte count stored in the BSTR's length prefix, not counting the terminator, and
    /// returns 0 for a null BSTR. It reads the length that SysAllocStringByteLen recorded.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe uint SysStringByteLen(char* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* ResolveBlockPointer(void* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void delete(void* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void FreeRawBlock(void* p0);
    
    /// <summary>
    /// Allocates a BSTR of p1 bytes and copies them from p0 when p0 is non-null; otherwise the
    /// contents are left uninitialized. Returns null when allocation fails. The length prefix sits
    /// just before the returned pointer, so the result must never be passed to free.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);
    
    /// <summary>
    /// Clears the destination p0 first, then copies p1 into it, deep-copying strings and arrays.
    /// The int result is an HRESULT that is 0 on success, so a negative value means nothing was
    /// copied.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);
    
    /// <summary>
    /// Copies p2 bytes from p1 to p0 correctly even when the two ranges overlap, and returns p0.
    /// With a uint size, one copy cannot exceed 4,294,967,295 bytes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void ReleaseStringBuffer(sbyte* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std._Lockit* AcquireLockit(std._Lockit* p0, int p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void ReleaseLockit(std._Lockit* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void DisposeStringBuffer(sbyte* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.exception* AssignException(std.exception* p0, std.exception* p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void DestroyException(std.exception* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void fvy();
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe sbyte* GetCrtErrorMessage(int p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe sbyte* GetCrtMessage(int p0);
    
    /// <summary>
    /// MarshalAs U1 reads the native one-byte bool. The default four-byte BOOL marshaling would
    /// also pull in three neighbouring bytes and could report true for a false result.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern unsafe bool IsIosGood(std.ios_base* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int GetIosRdstate(std.ios_base* p0);
    
    /// <summary>
    /// Positions are 64-bit, so offsets beyond 2,147,483,647 bytes fit without truncation.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe long GetStreamPosition(std.ios_base* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe long SetStreamPosition(std.ios_base* p0, long p1);
    
    /// <summary>
    /// The bool parameter is also marshaled as one byte so it matches the native bool width. The
    /// receiver type has a two-letter name and is used as it stands.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void SetStreamPointer(std.gp* p0, int p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p2);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.gh* GetStreamBuffer(std.gp* p0);
    
    /// <summary>
    /// Receiver and result are both std.en pointers, so the returned pointer can serve as the
    /// receiver of the next write or flush call in a chain.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.en* WriteUnsigned(std.en* p0, uint p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.en* FlushOutput(std.en* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int PutChar(std.gh* p0, sbyte p1);
    
    /// <summary>
    /// Returns a signed byte, so a character code above 127 arrives negative; for example, 0xE9
    /// (233) comes back as 233 - 256 = -23. Widen it with a cast to byte before comparing it with
    /// character codes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe sbyte PeekCharacter(std.gp* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.en* AdvanceStreamBuffer(std.gp* p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void FlushStream(std.en* p0);
    
    /// <summary>
    /// The count and result are 64-bit, so lengths above 2,147,483,647 can be passed and reported
    /// without overflowing.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe long WriteCharacters(std.gh* p0, sbyte* p1, long p2);
    
    /// <summary>
    /// Fills the timecaps_tag at p0 with the smallest and largest timer periods, in milliseconds,
    /// that the system supports; p1 must give that structure's size in bytes. Returns 0 on success.
    /// A timeBeginPeriod value outside that range is rejected.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe uint timeGetDevCaps(timecaps_tag* p0, uint p1);
    
    /// <summary>
    /// Requests a system-wide timer resolution of p0 milliseconds until a matching timeEndPeriod.
    /// Requests nest, so each one must be matched, or the finer resolution and its extra power draw
    /// remain in effect.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern uint timeBeginPeriod(uint p0);
    
    /// <summary>
    /// Milliseconds since Windows started, as a uint that wraps to 0 after 4,294,967,295 ms, about
    /// 49.7 days. Subtracting two readings as uint still gives the right elapsed time across one
    /// wrap; for example, 5 - 4,294,967,290 = 11.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern uint timeGetTime();
    
    /// <summary>
    /// Ends a timeBeginPeriod request. p0 must equal the value passed there; otherwise the call
    /// returns a nonzero error and the earlier request stays active.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern uint timeEndPeriod(uint p0);
    
    /// <summary>
    /// The one-byte bool return is read with U1, the same as IsIosGood, so only the native byte
    /// decides the result.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern bool HasPendingInput();
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void SwapContainerBase(std._Container_base0* p0, std._Container_base0* p1);
    
    /// <summary>
    /// Sets the team size for later parallel regions that have no num_threads clause; it does not
    /// resize a region that is already running. Values below 1 fall outside what the OpenMP
    /// standard permits.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void omp_set_num_threads(int p0);
    
    /// <summary>
    /// Returns a malloc-allocated copy of the null-terminated string, so it must be released with
    /// free. Returns null when memory runs out.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe sbyte* _strdup(sbyte* p0);
    
    /// <summary>
    /// Returns null when the request cannot be met, so every result needs a null check. malloc(0)
    /// may return either null or a unique pointer, and free accepts both.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* malloc(uint p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void free(void* p0);
    
    /// <summary>
    /// Atomically adds one to the int at p0 and returns the new value, so concurrent threads each
    /// see a distinct result. The target must be 32-bit aligned and stay at a fixed address, which
    /// the fixed-address statics here provide. After 2,147,483,647 the next increment wraps to
    /// -2,147,483,648.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int InterlockedIncrement(int* p0);
    
    /// <summary>
    /// Returns the caller's number within the current team, from 0 for the master thread up to team
    /// size minus one. Outside any parallel region it returns 0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern int omp_get_thread_num();
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.exception* ConstructException(std.exception* p0, sbyte** p1);
    
    /// <summary>
    /// Returns the number of processors available at the time of the call. On an eight-processor
    /// machine, passing this to omp_set_num_threads gives one thread per processor, numbered 0 to 7
    /// by omp_get_thread_num.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern int omp_get_num_procs();
    
    /// <summary>
    /// nint is pointer-sized, so the argument is 4 bytes in a 32-bit process and 8 bytes in a
    /// 64-bit one.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void __vcomp_set_num_threads(nint p0);
    
    /// <summary>
    /// The first four arguments go by value, and the last two are int pointers the native side may
    /// read or write. Both must point at writable ints that stay in place for the whole call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void __vcomp_for_static_simple_init(int p0, int p1, int p2, nint p3, int* p4, int* p5);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void __vcomp_for_static_end();
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void __vcomp_barrier();
    
    /// <summary>
    /// Has the same chaining shape as WriteUnsigned but takes a signed int. An unchecked cast of a
    /// uint above 2,147,483,647 to int arrives negative; for example, 3,000,000,000 becomes
    /// -1,294,967,296.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.en* WriteInt(std.en* p0, int p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.en* WriteSize(std.en* p0, uint p1);
    
    /// <summary>
    /// Follows the same chaining shape, and the double travels by value in full 64-bit precision.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.en* WriteDouble(std.en* p0, double p1);
    
    /// <summary>
    /// Returns the next byte from standard input as an int from 0 to 255, or EOF (-1) at end of
    /// input or on error. An sbyte result could not tell EOF apart from byte 0xFF.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern int getchar();
    
    /// <summary>
    /// Returns seconds since the Unix epoch as a 64-bit value and also stores it through p0 when p0
    /// is non-null; pass null to use only the return value. One-second resolution suits timestamps,
    /// not timing short work.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe long _time64(long* p0);
    
    /// <summary>
    /// Returns processor-clock ticks as an int, or -1 when the time is unavailable. Dividing the
    /// difference of two readings by CLOCKS_PER_SEC, which is 1000 in the C runtime on Windows,
    /// gives seconds; for example, 2500 - 500 = 2000 ticks is 2 s.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern int clock();
    
    /// <summary>
    /// Reports a failed assertion from a wide-character expression text, a wide-character file name
    /// and a line number. Callers should not rely on execution continuing after it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void _wassert(char* p0, char* p1, uint p2);
    
    /// <summary>
    /// Declared without DllImport. Unmanaged marks the implementation as native code, and
    /// PreserveSig keeps the signature exactly as written, with no HRESULT rewriting.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged|System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* AllocateBlock(uint p0);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern unsafe bool AreTypesEqual(type_info* p0, type_info* p1);
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.adu* SeekPosition(std.adu* p0, long p1);
    
    /// <summary>
    /// Uses the same attribute pattern as AllocateBlock, so its signature reaches native code
    /// unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged|System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* _getFiberPtrId();
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void _amsg_exit(int p0);
    
    /// <summary>
    /// Sets the process's stack-protection cookie to a fresh value. It must run before any
    /// protected function that is already on the stack returns; otherwise that function's check
    /// compares against a cookie that changed mid-frame.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged|System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void __security_init_cookie();
    
    /// <summary>
    /// Suspends the calling thread for at least p0 milliseconds, rounded up to the timer
    /// resolution. With the default period of about 15.6 ms, Sleep(1) can take that long unless
    /// timeBeginPeriod(1) is in effect. Sleep(0) only gives up the rest of the time slice.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void Sleep(uint p0);
    
    /// <summary>
    /// Runs registered exit routines and flushes streams without ending the process. Code can
    /// continue afterwards but must not rely on runtime state that has already been torn down.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void _cexit();
    
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
    
    /// <summary>
    /// Calls the current terminate handler, which by default aborts the process, and it never
    /// returns to the caller.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern void terminate();
}
