/*
 * Mirrors a 12-byte native tag whose copy is delegated to native copy construction with an extra
 * argument of 1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace boost.graph_detail {
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct back_insertion_sequence_tag
{
    [SpecialName]
    public unsafe static void CopyFrom(back_insertion_sequence_tag* result, back_insertion_sequence_tag* source)
    {
        Module1.CopyConstructTag(result, source, 1);
    }
}
}
