using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;

namespace ZalmeVan.Geometry
{
    /// <summary>A closed polygon given by its points.</summary>
    [Serializable]
    public class Poly2D
    {
        public Poly2D(Vector2d[] points)
        {
            PointsFirstLoop = points;
        }

        /// <summary>The points of the polygon's outline, in order.</summary>
        public Vector2d[] PointsFirstLoop { get; protected set; }

        /// <summary>The edges of the closed outline, from each point to the next.</summary>
        public List<Line2D> Edges => GeoAlgorithms2D.ConnectPoints(true, PointsFirstLoop).ToList();
    }
}
