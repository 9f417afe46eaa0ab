using System.Collections.Generic;

namespace ZalmeVan.Geometry.PlotGeneration
{
    /// <summary>The design parameters of a plot subdivision (STree).</summary>
    public class Parameter
    {
        /// <summary>The largest parcel area aimed at.</summary>
        public double MaxAreaValue { get; set; }

        public double ConnectionDistance { get; set; }

        /// <summary>How far the blocks are set back from the street lines.</summary>
        public double StreetOffset { get; set; }

        public double Density { get; set; }

        /// <summary>The frontage width of one building; street edges are split down to it.</summary>
        public double buildingWidth { get; set; } = 20;

        /// <summary>The depth of a building from its street edge.</summary>
        public double buildingLength { get; set; } = 10;

        /// <summary>The distance tolerance unit used when edges are matched.</summary>
        public double scalingFactor { get; set; } = 1;

        /// <summary>When not zero, buildable areas are set back from the regions by StreetOffset again.</summary>
        public double FrontageLine { get; set; }

        /// <summary>The edges of the border of the whole area, on which no buildings face.</summary>
        public List<Line2D> specifiedBorder { get; set; } = new List<Line2D>();
    }
}
