using System.Collections.Generic;

namespace ZalmeVan.Geometry
{
    /// <summary>The smallest, largest and total of some values, and how many there are.</summary>
    public class MinMaxSum<T>
    {
        public T Min { get; set; }
        public T Max { get; set; }
        public T Sum { get; set; }
        public int Count { get; set; }
    }

    public static class MinMaxSumExtensions
    {
        /// <summary>Min, max, sum and count in one pass; empty values give NaN for min and max and zero for the sum.</summary>
        public static MinMaxSum<double> MinMaxSum(this IEnumerable<double> values)
        {
            var result = new MinMaxSum<double> { Min = double.NaN, Max = double.NaN };
            foreach (double value in values)
            {
                if (result.Count == 0 || value < result.Min) result.Min = value;
                if (result.Count == 0 || value > result.Max) result.Max = value;
                result.Sum += value;
                result.Count++;
            }
            return result;
        }
    }
}
