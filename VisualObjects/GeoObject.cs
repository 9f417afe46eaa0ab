using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using ZalmeVan.Geometry;

namespace ZalmeVan.VisualObjects
{
    /// <summary>The box around some points; valid once it holds one.</summary>
    public class BoundingBox
    {
        private Vector3D min, max;

        public void Add(double x, double y, double z)
        {
            if (min == null)
            {
                min = new Vector3D(x, y, z);
                max = new Vector3D(x, y, z);
                return;
            }
            min = new Vector3D(Math.Min(min.X, x), Math.Min(min.Y, y), Math.Min(min.Z, z));
            max = new Vector3D(Math.Max(max.X, x), Math.Max(max.Y, y), Math.Max(max.Z, z));
        }

        public bool IsValid() => min != null;

        public Vector3D GetMin() => min ?? new Vector3D();

        public Vector3D GetMax() => max ?? new Vector3D();
    }

    /// <summary>An object that the GL view draws and hands mouse events on to.</summary>
    public abstract class GeoObject
    {
        public abstract void Draw();

        /// <summary>Widens the box to hold this object.</summary>
        public abstract void GetBoundingBox(BoundingBox box);

        /// <summary>A press at the point of the XY plane; true when this object takes it.</summary>
        public virtual bool MouseDown(MouseEventArgs e, Vector2d point) => false;

        public virtual void MouseMove(MouseEventArgs e, Vector2d point)
        {
        }

        public virtual void MouseUp(MouseEventArgs e, Vector2d point)
        {
        }
    }

    /// <summary>A polygon on the XY plane, filled and outlined.</summary>
    public class GPolygon : GeoObject
    {
        private static readonly Color4 Fill = new Color4(0.35f, 0.55f, 0.85f, 1f);
        private static readonly Color4 Outline = Color4.Black;

        public GPolygon(Poly2D poly)
        {
            Poly = poly;
        }

        public Poly2D Poly { get; set; }

        public override void Draw()
        {
            CGeom3d.Triangle[] triangles = null;
            Tess.COpenGLTesselator.Tesselate(Poly.Points.Select(loop => loop.Select(p => new CGeom3d.Vec_3d(p.X, p.Y, 0)).ToArray()).ToArray(), ref triangles);
            GL.Color4(Fill);
            GL.Begin(PrimitiveType.Triangles);
            foreach (CGeom3d.Triangle t in triangles)
                foreach (CGeom3d.Vec_3d p in new[] { t.m_pP1, t.m_pP2, t.m_pP3 })
                    GL.Vertex3(p.x, p.y, 0.0);
            GL.End();
            GL.Color4(Outline);
            foreach (Vector2d[] loop in Poly.Points)
            {
                GL.Begin(PrimitiveType.LineLoop);
                foreach (Vector2d p in loop)
                    GL.Vertex3(p.X, p.Y, 0.0);
                GL.End();
            }
        }

        public override void GetBoundingBox(BoundingBox box)
        {
            foreach (Vector2d p in Poly.PointsFirstLoop)
                box.Add(p.X, p.Y, 0);
        }

        /// <summary>Takes a press inside the polygon.</summary>
        public override bool MouseDown(MouseEventArgs e, Vector2d point) => Poly.ContainsPoint(point);
    }

    /// <summary>The objects that are drawn.</summary>
    public class ObjectsDrawList : List<GeoObject>
    {
        public void MouseUp(MouseEventArgs e, Vector2d point)
        {
            foreach (GeoObject o in this)
                o.MouseUp(e, point);
        }
    }

    /// <summary>The objects that take mouse presses: the ones a press hits follow the mouse until it is released.</summary>
    public class ObjectsInteractList : List<GeoObject>
    {
        private List<GeoObject> found = new List<GeoObject>();
        private Vector2d lastPoint;

        public void MouseDown(MouseEventArgs e, Vector2d point)
        {
            lastPoint = point;
            found = this.Where(o => o.MouseDown(e, point)).ToList();
        }

        public void MouseMove(MouseEventArgs e, Vector2d point)
        {
            lastPoint = point;
            foreach (GeoObject o in found)
                o.MouseMove(e, point);
        }

        public void MouseUp(MouseEventArgs e)
        {
            foreach (GeoObject o in found)
                o.MouseUp(e, lastPoint);
        }

        /// <summary>True when the last press hit an object.</summary>
        public bool FoundInteractObj() => found.Count > 0;
    }

    /// <summary>All the objects of a GL view.</summary>
    public class ObjectsAllList
    {
        public ObjectsDrawList ObjectsToDraw { get; } = new ObjectsDrawList();
        public ObjectsInteractList ObjectsToInteract { get; } = new ObjectsInteractList();

        public void Draw()
        {
            foreach (GeoObject o in ObjectsToDraw)
                o.Draw();
            foreach (GeoObject o in ObjectsToInteract)
                o.Draw();
        }
    }
}
