// Stands in for the native GPU direct-sunlight renderer behind DirectSunLightNet, which is not in the tree
// and is not rebuilt: it keeps its settings and lets the wrapper run, but renders nothing, so every
// position reads as unlit (0).
using System.IO;
using System.Runtime.InteropServices;

namespace DSL
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CDirectSunLight
    {
        public enum CalculationMode
        {
            luminance_kcd_per_square_meter,
            illuminance_klux
        }

        private int resolution;
        private CalculationMode mode;
        private float northAngle;
        private bool hasImage;

        public static CDirectSunLight* @new()
        {
            return (CDirectSunLight*)Interop.malloc((uint)sizeof(CDirectSunLight));
        }

        public static void delete(CDirectSunLight* pointer)
        {
            Interop.free(pointer);
        }

        public void Dispose()
        {
            hasImage = false;
        }

        /// <summary>Takes the sky image at the path; false when there is no such file.</summary>
        public bool SetHDRImage(sbyte* name)
        {
            hasImage = File.Exists(new string(name));
            return hasImage;
        }

        public void SetResolution(int cubeSize)
        {
            resolution = cubeSize;
        }

        public void PrepareHDRCubeMap(float fNorthAngle)
        {
            northAngle = fNorthAngle;
        }

        public void SetCalculationMode(CalculationMode calculationMode)
        {
            mode = calculationMode;
        }

        /// <summary>Writes three values per position into results.</summary>
        public void CalculateDirectSunLight(uint count, Geom3d.TVec3d* positions, float* results)
        {
            for (uint i = 0; i < count * 3; i++)
                results[i] = 0f;
        }

        public void DeleteAllGeometry()
        {
        }

        public void DeletePolygon(uint id)
        {
        }

        /// <summary>There is no OpenCL device behind the stand-in.</summary>
        public bool StartOpenCLOnceAndForever()
        {
            return false;
        }
    }
}
