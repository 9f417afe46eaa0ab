using System;
using OpenTK;

namespace ZalmeVan.Geometry
{
    /// <summary>Where a point lies relative to a directed line; bit flags, tested with &amp;.</summary>
    [Flags]
    public enum Line2DLocation
    {
        None = 0,
        Start = 1,
        Between = 2,
        End = 4,
        Before = 8,
        After = 16,
        Left = 32,
        Right = 64
    }

    /// <summary>How two lines relate to each other.</summary>
    public enum Line2DRelation
    {
        None,
        Parallel,
        Collinear,
        Divergent
    }

    /// <summary>A type whose values can be rounded and compared within a tolerance.</summary>
    public interface IApproximatelyComparable<T>
    {
        T Round();
        T Round(double precision);
        bool EqualsApprox(T other);
        bool EqualsApprox(T other, double precision);
    }

    /// <summary>Orders vectors by Y, then X.</summary>
    public static class Vector2dComparerY
    {
        public static int CompareExact(Vector2d a, Vector2d b)
        {
            int result = a.Y.CompareTo(b.Y);
            return result != 0 ? result : a.X.CompareTo(b.X);
        }
    }
}
