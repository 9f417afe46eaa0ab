/*
 * Exercises the managed wrappers around the native sun-light and 3D isovist engines. The tests
 * check their return values and that Dispose releases the native object, which they observe by
 * reading each wrapper's private pointer field through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using DirectSunLightNet;
using Isovist3d_GPU;
using Xunit;

namespace ZalmeVan.Tests
{
    public class NativeWrapperTests
    {
        /// <summary>
        /// Reads the named private instance field, which holds a boxed pointer, and reports whether
        /// that pointer is null. Pointer.Unbox yields a void*, hence the unsafe context.
        /// </summary>
        static unsafe bool Released(object wrapper, string field)
        {
            object pointer = wrapper.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wrapper);
            return Pointer.Unbox(pointer) == null;
        }

        [Fact]
        public void SunlightWrapperCalculatesThreeValuesPerPosition()
        {
            // GetTempFileName creates an empty file, which SetHDRImage accepts. The same path with
            // ".missing" appended does not exist and is refused.
            string image = Path.GetTempFileName();
            var sunlight = new CDirectSunLightNet();
            try
            {
                Assert.True(sunlight.SetHDRImage(image));
                Assert.False(sunlight.SetHDRImage(image + ".missing"));
                sunlight.SetResolution(64);
                sunlight.PrepareHDRCubeMap(15f);
                sunlight.SetCalculationMode(CalculationMode.illuminance_klux);
                // 7 is expected to fall outside the defined CalculationMode values, so the setter
                // throws.
                Assert.Throws<ArgumentOutOfRangeException>(() => sunlight.SetCalculationMode((CalculationMode)7));

                float[] results = new float[1];
                // The one-element array passed by ref is expected back with 9 values, three for
                // each of the three positions.
                sunlight.CalculateDirectSunLight(new[] { new CGeom3d.Vec_3d(0, 0, 0), new CGeom3d.Vec_3d(1, 2, 3), new CGeom3d.Vec_3d(5, 5, 0) }, ref results);
                Assert.Equal(9, results.Length);
            }
            finally
            {
                sunlight.Dispose();
                File.Delete(image);
            }
            Assert.True(Released(sunlight, "m_pDirectSunLight"));
            // A second Dispose after release must not throw.
            sunlight.Dispose();
        }

        [Fact]
        public void IsovistWrapperAnswersAndReleases()
        {
            var isovist = new CIsovist3d();
            isovist.SetResolution(32);
            // With no geometry loaded, the pixel id at (3, 4) is expected to be 0. The deletes
            // that follow run on empty geometry and must not throw.
            Assert.Equal(0u, isovist.GetFBOPixelId(3, 4));
            isovist.DeletePolygon(1);
            isovist.DeleteAllGeometry();
            Assert.False(Released(isovist, "m_pIsovist3d"));
            isovist.Dispose();
            Assert.True(Released(isovist, "m_pIsovist3d"));
        }
    }
}
