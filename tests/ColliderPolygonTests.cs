/*
 * Tests ColliderPolygon in a Farseer world with zero gravity. Two overlapping footprints are
 * stepped until they part, and UpdateFixture must give a body a new shape and position that then
 * collides with a neighbour. The private fields _body and fixture are read by reflection through
 * Field, so renaming them breaks these tests. UpdatePos is called after stepping, and the checks
 * then find the collider's centre and rotation equal to the body's.
 */
using System;
using System.Reflection;
using FarseerPhysics.Dynamics;
using OpenTK;
using Xunit;
using ZalmeVan.Geometry;
using ZalmeVan.Optimization;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace ZalmeVan.Tests
{
    public class ColliderPolygonTests
    {
        static Poly2D Square(double x, double y, double half) => Box(x, y, half, half);

        /// <summary>
        /// Corners run counter-clockwise from the lower left, so edge 0→1 points along +x at
        /// rotation 0.
        /// </summary>
        static Poly2D Box(double x, double y, double halfX, double halfY) => new Poly2D(new[]
        {
            new Vector2d(x - halfX, y - halfY), new Vector2d(x + halfX, y - halfY), new Vector2d(x + halfX, y + halfY), new Vector2d(x - halfX, y + halfY)
        });

        static T Field<T>(ColliderPolygon collider, string name) =>
            (T)typeof(ColliderPolygon).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(collider);

        [Fact]
        public void OverlappingFootprintsMoveApart()
        {
            var world = new World(new Vector2(0, 0));
            var first = new ColliderPolygon(world, Box(0, 0, 2, 1));
            var second = new ColliderPolygon(world, Square(1.8, 0.2, 1));

            // 120 steps of 1/60 simulate two seconds.
            for (int i = 0; i < 120; i++)
                world.Step(1 / 60f);
            first.UpdatePos();
            second.UpdatePos();

            // Each body holds its whole footprint, so the 4 × 2 and the 2 × 2 part until they no longer overlap.
            Assert.Equal(-0.40, first.Center.X, 2);
            Assert.Equal(2.61, second.Center.X, 2);
            foreach (var collider in new[] { first, second })
            {
                Body body = Field<Body>(collider, "_body");
                Assert.Equal(body.Position.X, collider.Center.X, 3);
                Assert.Equal(body.Position.Y, collider.Center.Y, 3);
                Assert.Equal(body.Rotation, collider.Rotation);
                Assert.Equal(collider == first ? 8 : 4, collider.Area, 3);
                // The first edge's direction equals (cos, sin) of the body's rotation, so the
                // stored points turn with the body.
                Vector2d edge = collider.PointsFirstLoop[1] - collider.PointsFirstLoop[0];
                Assert.Equal(Math.Cos(collider.Rotation), edge.X / edge.Length, 3);
                Assert.Equal(Math.Sin(collider.Rotation), edge.Y / edge.Length, 3);
            }
        }

        [Fact]
        public void UpdateFixtureGivesTheBodyTheNewShape()
        {
            var world = new World(new Vector2(0, 0));
            var collider = new ColliderPolygon(world, Square(0, 0, 1));
            // The old fixture is kept to show that UpdateFixture replaces the object rather than
            // changing it.
            Fixture old = Field<Fixture>(collider, "fixture");

            var bigger = Square(5, 5, 2);
            collider.UpdateFixture(world, bigger);

            Body body = Field<Body>(collider, "_body");
            Assert.NotSame(old, Field<Fixture>(collider, "fixture"));
            Assert.Equal(5, body.Position.X, 3);
            Assert.Equal(5, body.Position.Y, 3);
            Assert.Equal(0, body.Rotation);
            Assert.Equal(16, collider.Area, 3);
            Assert.Equal(bigger.Points, collider.Points);

            // The 2 × 2 square at 7.5 overlaps the new 4 × 4 square, whose right side is at 7, by
            // 0.5; their centres must be 3 apart before they stop touching.
            var neighbour = new ColliderPolygon(world, Square(7.5, 5, 1));
            for (int i = 0; i < 30; i++)
                world.Step(1 / 60f);
            collider.UpdatePos();
            neighbour.UpdatePos();
            // More than 2.6 apart after half a second shows the new fixture takes part in
            // collisions.
            Assert.True(neighbour.Center.X - collider.Center.X > 2.6);
        }
    }
}
