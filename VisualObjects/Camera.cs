using System;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using ZalmeVan.Geometry;

namespace ZalmeVan.VisualObjects
{
    /// <summary>
    /// A view of the scene: Position moves the scene (x, y) and sets the distance (z: the half
    /// height of the view for an orthographic camera); Gamma turns the scene about z; a perspective
    /// camera also turns it by Beta about z and tilts it by Alpha about x, and opens Zoom degrees.
    /// </summary>
    public class Camera
    {
        private int[] viewport;
        private Matrix4d projection = Matrix4d.Identity;
        private Matrix4d modelview = Matrix4d.Identity;

        public float Alpha { get; set; }
        public float Beta { get; set; }
        public float Gamma { get; set; }
        public float Zoom { get; set; } = 60f;
        public float Znear { get; set; } = 0.1f;
        public float Zfar { get; set; } = 1000f;
        public bool Ortho { get; set; }

        public Vector3D Position { get; } = new Vector3D();

        /// <summary>A copy of the position.</summary>
        public CGeom3d.Vec_3d GetCameraPos => new CGeom3d.Vec_3d(Position.x, Position.y, Position.z);

        public Color4 BackgroundColor { get; set; } = Color4.LightGray;
        public Color4 RasterColor { get; set; } = Color4.White;
        public bool DrawRaster { get; set; } = true;

        public void SetPosition(double x, double y, double z)
        {
            Position.x = x;
            Position.y = y;
            Position.z = z;
        }

        /// <summary>Loads the projection and view matrices for the current viewport.</summary>
        public void SetOpenGLMatrixes()
        {
            viewport = new int[4];
            GL.GetInteger(GetPName.Viewport, viewport);
            double aspect = viewport[3] == 0 ? 1 : viewport[2] / (double)viewport[3];
            projection = Ortho
                ? Matrix4d.CreateOrthographic(2 * Position.z * aspect, 2 * Position.z, Znear, Zfar)
                : Matrix4d.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(Zoom), aspect, Znear, Zfar);
            modelview = Matrix4d.CreateTranslation(Position.x, Position.y, 0) * Matrix4d.CreateRotationZ(Gamma);
            if (!Ortho)
                modelview = modelview * Matrix4d.CreateRotationZ(Beta) * Matrix4d.CreateRotationX(Alpha) * Matrix4d.CreateTranslation(0, 0, -Position.z);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadMatrix(ref projection);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadMatrix(ref modelview);
        }

        /// <summary>The raster on the XY plane around the view and the axes (x red, y green), when DrawRaster is set.</summary>
        public void DrawKoordinatenkreuz()
        {
            if (!DrawRaster)
                return;
            double step = Math.Pow(10, Math.Floor(Math.Log10(Math.Max(Math.Abs(Position.z), 1e-6))));
            double cx = Math.Round(-Position.x / step) * step, cy = Math.Round(-Position.y / step) * step;
            const int lines = 40;
            GL.Begin(PrimitiveType.Lines);
            GL.Color4(RasterColor);
            for (int i = -lines; i <= lines; i++)
            {
                GL.Vertex3(cx + i * step, cy - lines * step, 0);
                GL.Vertex3(cx + i * step, cy + lines * step, 0);
                GL.Vertex3(cx - lines * step, cy + i * step, 0);
                GL.Vertex3(cx + lines * step, cy + i * step, 0);
            }
            GL.Color4(Color4.Red);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(lines * step, 0, 0);
            GL.Color4(Color4.Green);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(0, lines * step, 0);
            GL.End();
        }

        /// <summary>The point of the XY plane under the window point (x, y); null before the first drawing or when the view runs parallel to the plane.</summary>
        public Vector3D GetPointXYPtn(int x, int y)
        {
            if (viewport == null || viewport[2] == 0 || viewport[3] == 0)
                return null;
            Matrix4d inverse = Matrix4d.Invert(modelview * projection);
            double nx = 2.0 * (x - viewport[0]) / viewport[2] - 1, ny = 1 - 2.0 * (y - viewport[1]) / viewport[3];
            Vector4d near = Vector4d.Transform(new Vector4d(nx, ny, -1, 1), inverse);
            Vector4d far = Vector4d.Transform(new Vector4d(nx, ny, 1, 1), inverse);
            Vector3d p0 = near.Xyz / near.W, p1 = far.Xyz / far.W;
            if (Math.Abs(p1.Z - p0.Z) < 1e-12)
                return null;
            double t = -p0.Z / (p1.Z - p0.Z);
            return new Vector3D(p0.X + t * (p1.X - p0.X), p0.Y + t * (p1.Y - p0.Y), 0);
        }

        public Vector3D GetPointXYPtn(Vector3D point)
        {
            return GetPointXYPtn((int)point.X, (int)point.Y);
        }
    }
}
