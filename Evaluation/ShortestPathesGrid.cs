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
            ZalmeVan.Geometry.Tools.CutMinValue(Choice, Fortran.Min(Choice.ToArray()));
            ZalmeVan.Geometry.Tools.Normalize(Choice);
            ZalmeVan.Geometry.Tools.IntervalExtension(Choice, Fortran.Max(Choice.ToArray()));
            float[,] outputArray = Choice.CopyTo2dArray();
            return outputArray;
        }
        public float[,] GetNormDistMetricArray()
        {
            ZalmeVan.Geometry.Tools.Normalize(DistMetric);
            ZalmeVan.Geometry.Tools.IntervalExtension(DistMetric, Fortran.Max(DistMetric.ToArray()));
            float[,] outputArray = DistMetric.CopyTo2dArray();
            return outputArray;
        }
        public float[,] GetNormDistAngleArray()
        {
            ZalmeVan.Geometry.Tools.Normalize(DistAngle);
            ZalmeVan.Geometry.Tools.IntervalExtension(DistAngle, Fortran.Max(DistAngle.ToArray()));
            float[,] outputArray = DistAngle.CopyTo2dArray();
            return outputArray;
        }
    }
}
