// Stand-in for Farseer Physics: only the members the game calls, handing the physics to
// Aether.Physics2D (nkast.Aether.Physics2D), with XNA's vectors on the outside.
using System;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using A = nkast.Aether.Physics2D;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType { Static, Kinematic, Dynamic }

    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class World
    {
        internal readonly A.Dynamics.World world;

        public World(Vector2 gravity) => world = new A.Dynamics.World(Vectors.ToAether(gravity));

        public void Step(float dt) => world.Step(dt);
    }

    public class Body : IDisposable
    {
        internal readonly A.Dynamics.Body body;

        public Body(World world)
        {
            body = world.world.CreateBody();
            body.Tag = this;
            // This body's fixture first, the other body's second; false cancels the contact.
            body.OnCollision += (own, other, contact) =>
                OnCollision == null || OnCollision((Fixture)own.Tag, (Fixture)other.Tag, new Contact());
        }

        public event OnCollisionEventHandler OnCollision;
        public object UserData { get; set; }

        public float Restitution
        {
            set { foreach (A.Dynamics.Fixture f in body.FixtureList) f.Restitution = value; }
        }

        public float Friction
        {
            set { foreach (A.Dynamics.Fixture f in body.FixtureList) f.Friction = value; }
        }

        public BodyType BodyType
        {
            set => body.BodyType = (A.Dynamics.BodyType)value;
        }

        public bool IsStatic
        {
            set => BodyType = value ? BodyType.Static : BodyType.Dynamic;
        }

        public float Rotation
        {
            get => body.Rotation;
            set => body.Rotation = value;
        }

        public Vector2 Position
        {
            get => Vectors.FromAether(body.Position);
            set => body.Position = Vectors.ToAether(value);
        }

        public bool SleepingAllowed
        {
            set => body.SleepingAllowed = value;
        }

        public Vector2 LinearVelocity => Vectors.FromAether(body.LinearVelocity);

        public Fixture CreateFixture(Shape shape) => new Fixture(body.CreateFixture(shape.shape));

        // Takes the body out of its world; a second call does nothing.
        public void Dispose() => body.World?.Remove(body);
    }

    public class Fixture
    {
        private readonly A.Dynamics.Fixture fixture;

        internal Fixture(A.Dynamics.Fixture fixture)
        {
            this.fixture = fixture;
            fixture.Tag = this;
        }

        public Body Body => (Body)fixture.Body.Tag;
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// This class has no members, and each collision handler gets a new Contact rather than the one
    /// that touched. Farseer's Contact, by contrast, is the live contact, carrying its fixtures and
    /// manifold.
    /// </summary>
    public class Contact
    {
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public class Shape
    {
        internal A.Collision.Shapes.Shape shape;
    }

    public class EdgeShape : Shape
    {
        public EdgeShape(Vector2 start, Vector2 end) => shape = new A.Collision.Shapes.EdgeShape(Vectors.ToAether(start), Vectors.ToAether(end));
    }
}

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateBody(World world) => new Body(world);

        public static Body CreateCircle(World world, float radius, float density)
        {
            Body body = new Body(world);
            body.CreateFixture(new Shape { shape = new A.Collision.Shapes.CircleShape(radius, density) });
            return body;
        }
    }
}

namespace FarseerPhysics
{
    internal static class Vectors
    {
        internal static A.Common.Vector2 ToAether(Vector2 v) => new A.Common.Vector2(v.X, v.Y);

        internal static Vector2 FromAether(A.Common.Vector2 v) => new Vector2(v.X, v.Y);
    }
}
