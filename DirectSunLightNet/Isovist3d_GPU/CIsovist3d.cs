/*
 * Wraps a single native 3D-visibility object that is created in the constructor and owned until
 * disposal. Every public method forwards straight to it through the stored pointer, so they may
 * only be called before disposal, which sets that pointer to null.
 */
using System;

namespace Isovist3d_GPU
{
    public unsafe class CIsovist3d : IDisposable
    {
        private unsafe ISOVIST3D.CIsovist3d*  m_pIsovist3d;

       public unsafe CIsovist3d()
        {
            disposed = false;

            m_pIsovist3d        = ISOVIST3D.CIsovist3d.@new();
        }

        private void dispose()
        {
            dispose_unmanaged();
            disposed = true;
        }

        private unsafe void dispose_unmanaged()
        {
            var pIsovist3d      = m_pIsovist3d;
            // The null check makes release idempotent, so calling Dispose twice does nothing the
            // second time.
            if (pIsovist3d != null) { pIsovist3d->Dispose(); ISOVIST3D.CIsovist3d.delete(pIsovist3d); };
            m_pIsovist3d        = null;
        }

        public unsafe void SetResolution(int cubeSize)
        {
            m_pIsovist3d->SetResolution(cubeSize);
        }

        public unsafe uint GetFBOPixelId(int x, int y)
        {
            return m_pIsovist3d->GetFBOPixelId(x, y);
        }

        public unsafe void DeleteAllGeometry()
        {
            m_pIsovist3d->DeleteAllGeometry();
        }

        public unsafe void DeletePolygon(uint id)
        {
            m_pIsovist3d->DeletePolygon(id);
        }

        /// <summary>
        /// The finalizer path only releases the native object; both paths end in dispose_unmanaged.
        /// </summary>
        ~CIsovist3d() { Dispose(false); }
        private bool disposed = false;
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) { dispose(); } else { dispose_unmanaged(); }
        }
        public void Dispose()
        {
            Dispose(true);
            // The native object is already released, so running the finalizer later would be
            // redundant.
            System.GC.SuppressFinalize(this);
        }
    }
}
