/*
 * Owns a native direct-sunlight calculator for the wrapper's lifetime and converts managed data
 * into native memory for it. An HDR image path becomes a temporary ANSI string, and a position
 * array is copied into a native buffer. The native call fills a buffer with three floats per
 * position, which are then copied into a new managed array. Every other method forwards straight
 * to the native object, which is released by Dispose or by the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace DirectSunLightNet
{
    public unsafe class CDirectSunLightNet : IDisposable
    {
        private unsafe DSL.CDirectSunLight* m_pDirectSunLight;

       public unsafe CDirectSunLightNet()
        {
            disposed = false;

            m_pDirectSunLight        = DSL.CDirectSunLight.@new();
        }

        private void dispose()
        {
            dispose_unmanaged();
            disposed = true;
        }

        private unsafe void dispose_unmanaged()
        {
            var pDirectSunLight      = m_pDirectSunLight;
            if (pDirectSunLight != null) { pDirectSunLight->Dispose(); DSL.CDirectSunLight.delete(pDirectSunLight); };
            m_pDirectSunLight        = null;
        }
    

        public unsafe bool SetHDRImage(string name)
        {
            // The native method takes an sbyte pointer, so the string is copied to the unmanaged
            // heap as ANSI and is only valid until it is freed after the call.
            sbyte* nameNative = (sbyte*)Marshal.StringToHGlobalAnsi(name).ToPointer();
            bool bResult = m_pDirectSunLight->SetHDRImage(nameNative);
            Marshal.FreeHGlobal(new IntPtr(nameNative));
    
            return bResult;
        }

        public unsafe void SetResolution(int cubeSize)
        {
            m_pDirectSunLight->SetResolution(cubeSize);
        }

        public unsafe void PrepareHDRCubeMap(float fNorthAngle)
        {
            m_pDirectSunLight->PrepareHDRCubeMap(fNorthAngle);
        }

        public unsafe void CalculateDirectSunLight(CGeom3d.Vec_3d[] pPosition, ref float[] pResult)
        {
             // Counts come from the array length. An empty array gives zero-size buffers and an
             // empty result.
             uint i, uiCount = (uint)pPosition.Length;

             Geom3d.TVec3d* pPositionTmp    = (Geom3d.TVec3d*)Interop.malloc((uint)(uiCount*sizeof(Geom3d.TVec3d)));
             // Three floats per position: for example, 4 positions need a 12-float buffer.
             float* pResultTmp              = (float*)Interop.malloc((uint)(uiCount*3*sizeof(float)));

             for (i = 0; i < uiCount; i++)
             {
                 // Each position is converted to TVec3d and copied field by field, because the
                 // managed and native vector types differ.
                 TVec3d position = pPosition[i];
                 pPositionTmp[i].x  = position.x;
                 pPositionTmp[i].y  = position.y;
                 pPositionTmp[i].z  = position.z;
             }

             m_pDirectSunLight->CalculateDirectSunLight(uiCount, pPositionTmp, pResultTmp);

             int iResults = (int)uiCount * 3;
             // The ref argument is replaced with a fresh array of length 3 × count, so any array
             // the caller passed in is discarded.
             pResult = new float[iResults];
             for (i = 0; i < iResults; i++)
             {
                 pResult[i] = pResultTmp[i];
             }

             // Both native buffers are freed only after the results have been copied out.
             Interop.free(pPositionTmp);
             Interop.free(pResultTmp);
        }

        public unsafe void SetCalculationMode(CalculationMode mode)
        {
            // An explicit mapping means any managed value without a native counterpart throws here
            // instead of reaching native code.
            DSL.CDirectSunLight.CalculationMode  nativeMode;
            switch (mode)
            {
                case CalculationMode.luminance_kcd_per_square_meter:
                    nativeMode  = DSL.CDirectSunLight.CalculationMode.luminance_kcd_per_square_meter;
                    break;
                case CalculationMode.illuminance_klux:
                    nativeMode  = DSL.CDirectSunLight.CalculationMode.illuminance_klux;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
             
            m_pDirectSunLight->SetCalculationMode(nativeMode);
        }

        public unsafe void DeleteAllGeometry()
        {
            m_pDirectSunLight->DeleteAllGeometry();
        }

        public unsafe void DeletePolygon(uint id)
        {
            m_pDirectSunLight->DeletePolygon(id);
        }

        /// <summary>
        /// Returns the native result unchanged.
        /// </summary>
        public unsafe bool StartOpenCLOnceAndForever()
        {
            return m_pDirectSunLight->StartOpenCLOnceAndForever();
        }

        ~CDirectSunLightNet() { Dispose(false); }
        private bool disposed = false;
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both paths release the native object once; a later call finds the pointer null and
            // skips it.
            if (disposing) { dispose(); } else { dispose_unmanaged(); }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
