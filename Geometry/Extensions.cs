using System.Collections.Generic;
using System.Linq;
using OpenTK;
using QuickGraph;
using Tektosyne.Geometry;

namespace ZalmeVan.Geometry
{
    /// <summary>Conversions between the point types, and small vector and graph helpers.</summary>
    public static class Extensions
    {
        public static Vector2d ToVector2D(this PointD p) => new Vector2d(p.X, p.Y);

        public static PointD ToPointD(this Vector2d v) => new PointD(v.X, v.Y);

        public static PointD MultiplyD(this PointD p, double factor) => new PointD(p.X * factor, p.Y * factor);

        public static double Distance(this Vector2d a, Vector2d b) => (a - b).Length;

        /// <summary>This point moved by distance towards target.</summary>
        public static Vector2d Move(this Vector2d from, Vector2d target, double distance)
        {
            Vector2d direction = target - from;
            return direction.LengthSquared == 0 ? from : from + direction.Normalized() * distance;
        }

        /// <summary>The vertices joined to vertex by an edge.</summary>
        public static List<Vector2d> GetNeighbors(this UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, Vector2d vertex)
        {
            if (!graph.ContainsVertex(vertex))
                return new List<Vector2d>();
            return graph.AdjacentEdges(vertex).Select(e => e.Source == vertex ? e.Target : e.Source).ToList();
        }
    }
}
