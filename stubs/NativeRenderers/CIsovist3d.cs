// Stands in for the native GPU 3D-isovist cube-map renderer behind DirectSunLightNet, which is not in the
// tree and is not rebuilt: it keeps its resolution and lets the wrapper run, but renders nothing,
// so every pixel reads as id 0 (no polygon).
using System.Runtime.InteropServices;

namespace ISOVIST3D
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CIsovist3d
    {
        private int resolution;

        public static CIsovist3d* @new()
        {
            return (CIsovist3d*)Interop.malloc((uint)sizeof(CIsovist3d));
        }

        public static void delete(CIsovist3d* pointer)
        {
            Interop.free(pointer);
        }

        public void Dispose()
        {
        }

        public void SetResolution(int cubeSize)
        {
            resolution = cubeSize;
        }

        public uint GetFBOPixelId(int x, int y)
        {
            return 0;
        }

        public void DeleteAllGeometry()
        {
        }

        public void DeletePolygon(uint id)
        {
        }
    }
}
