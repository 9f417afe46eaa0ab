/*
 * Flattens a list of per-point measure dictionaries into an array of one chosen measure, kept in
 * list order so index i matches results[i].
 */
using System.Collections.Generic;
using Tektosyne.Geometry;

namespace ZalmeVan.Isovist2D
{
    public static class AnalysisMeasureConverter
    {
        public static double[] ToArray(List<Dictionary<AnalysisMeasure, double>> results, AnalysisMeasure measure)
        {
            double[] values = new double[results.Count];
            for (int i = 0; i < results.Count; i++)
            {
                // Throws KeyNotFoundException if any entry lacks the measure.
                values[i] = results[i][measure];
            }

            return values;
        }
    }
}
