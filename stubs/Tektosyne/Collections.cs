// Stands in for the Tektosyne library, which is not served here: own code, called members only.
using System;
using System.Linq;

namespace Tektosyne.Collections
{
    /// <summary>An array of one or more dimensions kept in one flat, row-major list.</summary>
    [Serializable]
    public class ArrayEx<T>
    {
        private readonly T[] _items;
        private readonly int[] _dimensions;

        public ArrayEx(params int[] dimensions)
        {
            _dimensions = (int[])dimensions.Clone();
            _items = new T[dimensions.Aggregate(1, (a, b) => a * b)];
        }

        public int Count => _items.Length;

        public int Rank => _dimensions.Length;

        public int GetLength(int dimension) => _dimensions[dimension];

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public T[] ToArray() => (T[])_items.Clone();
    }
}

namespace Tektosyne.Geometry
{
    /// <summary>A regular grid of polygons; ShortestPathesGrid holds the one its values lie on.</summary>
    [Serializable]
    public class PolygonGrid
    {
    }
}

namespace Tektosyne
{
    /// <summary>Fortran's MIN and MAX intrinsics over arrays.</summary>
    public static class Fortran
    {
        public static float Min(params float[] values) => values.Min();
        public static float Max(params float[] values) => values.Max();
    }

    public static class MathUtility
    {
        /// <summary>Scales the values in place to sum 1; when they sum to zero, each becomes 1/n.</summary>
        public static void Normalize(double[] values)
        {
            double sum = values.Sum();
            for (int i = 0; i < values.Length; i++)
                values[i] = sum == 0 ? 1.0 / values.Length : values[i] / sum;
        }
    }
}
