using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using OpenTK;
using Subdivision = ZalmeVan.Geometry.ReversedRTree.Subdivision;

namespace ZalmeVan.Geometry.PlotGeneration
{
    /// <summary>
    /// A node of the subdivision tree: a region that is either split by its Operator ('H' by a
    /// horizontal line, 'V' by a vertical one) into two children, or a leaf ('o'), one parcel.
    /// </summary>
    public class Node
    {
        public Node()
        {
        }

        public Node(int level)
        {
            Level = level;
        }

        public Node(Polygon region)
        {
            Region = region;
            angle = region.rotatedAngle;
        }

        public int Level { get; set; }

        public Polygon Region { get; set; }
        public Polygon RootRegion { get; set; }
        public Polygon Buildable { get; set; }
        public Polygon RootBuildable { get; set; }
        public Subdivision RootGraph { get; set; }

        public char Operator { get; set; }
        public int NoOfLeaves { get; set; }
        public int LeafIdx { get; set; }
        public int LongestEdgeOnStreetIdx { get; set; }
        public bool Paired { get; set; }

        public Node Parent { get; set; }
        public Node LeftChild { get; set; }
        public Node RightChild { get; set; }
        public Node Sibling { get; set; }

        /// <summary>The angle by which the region was turned to lie along the axes.</summary>
        public double angle;

        /// <summary>The building footprints of this parcel, from CalculateBuildings.</summary>
        public List<Polygon> Buildings { get; } = new List<Polygon>();

        public bool IsLeaf()
        {
            return LeftChild == null && RightChild == null;
        }

        /// <summary>Turns the region back by its angle, when that is larger than epsilon.</summary>
        public void rotateBack(double epsilon)
        {
            if (Math.Abs(angle) <= epsilon)
                return;
            double cos = Math.Cos(-angle), sin = Math.Sin(-angle);
            Region = new Polygon(Region.Vertices.Select(v => new Vector2d(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos)).ToArray());
            angle = 0;
        }

        /// <summary>
        /// Where the split line lies at this rate of the region's extent: a Y value for 'H', an X
        /// value for 'V'.
        /// </summary>
        public double CalculateSplitValue(double rate)
        {
            Rect2D bounds = Region.Bounds;
            return Operator == 'H'
                ? bounds.TopLeft.Y + (bounds.BottomRight.Y - bounds.TopLeft.Y) * rate
                : bounds.TopLeft.X + (bounds.BottomRight.X - bounds.TopLeft.X) * rate;
        }

        /// <summary>Where the split line lies at this distance from the region's top or left side.</summary>
        public double CalculateSplitValueWithLength(double length)
        {
            Rect2D bounds = Region.Bounds;
            return Operator == 'H' ? bounds.TopLeft.Y + length : bounds.TopLeft.X + length;
        }

        /// <summary>
        /// Places a building along each street edge of the parcel: buildingLength deep into the
        /// parcel, cut to the parcel and to the buildable area.
        /// </summary>
        public void CalculateBuildings(List<Line2D> streetEdges, Parameter parameters, Polygon buildable)
        {
            NetTopologySuite.Geometries.Geometry parcel = GeometryConverter.ToPolygon(Region.Vertices).Buffer(0);
            NetTopologySuite.Geometries.Geometry area = parcel;
            if (buildable != null && buildable.Vertices.Length > 2)
                area = area.Intersection(GeometryConverter.ToPolygon(buildable.Vertices).Buffer(0));
            double depth = parameters.buildingLength > 0 ? parameters.buildingLength : parameters.buildingWidth;
            Buildings.Clear();
            foreach (Line2D edge in streetEdges)
            {
                if (edge.Length == 0)
                    continue;
                Vector2d direction = edge.DirectionVectorStartEnd;
                Vector2d inward = new Vector2d(-direction.Y, direction.X);
                Vector2d middle = (edge.Start + edge.End) / 2;
                if (!parcel.Contains(parcel.Factory.CreatePoint(new Coordinate(middle.X + inward.X * 1e-3, middle.Y + inward.Y * 1e-3))))
                    inward = -inward;
                var footprint = area.Intersection(GeometryConverter.ToPolygon(new[] { edge.Start, edge.End, edge.End + inward * depth, edge.Start + inward * depth }));
                for (int i = 0; i < footprint.NumGeometries; i++)
                {
                    if (footprint.GetGeometryN(i) is NetTopologySuite.Geometries.Polygon part && part.Area > 0)
                        Buildings.Add(new Polygon(GeometryConverter.ToPoly2D(part.ExteriorRing.Coordinates).PointsFirstLoop));
                }
            }
        }
    }
}
