using System;

namespace ZalmeVan.Isovist2D
{
    /// <summary>
    /// The isovist measures, as ResultsIsovist names them.
    /// </summary>
    [Serializable]
    public enum AnalysisMeasure
    {
        Area, Perimeter, Compactness, Occlusivity, MinRadial, MaxRadial
    }
}
