using System;
using OpenTK;

namespace ZalmeVan.Geometry
{
    /// <summary>An axis-aligned rectangle; Top is its smaller Y, as in System.Drawing.</summary>
    [Serializable]
    public class Rect2D
    {
        public Rect2D(Vector2d min, Vector2d max)
        {
            Min = min;
            Max = max;
        }

        public Vector2d Min { get; }
        public Vector2d Max { get; }

        public Vector2d TopLeft => Min;
        public Vector2d TopRight => new Vector2d(Max.X, Min.Y);
        public Vector2d BottomLeft => new Vector2d(Min.X, Max.Y);
        public Vector2d BottomRight => Max;

        public bool Contains(Vector2d q) => q.X >= Min.X && q.X <= Max.X && q.Y >= Min.Y && q.Y <= Max.Y;

        /// <summary>True when some part of the line lies inside or on the rectangle.</summary>
        public bool IntersectsWith(Line2D line)
        {
            if (Contains(line.Start) || Contains(line.End)) return true;
            Vector2d[] corners = { TopLeft, TopRight, BottomRight, BottomLeft };
            for (int i = 0; i < 4; i++)
            {
                if (line.Intersect(new Line2D(corners[i], corners[(i + 1) % 4]))) return true;
            }
            return false;
        }
    }
}
