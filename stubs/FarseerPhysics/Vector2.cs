// Stands in for XNA's Vector2, as the FarseerPhysics stand-in beside it takes it.
namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        internal nkast.Aether.Physics2D.Common.Vector2 ToAether() => new nkast.Aether.Physics2D.Common.Vector2(X, Y);

        internal static Vector2 From(nkast.Aether.Physics2D.Common.Vector2 v) => new Vector2(v.X, v.Y);
    }
}
