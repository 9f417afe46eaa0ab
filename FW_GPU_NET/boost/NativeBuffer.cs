/*
 * Mirrors a 16-byte native object. Copying delegates to native copy construction, and releasing
 * reads a value from inside the buffer and frees it through Module1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace boost
{
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct NativeBuffer
{
    [SpecialName]
    public unsafe static void CopyFrom(NativeBuffer* retval, NativeBuffer* source)
    {
        Module1.CopyConstructBuffer(retval, source);
    }

    [SpecialName]
    public unsafe static void ReleaseBuffer(NativeBuffer* buffer)
    {
        uint num;
        // The slot starts 8 bytes in. Its value at offset 4 (byte 12 overall) is freed unless it
        // is zero.
        NativeSlot* slotPtr = (NativeSlot*) (((byte*) buffer) + 8);
        num = (uint) *((int*) (((byte*) slotPtr) + 4));
        if (num != 0)
        {
            Module1.FreeMemory(num);
        }
    }
}
}
