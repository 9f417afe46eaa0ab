using System.Linq;
using Tektosyne.Collections;

namespace ZalmeVan.Geometry
{
    /// <summary>Helpers on arrays of analysis values.</summary>
    public static class Tools
    {
        /// <summary>Lowers every value by min, so that the smallest becomes zero.</summary>
        public static void CutMinValue(ArrayEx<float> values, float min)
        {
            for (int i = 0; i < values.Count; i++)
                values[i] -= min;
        }

        /// <summary>Scales the values to sum 1; when they sum to zero, each becomes 1/n.</summary>
        public static void Normalize(ArrayEx<float> values)
        {
            double sum = values.ToArray().Sum(v => (double)v);
            for (int i = 0; i < values.Count; i++)
                values[i] = sum == 0 ? 1f / values.Count : (float)(values[i] / sum);
        }

        /// <summary>Stretches the values by their largest one, max, onto [0, 1].</summary>
        public static void IntervalExtension(ArrayEx<float> values, float max)
        {
            if (max == 0)
                return;
            for (int i = 0; i < values.Count; i++)
                values[i] /= max;
        }

        /// <summary>The values as a two-dimensional array of the same shape (one row for a one-dimensional array).</summary>
        public static float[,] CopyTo2dArray(this ArrayEx<float> values)
        {
            int rows = values.Rank > 1 ? values.GetLength(0) : 1;
            int columns = values.Count / rows;
            var result = new float[rows, columns];
            for (int i = 0; i < values.Count; i++)
                result[i / columns, i % columns] = values[i];
            return result;
        }
    }
}
