/*
 * Ties a polygon shape to a dynamic Farseer body and keeps the two in step. The constructor puts
 * the body at the polygon's center. It ear-clips the outline into convex pieces and unions them
 * back into one vertex list for the body's single fixture. UpdatePos copies the body's rotation
 * change and position onto Poly. It then builds a body-local copy of the outline, stretched or
 * squeezed by how far the body moved, and swaps the fixture for it. Finally it writes that copy
 * back as Poly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ZalmeVan.Geometry;
using FarseerPhysics;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Common;
using FarseerPhysics.Common.PolygonManipulation;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using ZalmeVan.VisualObjects;

namespace ZalmeVan.UrbanPattern
{
    public class ColliderPoly : GPolygon
    {
        Body _body;
        Fixture fixture;
        /// <summary>
        /// Body rotation last applied to Poly, so UpdatePos rotates Poly only by the change since
        /// the previous call.
        /// </summary>
        float _rotation;

        System.Random rnd = new System.Random();

        public ColliderPoly(World world, Poly2D basicShape)
            : base(basicShape)
        {
            Vector2 pos = new Vector2(Convert.ToSingle(basicShape.Center.X), Convert.ToSingle(basicShape.Center.Y));
            _body = new Body(world, pos);
            _body.BodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
            _body.SleepingAllowed = true;
            _body.IgnoreCCD = true;

            // Add Polygon
            Poly2D p = basicShape.Clone();
            // The shape is moved to the origin so the fixture vertices are local to the body,
            // which already sits at the polygon's center.
            p.Position = new Vector2D(0, 0);

            Vertices vertices = new Vertices();
            foreach (var pt in p.PointsFirstLoop)
                vertices.Add(new Vector2(Convert.ToSingle(pt.X), Convert.ToSingle(pt.Y)));

            // Splits the outline into convex pieces with a 0.001 tolerance; the loop below expects
            // at least one piece.
            List<Vertices> polys = Triangulate.ConvexPartition(vertices, TriangulationAlgorithm.Earclip, true, 1f / 1000f);

            // Make union from Convex
            PolyClipError error;
            Vertices ver = polys[0];
            for (int i = 1; i < polys.Count; i++)
                ver = YuPengClipper.Union(ver, polys[i], out error)[0];

            float scale = 1.0f;

            // Create fixture
            PolygonShape shape = new PolygonShape(ver, scale);
            fixture = _body.CreateFixture(shape);

            // config phisic
            _body.Friction = 0f;
            _body.AngularDamping = 0.01f;
            _body.LinearDamping = 0.01f;

        }

        public void UpdatePos()
        {
            float rot = _body.Rotation - _rotation;

            Poly.Rotate(rot);

            _rotation = _body.Rotation;

            float r = 1;
            // With r = 1, a equals l, so Poly moves exactly onto the body position; l is kept as
            // this step's displacement for the deformation below.
            Vector2D l = new Vector2D(_body.Position.X, _body.Position.Y) - Poly.Position;
            Vector2D a = l * r;

            Poly.Position = Poly.Position + a;

            _body.Position = new Vector2(Convert.ToSingle(Poly.Position.X), Convert.ToSingle(Poly.Position.Y));

            Poly2D newPoly = this.Poly.Clone();
            newPoly.Position = new Vector2D(0, 0);
            // Undoing the rotation gives the outline in the body's own frame, matching the fixture
            // vertices; oldPoly keeps this undeformed copy as a fallback.
            newPoly.Rotate(-_rotation);
            Poly2D oldPoly = newPoly.Clone();
            double area = GeoAlgorithms2D.Area((from p in newPoly.PointsFirstLoop select p).ToList());
            // eltolasok a saroktol
            Vector2D change = l.Rotate(-_rotation, GeoAlgorithms2D.Centroid((from p in newPoly.PointsFirstLoop select p).ToList()));
            Vector2D center = newPoly.Center;
            double max_x = 0, max_y = 0;
            double min_distance = 0.2;
            // Collects the largest absolute offset of any vertex from the center on each axis,
            // i.e. the half-extents.
            foreach (var vector in newPoly.PointsFirstLoop)
            {
                Vector2D temp = vector - center;
                if (Math.Abs(temp.X) > max_x) max_x = Math.Abs(temp.X);
                if (Math.Abs(temp.Y) > max_y) max_y = Math.Abs(temp.Y);
            }
            double max_distance = 0.2;

            // Picks the axis to deform by the larger displacement component, e.g. change (0.1,
            // 0.3) takes this branch.
            if (change.Y > change.X)
            {
                for (int i = 0; i < newPoly.PointsFirstLoop.Length; i++)
                {
                    Vector2D temp = newPoly.PointsFirstLoop[i];
                    Vector2D point = temp - center;
                    // Each vertex's share of the half-extent per axis: 0 at the center, 1 for the
                    // farthest vertex.
                    Vector2D multiplier = new Vector2D(Math.Abs(point.X / max_x), Math.Abs(point.Y / max_y));
                    Vector2D sign = new Vector2D(Math.Sign(point.X), Math.Sign(point.Y));
                    // Flipping only the Y sign moves X away from the center and Y toward it for a
                    // positive change.
                    Vector2D move = new Vector2D(sign.X, sign.Y * -1);
                    double dist = max_distance * change.X * max_x * 2;
                    // dist does not depend on the vertex, so either every vertex is moved or the
                    // copy is reset. Example: max_x 2 and change.X 1 give 0.8 > 0.2, so the
                    // vertices move.
                    if (min_distance < dist)
                    {
                        double a2 = area / (max_y * 2 + max_distance * change.Y * 2); // a-c*m = (c*(M+2m)+a) / (M+2m) - c = (c*M+2c*m+a) / (M+2m) - cM+2cm/(M+2m) = (c*M+2c*m+a-cM-2cm) / (M+2m) = a / (M+2m)
                        double min_x = -1 * a2 - max_x * 2;
                        newPoly.PointsFirstLoop[i].X += change.Y * multiplier.X * move.X * max_distance + min_x * multiplier.X * move.X;
                        newPoly.PointsFirstLoop[i].Y += change.Y * multiplier.Y * move.Y * max_distance;
                    }
                    else
                    {
                        newPoly = oldPoly.Clone();
                    }
                }
            }
            else
            {
                // Mirror of the branch above with the roles of X and Y swapped.
                for (int i = 0; i < newPoly.PointsFirstLoop.Length; i++)
                {
                    Vector2D temp = newPoly.PointsFirstLoop[i];
                    Vector2D point = temp - center;
                    Vector2D multiplier = new Vector2D(Math.Abs(point.X / max_x), Math.Abs(point.Y / max_y));
                    Vector2D sign = new Vector2D(Math.Sign(point.X), Math.Sign(point.Y));
                    Vector2D move = new Vector2D(sign.X * -1, sign.Y);
                    double dist = max_distance * change.Y * max_y * 2;
                    if (min_distance < dist)
                    {
                        double a2 = area / (max_x * 2 + max_distance * change.X * 2); // a-c*m = (c*(M+2m)+a) / (M+2m) - c = (c*M+2c*m+a) / (M+2m) - cM+2cm/(M+2m) = (c*M+2c*m+a-cM-2cm) / (M+2m) = a / (M+2m)
                        double min_y = -1 * a2 - max_y * 2;
                        newPoly.PointsFirstLoop[i].X += change.X * multiplier.X * move.X * max_distance;
                        newPoly.PointsFirstLoop[i].Y += change.X * multiplier.Y * move.Y * max_distance + min_y * multiplier.Y * move.Y;
                    }
                    else
                    {
                        newPoly = oldPoly.Clone();
                    }
                }
            }

            // Update fixture
            FarseerPhysics.Common.Vertices newVertices = new FarseerPhysics.Common.Vertices();
            foreach (var vector in newPoly.PointsFirstLoop)
            {
                newVertices.Add(new Vector2(Convert.ToSingle(vector.X), Convert.ToSingle(vector.Y)));
            }
            float scale = 1.0f;
            FarseerPhysics.Collision.Shapes.PolygonShape newShape = new PolygonShape(newVertices, scale);
            // The old fixture is destroyed before the new one is created, so the body carries one
            // fixture and the field always names the current one.
            _body.DestroyFixture(fixture);
            fixture = _body.CreateFixture(newShape);

            oldPoly = newPoly.Clone();
            // Restores the deformed local outline to the world pose at Poly's current center and
            // rotation before it replaces Poly.
            oldPoly.Position = this.Poly.Center; // eltolja vissza
            oldPoly.Rotate(_rotation); // visszaforgat
            Poly = oldPoly;
        }
    }
}
