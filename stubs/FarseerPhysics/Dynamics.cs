// Stands in for the FarseerPhysics library, which is not served here: the members ColliderPolygon
// calls, handing the physics on to Aether.Physics2D.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Aether = nkast.Aether.Physics2D;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic
    }

    public class World
    {
        internal readonly Aether.Dynamics.World world;

        public World(Vector2 gravity)
        {
            world = new Aether.Dynamics.World(gravity.ToAether());
        }

        /// <summary>Advances the simulation by dt seconds.</summary>
        public void Step(float dt)
        {
            world.Step(dt);
        }
    }

    public class Fixture
    {
        internal readonly Aether.Dynamics.Fixture fixture;

        internal Fixture(Aether.Dynamics.Fixture fixture)
        {
            this.fixture = fixture;
        }
    }

    public class Body
    {
        private readonly Aether.Dynamics.Body body;
        private readonly List<Fixture> fixtures = new List<Fixture>();
        private float friction = 0.2f;

        public Body(World world, Vector2? position = null, float rotation = 0, object userdata = null)
        {
            body = world.world.CreateBody((position ?? new Vector2(0, 0)).ToAether(), rotation, Aether.Dynamics.BodyType.Static);
            body.Tag = userdata;
        }

        public BodyType BodyType
        {
            get { return (BodyType)System.Enum.Parse(typeof(BodyType), body.BodyType.ToString()); }
            set { body.BodyType = (Aether.Dynamics.BodyType)System.Enum.Parse(typeof(Aether.Dynamics.BodyType), value.ToString()); }
        }

        public Vector2 Position
        {
            get { return Vector2.From(body.Position); }
            set { body.Position = value.ToAether(); }
        }

        public float Rotation
        {
            get { return body.Rotation; }
            set { body.Rotation = value; }
        }

        public bool SleepingAllowed
        {
            get { return body.SleepingAllowed; }
            set { body.SleepingAllowed = value; }
        }

        public bool IgnoreCCD
        {
            get { return body.IgnoreCCD; }
            set { body.IgnoreCCD = value; }
        }

        /// <summary>The friction of all the body's fixtures.</summary>
        public float Friction
        {
            get { return friction; }
            set
            {
                friction = value;
                foreach (Fixture fixture in fixtures)
                    fixture.fixture.Friction = value;
            }
        }

        public float AngularDamping
        {
            get { return body.AngularDamping; }
            set { body.AngularDamping = value; }
        }

        public float LinearDamping
        {
            get { return body.LinearDamping; }
            set { body.LinearDamping = value; }
        }

        public Fixture CreateFixture(Collision.Shapes.PolygonShape shape)
        {
            var fixture = new Fixture(body.CreateFixture(shape.shape));
            // A fixture made after Friction is set takes the body's friction in this stub, unlike
            // Farseer, where a new fixture starts at 0.2 and only fixtures that already exist take
            // the value that is set.
            fixture.fixture.Friction = friction;
            fixtures.Add(fixture);
            return fixture;
        }

        public void DestroyFixture(Fixture fixture)
        {
            body.Remove(fixture.fixture);
            fixtures.Remove(fixture);
        }
    }
}
