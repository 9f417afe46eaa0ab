/*
 * Holds three float arrays tied to a polygon grid and returns each as a 2D array after Tools
 * scaling steps. Each getter passes the stored field itself, not a copy, to those steps.
 */
using System;
using System.Linq;
using Tektosyne;
using Tektosyne.Collections;
using Tektosyne.Geometry;
using ZalmeVan.Geometry;

namespace ZalmeVan.Evaluation
{
    [Serializable]
    public class ShortestPathesGrid
    {
        public readonly PolygonGrid CurGrid;
        public ArrayEx<float> DistMetric;
        public ArrayEx<float> DistAngle;
        public ArrayEx<float> Choice;

        public float[,] GetNormChoiceArray()
        {
            // Only Choice goes through CutMinValue first. The minimum here, and the maximum read
            // after Normalize, come from ToArray snapshots taken when each call runs, so each
            // reflects the steps before it.
            ZalmeVan.Geometry.Tools.CutMinValue(Choice, Fortran.Min(Choice.ToArray()));
            ZalmeVan.Geometry.Tools.Normalize(Choice);
            ZalmeVan.Geometry.Tools.IntervalExtension(Choice, Fortran.Max(Choice.ToArray()));
            return Choice.CopyTo2dArray();
        }
        public float[,] GetNormDistMetricArray()
        {
            ZalmeVan.Geometry.Tools.Normalize(DistMetric);
            ZalmeVan.Geometry.Tools.IntervalExtension(DistMetric, Fortran.Max(DistMetric.ToArray()));
            return DistMetric.CopyTo2dArray();
        }
        public float[,] GetNormDistAngleArray()
        {
            ZalmeVan.Geometry.Tools.Normalize(DistAngle);
            ZalmeVan.Geometry.Tools.IntervalExtension(DistAngle, Fortran.Max(DistAngle.ToArray()));
            return DistAngle.CopyTo2dArray();
        }
    }
}
