// Stands in for the C runtime memory functions and the native vector type that DirectSunLightNet's wrappers
// use with the native renderers: unmanaged memory from the marshaller.
using System.Runtime.InteropServices;

public static unsafe class Interop
{
    /// <summary>size bytes of zeroed unmanaged memory.</summary>
    public static void* malloc(uint size)
    {
        byte* memory = (byte*)Marshal.AllocHGlobal((int)System.Math.Max(size, 1u));
        for (uint i = 0; i < size; i++)
            memory[i] = 0;
        return memory;
    }

    public static void free(void* memory)
    {
        if (memory != null)
            Marshal.FreeHGlobal((System.IntPtr)memory);
    }
}

namespace Geom3d
{
    /// <summary>The native renderers' 3D vector: three doubles.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TVec3d
    {
        public double x;
        public double y;
        public double z;
    }
}
