using System.Collections.Generic;
using Tektosyne.Geometry;

namespace ZalmeVan.Isovist2D
{
    public static class AnalysisMeasureConverter
    {
        public static double[] ToArray(List<Dictionary<AnalysisMeasure, double>> results, AnalysisMeasure measure)
        {
            double[] floatArray = new double[results.Count];
            for (int i = 0; i < results.Count; i++)
            {
                floatArray[i] = results[i][measure];
            }

            return floatArray;
        }
    }
}
