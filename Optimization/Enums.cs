/*
 * Serializable settings for drawing the layout, choosing which analysis field to visualise, and
 * picking the isovist measure to display. CalculationType selects local or Luci calculation and
 * holds shared static flags for which Luci results exist.
 */
using System;

namespace ZalmeVan.Optimization
{
    [Serializable]
    public enum DrawLayoutOptions
    {
        Rows,
        RowsAll,
        SOM
    }

    [Serializable]
    public enum FieldForVisual
    {
        SolarAnalysis,
        IsovistAnalysis
    }

    [Serializable]
    public struct CalculationType
    {
        public enum Method
        {
            Local,
            Luci,
        }

        //If Luci results have been calculated
        public static bool LuciIsovistResultsAvailable;
        public static bool LuciSolarResultsAvailable;
        public static bool LuciNetworkResultsAvailable;
    }

    [Serializable]
    public enum DisplayIsovistMeasure
    {
        Area,
        Perimeter,
        Compactness,
        Occlusivity,
        MinRadial,
        MaxRadial
    }
}
