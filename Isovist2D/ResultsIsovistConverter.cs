/*
 * Pulls one chosen measure out of each per-isovist result dictionary into a flat array, keeping
 * the list order.
 */
using System;
using System.Collections.Generic;
using ZalmeVan.Geometry;
using NetTopologySuite.Geometries;

namespace ZalmeVan.Isovist2D
{
    // Isovist parameter values
    public static class ResultsIsovistConverter
    {
        public static double[] ToArray(List<Dictionary<ResultsIsovist, double>> results, ResultsIsovist measure)
        {
            double[] values = new double[results.Count];

            for (var i = 0; i < results.Count; i++)
            {
                // Each dictionary must hold the measure key, or the indexer throws
                // KeyNotFoundException; an empty list gives an empty array.
                values[i] = results[i][measure];
            }

            return values;
        }
    }

    [Serializable]
    public enum ResultsIsovist
    {
        Area, Perimeter, Compactness, Occlusivity, MinRadial, MaxRadial
    }
}
