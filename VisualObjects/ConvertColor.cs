using ZalmeVan.Geometry;
using OpenTK;
using System.Collections.Generic;
using Tektosyne.Geometry;

namespace ZalmeVan.VisualObjects
{

    /// <summary>
    /// This class contains some functions that can convert colors from OpenTK format to System.Drawing.Color format. reverse way is also available.
    /// </summary>
    public static class ConvertColor
    {
        #region OpenTK Color4 Colors

        /// <summary>
        /// This functions converts a color from a format that can be used with OpenTK. OpenTK uses the Color4 method or the Vector4 method to set colors.
        /// </summary>
        /// <param name="inVal">Incoming color parameter. This is based on the System.Drawing.Color library.</param>
        /// <returns></returns>
        public static OpenTK.Graphics.Color4 CreateOpenTKColor4(System.Drawing.Color inVal)
        {
            double r = inVal.R / 255.0f;
            double g = inVal.G / 255.0f;
            double b = inVal.B / 255.0f;
            OpenTK.Graphics.Color4 color = new OpenTK.Graphics.Color4((float)r, (float)g, (float)b, 1.0f);
            return color;
        }

        /// <summary>
        /// This function converts a color from OpenTK's Color4 format to SystemDrawing.Color format.
        /// </summary>
        /// <param name="inVal">Incoming color parameter. This is based on OpenTK's Color4 library.</param>
        public static System.Drawing.Color CreateColor(OpenTK.Graphics.Color4 inVal)
        {
            return System.Drawing.Color.FromArgb(inVal.ToArgb());
        }

        /// <summary>
        /// This function returns an OpenTK.Vector4 false color for a gray value input.
        /// </summary>
        /// <param name="inVal">Incoming color parameter. This is based on 255 ranged in.</param>
        public static OpenTK.Vector4 CreateFFColor4(int inVal)
        {
            System.Drawing.Color input = System.Drawing.Color.FromArgb(inVal, inVal, inVal);
            double r = System.Math.Sin(inVal * 2 * System.Math.PI / 255 - System.Math.PI);
            double g = System.Math.Sin(inVal * 2 * System.Math.PI / 255 - System.Math.PI / 2);
            double b = System.Math.Sin(inVal * 2 * System.Math.PI / 255);
            r = (r + 1) * 0.5;
            g = (g + 1) * 0.5;
            b = (b + 1) * 0.5;
            OpenTK.Vector4 color = new OpenTK.Vector4((float)r, (float)g, (float)b, 1.0f);
            return color;
        }

        /// <summary>
        /// This function returns OpenTK.Vector4 colors for numeric input values (normalized between 0 and 1).
        /// </summary>
        /// <param name="values">Incoming float values between 0-1</param>
        /// <returns></returns>
        public static OpenTK.Vector4[,] CreateFFColor4(float[,] values)
        {

            int rows = values.GetLength(0);
            int cols = values.GetLength(1);
            OpenTK.Vector4[,] colors = new OpenTK.Vector4[rows, cols];
            OpenTK.Vector4 color;
            for (int x = 0; x < rows; x++)
            {
                for (int y = 0; y < cols; y++)
                {
                    float value = values[x, y];

                    int min = 30; // not black
                    int f = 255 - 60; // to avoid white > alpha colors
                    int grayColor = min + (int)(value * f);

                    color = ConvertColor.CreateFFColor4(grayColor);
                    colors[x, y] = color; // is used for OpenTK not Geometry !

                }
            }
            return colors;
        }
        public static OpenTK.Vector4[] CreateFFColor4(float[] values)
        {
            int count = values.Length;
            OpenTK.Vector4[] colors = new OpenTK.Vector4[count];
            OpenTK.Vector4 noDataColor = new Vector4(0.2f, 0.2f, 0.2f, 1f);
            OpenTK.Vector4 color;

            for (int i = 0; i < count; i++)
            {
                float value = 0;
                if (float.IsNaN(values[i]))
                {
                    colors[i] = noDataColor;
                }
                else
                {
                    value = values[i];
                    int min = 30; // not black
                    int f = 255 - 60; // to avoid white > alpha colors
                    int grayColor = min + (int)(value * f);

                    color = ConvertColor.CreateFFColor4(grayColor);
                    colors[i] = color; // is used for OpenTK not Geometry !
                }
            }
            return colors;
        }
        public static Dictionary<PointD, Vector4> CreateFFColor4(Dictionary<PointD, float> values)
        {
            Dictionary<PointD, Vector4> colors = new Dictionary<PointD, Vector4>();
            Vector4 color;
            foreach (KeyValuePair<PointD, float> kvp in values)
            {
                float value = kvp.Value;
                int min = 30; // not black
                int f = 255 - 60; // to avoid white > alpha colors
                int grayColor = min + (int)(value * f);

                color = ConvertColor.CreateFFColor4(grayColor);
                colors.Add(kvp.Key, color);
            }
            return colors;
        }
        /// <summary>
        /// This function converts a color with a standard three value input in to the OpenTK.Vector4 format
        /// </summary>
        /// <param name="inVal">The defining argb values are between 0-255 for each channel.</param>
        /// <returns></returns>
        public static OpenTK.Vector4 CreateColor4(System.Drawing.Color inVal)
        {
            double r = inVal.R / 255.0f;
            double g = inVal.G / 255.0f;
            double b = inVal.B / 255.0f;
            OpenTK.Vector4 color = new OpenTK.Vector4((float)r, (float)g, (float)b, 1.0f);
            return color;
        }

        /// <summary>
        /// This function converts a color with a four value input in to the System.Drawing.Color format.
        /// </summary>
        /// <param name="inVal">The channels are between 0-1.</param>
        /// <returns></returns>
        public static System.Drawing.Color CreateColor4(OpenTK.Vector4 inVal)
        {
            return System.Drawing.Color.FromArgb(System.Convert.ToInt16(inVal.W * 255), System.Convert.ToInt16(inVal.X * 255), System.Convert.ToInt16(inVal.Y * 255), System.Convert.ToInt16(inVal.Z * 255));
        }


        #endregion

        #region c-plan geometry colors



        /// <summary>
        /// This functions converts a color from an int format to c-plan format. All must have values with an input of between 0-255.
        /// </summary>
        /// <param name="inVal">Incoming color parameter. This is based on 255 ranged in.</param>
        public static Vector3D CreateFFColor(int inVal)
        {
            // check values
            if (inVal > 255)
                inVal = 255;
            if (inVal < 0)
                inVal = 0;

            System.Drawing.Color input = System.Drawing.Color.FromArgb(inVal, inVal, inVal);
            double r = System.Math.Sin(inVal * 2 * System.Math.PI / 255 - System.Math.PI);
            double g = System.Math.Sin(inVal * 2 * System.Math.PI / 255 - System.Math.PI / 2);
            double b = System.Math.Sin(inVal * 2 * System.Math.PI / 255);
            r = System.Convert.ToSingle((r + 1) * 0.5);
            g = System.Convert.ToSingle((g + 1) * 0.5);
            b = System.Convert.ToSingle((b + 1) * 0.5);
            Vector3D color = new Vector3D((float)r, (float)g, (float)b); // Vector3D values are double not float
            return color;
        }

        /// <summary>
        /// This function returns c-plan Vector3D colors for numeric input values (normalized between 0 and 1).
        /// </summary>
        /// <param name="values">Incoming double values between 0-1</param>
        /// <returns></returns>
        public static Vector3D[,] CreateFFColor(double[,] values)
        {

            int rows = values.GetLength(0);
            int cols = values.GetLength(1);
            Vector3D[,] colors = new Vector3D[rows, cols];
            Vector3D color;
            for (int x = 0; x < rows; x++)
            {
                for (int y = 0; y < cols; y++)
                {

                    double value = values[x, y];

                    int min = 30; // not black
                    int f = 255 - 60; // to avoid white > alpha colors
                    int grayColor = min + (int)(value * f);

                    color = ConvertColor.CreateFFColor(grayColor);
                    colors[x, y] = color;


                }
            }
            return colors;
        }

        public static Vector3D[] CreateFFColor1D(double[] values)
        {
            Vector3D[] colors = new Vector3D[values.Length];
            Vector3D color;
            for (int i = 0; i < values.Length; i++)
            {
                if (double.IsNaN(values[i]))
                {
                    colors[i] = new Vector3D(1, 1, 1);
                }
                else
                {
                    double value = values[i];
                    int min = 30; // not black
                    int f = 255 - 60; // to avoid white > alpha colors
                    int grayColor = min + (int)(value * f);

                    color = ConvertColor.CreateFFColor(grayColor);
                    colors[i] = color;
                }
            }
            return colors;
        }


        /// <summary>
        /// This function returns c-plan Vector3D colors for numeric input values (normalized between 0 and 1).
        /// </summary>
        /// <param name="values">Incoming float values between 0-1</param>
        public static Vector3D[] CreateFFColor(float[] values)
        {
            int count = values.Length;
            Vector3D[] colors = new Vector3D[count];
            Vector3D color;

            for (int i = 0; i < count; i++)
            {
                float value = values[i];
                int min = 30; // not black
                int f = 255 - 60; // to avoid white > alpha colors
                int grayColor = min + (int)(value * f);
                color = ConvertColor.CreateFFColor(grayColor);
                colors[i] = color;
            }
            return colors;
        }
        public static Dictionary<PointD, Vector3D> CreateFFColor(Dictionary<PointD, float> values)
        {
            Dictionary<PointD, Vector3D> colors = new Dictionary<PointD, Vector3D>();
            Vector3D color;
            foreach (KeyValuePair<PointD, float> kvp in values)
            {
                float value = kvp.Value;
                int min = 30; // not black
                int f = 255 - 60; // to avoid white > alpha colors
                int grayColor = min + (int)(value * f);

                color = ConvertColor.CreateFFColor(grayColor);
                colors.Add(kvp.Key, color);
            }
            return colors;
        }

        #endregion


        #region SystemDrawing colors



        /// <summary>
        /// This function converts a System.Drawing.Color to an OpenTK.Vector4 color.
        /// </summary>
        /// <param name="inVal">The channels are defined in the range 0-255</param>
        /// <returns></returns>
        public static Vector4 CreateFFColor(System.Drawing.Color inVal)
        {
            double r = inVal.R / 255.0f;
            double g = inVal.G / 255.0f;
            double b = inVal.B / 255.0f;
            Vector4 color = new Vector4((float)r, (float)g, (float)b, 1.0f);
            return color;

        }

        /// <summary>
        /// This function converts a color in OpenTK.Vector4 format to a System.Drawing.Color.
        /// </summary>
        /// <param name="inVal">The channels are defined in the range 0-1</param>
        /// <returns></returns>
        public static System.Drawing.Color CreateColor(Vector4 inVal)
        {
            return System.Drawing.Color.FromArgb(System.Convert.ToInt16(inVal.W * 255), System.Convert.ToInt16(inVal.X * 255), System.Convert.ToInt16(inVal.Y * 255), System.Convert.ToInt16(inVal.Z * 255));
        }
        #endregion
    }
}
