/*
 * Checks the colour conversions. A System.Drawing colour must survive conversion to an OpenTK
 * colour, to a Vector4 and to the false-colour type, and back again. The false-colour ramps must
 * map 0, 0.5 and 1 to blue, green and red with fixed components. Both AssertColour overloads
 * compare to three places, and the Vector4 one also requires full opacity.
 */
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using Tektosyne.Geometry;
using Xunit;
using ZalmeVan.Geometry;
using ZalmeVan.VisualObjects;

namespace ZalmeVan.Tests
{
    public class ConvertColorTests
    {
        [Fact]
        public void ColoursRoundTrip()
        {
            Color color = Color.FromArgb(255, 12, 128, 250);
            Assert.Equal(color.ToArgb(), ConvertColor.CreateColor(ConvertColor.CreateOpenTKColor4(color)).ToArgb());
            Assert.Equal(color.ToArgb(), ConvertColor.CreateColor4(ConvertColor.CreateColor4(color)).ToArgb());
            Assert.Equal(color.ToArgb(), ConvertColor.CreateColor(ConvertColor.CreateFFColor(color)).ToArgb());
            // Components are scaled by 1/255, and alpha becomes 255/255 = 1.
            Assert.Equal(new Vector4(12 / 255f, 128 / 255f, 250 / 255f, 1), ConvertColor.CreateColor4(color));
        }

        static void AssertColour(double r, double g, double b, Vector3D c)
        {
            Assert.Equal(r, c.X, 3);
            Assert.Equal(g, c.Y, 3);
            Assert.Equal(b, c.Z, 3);
        }

        static void AssertColour(double r, double g, double b, Vector4 c)
        {
            Assert.Equal(r, c.X, 3);
            Assert.Equal(g, c.Y, 3);
            Assert.Equal(b, c.Z, 3);
            Assert.Equal(1, c.W);
        }

        [Fact]
        public void FalseColourRampsRunFromBlueOverGreenToRed()
        {
            // 0, 0.5 and 1 become the grey values 30, 127 and 225 of the ramp.
            Vector3D[] ramp = ConvertColor.CreateFFColor(new[] { 0f, 0.5f, 1f });
            AssertColour(0.1632, 0.1305, 0.8368, ramp[0]);
            AssertColour(0.4938, 1.0, 0.5062, ramp[1]);
            // The two ends mirror each other: red and blue swap between 0 and 1, while green stays
            // at 0.1305.
            AssertColour(0.8368, 0.1305, 0.1632, ramp[2]);

            Vector4[] ramp4 = ConvertColor.CreateFFColor4(new[] { 0f, 0.5f, float.NaN });
            AssertColour(0.1632, 0.1305, 0.8368, ramp4[0]);
            AssertColour(0.4938, 1.0, 0.5062, ramp4[1]);
            // In the Vector4 ramp, NaN becomes a grey of 0.2 rather than a ramp colour.
            AssertColour(0.2, 0.2, 0.2, ramp4[2]);

            Vector3D[] ramp1D = ConvertColor.CreateFFColor1D(new[] { 1.0, double.NaN });
            AssertColour(0.8368, 0.1305, 0.1632, ramp1D[0]);
            // The one-dimensional ramp of doubles turns NaN into white instead.
            AssertColour(1, 1, 1, ramp1D[1]);

            var byPoint = ConvertColor.CreateFFColor4(new Dictionary<PointD, float> { { new PointD(1, 2), 1f } });
            // The dictionary overload keys each colour by its point, and the 2D array overload
            // keeps the cell indices.
            AssertColour(0.8368, 0.1305, 0.1632, byPoint[new PointD(1, 2)]);
            AssertColour(0.8368, 0.1305, 0.1632, ConvertColor.CreateFFColor(new double[,] { { 1.0 } })[0, 0]);
        }
    }
}
