using System;
using System.Collections.Generic;
using Tektosyne.Geometry;

namespace ZalmeVan.Optimization
{
    /// <summary>The growth settings that StreetPattern keeps for each vertex it grows from.</summary>
    [Serializable]
    public class DataNode
    {
        public DataNode()
        {
        }

        public DataNode(DataNode source)
        {
            LengthToGrow = source.LengthToGrow;
            AngleToGrow = source.AngleToGrow;
        }

        /// <summary>The length of the next street grown from the vertex.</summary>
        public double LengthToGrow { get; set; } = ControlParameters.MinLength;

        /// <summary>The turn, in degrees, added to the direction of the next street.</summary>
        public int AngleToGrow { get; set; } = ControlParameters.AngleRange;
    }

    /// <summary>A vertex of the street network with its neighbours, as StreetPattern picks where to grow.</summary>
    public class GNode
    {
        public GNode(PointD point, bool active)
        {
            Point = point;
            Active = active;
        }

        public PointD Point { get; set; }
        public bool Active { get; set; }
        public int Connectivity { get; set; }
        public IList<PointD> Neighbours { get; set; }
    }
}
