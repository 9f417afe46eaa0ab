// Stands in for the Tektosyne library, which is not served here: own code, called members only.
using System;

namespace Tektosyne.Geometry
{
    /// <summary>A point in the plane with double coordinates.</summary>
    [Serializable]
    public readonly struct PointD : IEquatable<PointD>
    {
        public readonly double X;
        public readonly double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>The angle at this point from a to b, in (-π, π].</summary>
        public double AngleBetween(PointD a, PointD b)
        {
            double angle = Math.Atan2(b.Y - Y, b.X - X) - Math.Atan2(a.Y - Y, a.X - X);
            if (angle > Math.PI) angle -= 2 * Math.PI;
            else if (angle <= -Math.PI) angle += 2 * Math.PI;
            return angle;
        }

        /// <summary>This point moved by distance towards target (past it when distance is longer).</summary>
        public PointD Move(PointD target, double distance)
        {
            double dx = target.X - X, dy = target.Y - Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length == 0) return this;
            return new PointD(X + dx * distance / length, Y + dy * distance / length);
        }

        public static PointD operator +(PointD a, PointD b) => new PointD(a.X + b.X, a.Y + b.Y);
        public static PointD operator -(PointD a, PointD b) => new PointD(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(PointD a, PointD b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(PointD a, PointD b) => !(a == b);

        public bool Equals(PointD other) => this == other;
        public override bool Equals(object obj) => obj is PointD && this == (PointD)obj;
        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();
        public override string ToString() => $"({X}; {Y})";
    }
}
