// Stands in for the Accord.NET framework, which is not served here: own code, called members only.
using System;
using System.Linq;

namespace Accord.Statistics
{
    public static class Tools
    {
        /// <summary>Subtracts each column's mean.</summary>
        public static double[][] Center(double[][] observations, bool inPlace = false)
        {
            double[][] result = inPlace ? observations : observations.Select(row => (double[])row.Clone()).ToArray();
            if (result.Length == 0)
                return result;
            for (int d = 0; d < result[0].Length; d++)
            {
                double mean = result.Average(row => row[d]);
                foreach (double[] row in result)
                    row[d] -= mean;
            }
            return result;
        }

        /// <summary>Divides each column by its standard deviation (sample); a constant column is left as it is.</summary>
        public static double[][] Standardize(double[][] observations, bool inPlace = false)
        {
            double[][] result = inPlace ? observations : observations.Select(row => (double[])row.Clone()).ToArray();
            if (result.Length < 2)
                return result;
            for (int d = 0; d < result[0].Length; d++)
            {
                double mean = result.Average(row => row[d]);
                double deviation = Math.Sqrt(result.Sum(row => (row[d] - mean) * (row[d] - mean)) / (result.Length - 1));
                if (deviation == 0)
                    continue;
                foreach (double[] row in result)
                    row[d] /= deviation;
            }
            return result;
        }
    }
}
