// Stands in for the Accord.NET framework, which is not served here: own code, called members only.
using System;
using System.Linq;

namespace Accord.MachineLearning
{
    /// <summary>k-means clustering by Lloyd's algorithm.</summary>
    public class KMeans
    {
        private readonly int k;
        private readonly Random random = new Random();

        public KMeans(int k)
        {
            this.k = k;
        }

        /// <summary>The cluster label (0 to k − 1) of each observation.</summary>
        public int[] Compute(double[][] data)
        {
            // With fewer observations than k, this stub makes only as many clusters as there are
            // observations, and an empty array when there are none, unlike Accord, which throws.
            int n = data.Length, clusters = Math.Min(k, n);
            var labels = new int[n];
            if (n == 0)
                return labels;
            double[][] centroids = data.OrderBy(x => random.Next()).Take(clusters).Select(x => (double[])x.Clone()).ToArray();
            for (int iteration = 0; iteration < 100; iteration++)
            {
                bool changed = false;
                for (int i = 0; i < n; i++)
                {
                    int nearest = 0;
                    for (int c = 1; c < clusters; c++)
                        if (Distance2(data[i], centroids[c]) < Distance2(data[i], centroids[nearest]))
                            nearest = c;
                    if (labels[i] != nearest || iteration == 0)
                        changed |= labels[i] != nearest;
                    labels[i] = nearest;
                }
                for (int c = 0; c < clusters; c++)
                {
                    double[][] members = data.Where((x, i) => labels[i] == c).ToArray();
                    if (members.Length > 0)
                        centroids[c] = Enumerable.Range(0, data[0].Length).Select(d => members.Average(x => x[d])).ToArray();
                }
                if (!changed && iteration > 0)
                    break;
            }
            return labels;
        }

        private static double Distance2(double[] a, double[] b)
        {
            double sum = 0;
            for (int d = 0; d < a.Length; d++)
                sum += (a[d] - b[d]) * (a[d] - b[d]);
            return sum;
        }
    }
}
