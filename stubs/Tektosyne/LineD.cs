// Stands in for the Tektosyne library, which is not served here: own code, called members only.
using System;

namespace Tektosyne.Geometry
{
    /// <summary>Where a point lies relative to a directed line segment.</summary>
    public enum LineLocation
    {
        None, Left, Right, Before, Start, Between, End, After
    }

    /// <summary>The result of intersecting two line segments.</summary>
    public struct LineIntersection
    {
        /// <summary>Where the intersection lies on the first and on the second segment.</summary>
        public readonly LineLocation First, Second;
        /// <summary>The intersection of the two infinite lines; null when they are parallel.</summary>
        public readonly PointD? Shared;

        public LineIntersection(PointD? shared, LineLocation first, LineLocation second)
        {
            Shared = shared;
            First = first;
            Second = second;
        }

        /// <summary>True when the intersection lies on both segments.</summary>
        public bool Exists => IsOnSegment(First) && IsOnSegment(Second);

        private static bool IsOnSegment(LineLocation location) =>
            location == LineLocation.Start || location == LineLocation.Between || location == LineLocation.End;
    }

    /// <summary>A line segment from Start to End.</summary>
    [Serializable]
    public struct LineD : IEquatable<LineD>
    {
        public readonly PointD Start;
        public readonly PointD End;

        public LineD(PointD start, PointD end)
        {
            Start = start;
            End = end;
        }

        /// <summary>The foot of q on the infinite line through this segment.</summary>
        public PointD Intersect(PointD q)
        {
            double dx = End.X - Start.X, dy = End.Y - Start.Y;
            double length2 = dx * dx + dy * dy;
            if (length2 == 0) return Start;
            double u = ((q.X - Start.X) * dx + (q.Y - Start.Y) * dy) / length2;
            return new PointD(Start.X + u * dx, Start.Y + u * dy);
        }

        /// <summary>Intersects this segment with another.</summary>
        public LineIntersection Intersect(LineD line)
        {
            double ax = End.X - Start.X, ay = End.Y - Start.Y;
            double bx = line.End.X - line.Start.X, by = line.End.Y - line.Start.Y;
            double denominator = ax * by - ay * bx;
            if (denominator == 0)
                return new LineIntersection(null, LineLocation.None, LineLocation.None);
            double cx = line.Start.X - Start.X, cy = line.Start.Y - Start.Y;
            double s = (cx * by - cy * bx) / denominator;
            double t = (cx * ay - cy * ax) / denominator;
            PointD shared = new PointD(Start.X + s * ax, Start.Y + s * ay);
            if (s == 0) shared = Start;
            else if (s == 1) shared = End;
            else if (t == 0) shared = line.Start;
            else if (t == 1) shared = line.End;
            return new LineIntersection(shared, Locate(s), Locate(t));
        }

        private static LineLocation Locate(double u)
        {
            if (u < 0) return LineLocation.Before;
            if (u == 0) return LineLocation.Start;
            if (u < 1) return LineLocation.Between;
            if (u == 1) return LineLocation.End;
            return LineLocation.After;
        }

        /// <summary>The distance from q to the nearest point of this segment.</summary>
        public double DistanceSquared(PointD q)
        {
            double dx = End.X - Start.X, dy = End.Y - Start.Y;
            double length2 = dx * dx + dy * dy;
            double u = length2 == 0 ? 0 : ((q.X - Start.X) * dx + (q.Y - Start.Y) * dy) / length2;
            u = Math.Max(0, Math.Min(1, u));
            double px = Start.X + u * dx - q.X, py = Start.Y + u * dy - q.Y;
            return px * px + py * py;
        }

        public static bool operator ==(LineD a, LineD b) => a.Start == b.Start && a.End == b.End;
        public static bool operator !=(LineD a, LineD b) => !(a == b);
        public bool Equals(LineD other) => this == other;
        public override bool Equals(object obj) => obj is LineD && this == (LineD)obj;
        public override int GetHashCode() => Start.GetHashCode() * 31 ^ End.GetHashCode();
        public override string ToString() => $"{Start} - {End}";
    }
}
