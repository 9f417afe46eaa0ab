// Stands in for the FarseerPhysics library, which is not served here: the members ColliderPolygon
// calls, handing the work on to Aether.Physics2D.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Aether = nkast.Aether.Physics2D;

namespace FarseerPhysics.Common
{
    /// <summary>A polygon's points.</summary>
    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        internal Vertices(IEnumerable<Vector2> points) : base(points)
        {
        }

        internal Aether.Common.Vertices ToAether() => new Aether.Common.Vertices(this.Select(v => v.ToAether()));

        internal static Vertices From(Aether.Common.Vertices vertices) => new Vertices(vertices.Select(Vector2.From));
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public class PolygonShape
    {
        internal readonly Aether.Collision.Shapes.PolygonShape shape;

        public PolygonShape(Common.Vertices vertices, float density)
        {
            shape = new Aether.Collision.Shapes.PolygonShape(vertices.ToAether(), density);
        }
    }
}

namespace FarseerPhysics.Common.Decomposition
{
    public enum TriangulationAlgorithm
    {
        Earclip,
        Bayazit,
        Flipcode,
        Seidel,
        SeidelTrapezoids,
        Delauny
    }

    public static class Triangulate
    {
        /// <summary>Splits the polygon into convex parts.</summary>
        public static List<Vertices> ConvexPartition(Vertices vertices, TriangulationAlgorithm algorithm, bool discardAndFixInvalid = true, float tolerance = 0.001f)
        {
            var aetherAlgorithm = (Aether.Common.Decomposition.TriangulationAlgorithm)System.Enum.Parse(typeof(Aether.Common.Decomposition.TriangulationAlgorithm), algorithm.ToString());
            return Aether.Common.Decomposition.Triangulate.ConvexPartition(vertices.ToAether(), aetherAlgorithm, discardAndFixInvalid, tolerance, false)
                .Select(Vertices.From).ToList();
        }
    }
}

namespace FarseerPhysics.Common.PolygonManipulation
{
    public enum PolyClipError
    {
        None,
        DegeneratedOutput,
        NonSimpleInput,
        BrokenResult
    }

    public static class YuPengClipper
    {
        /// <summary>The union of the two polygons.</summary>
        public static List<Vertices> Union(Vertices polygon1, Vertices polygon2, out PolyClipError error)
        {
            Aether.Common.PolygonManipulation.PolyClipError aetherError;
            List<Vertices> result = Aether.Common.PolygonManipulation.YuPengClipper.Union(polygon1.ToAether(), polygon2.ToAether(), out aetherError)
                .Select(Vertices.From).ToList();
            error = (PolyClipError)System.Enum.Parse(typeof(PolyClipError), aetherError.ToString());
            return result;
        }
    }
}
