/*
 * Tests GLCameraControl in a real window. Show hosts a View in a 200 × 200 form at a chosen screen
 * position, waits until the control has loaded and runs one test against it. Row reads back
 * rendered pixels to check the background, raster and drawn objects. Further tests cover camera
 * switching, ZoomAll, panning and zooming with the mouse, and left-button events reaching
 * interactive objects. View exposes the protected mouse handlers so events can be fed in directly,
 * and the drag tests move the screen cursor to match each event.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using Xunit;
using ZalmeVan.CustomGLControl;
using ZalmeVan.Geometry;
using ZalmeVan.VisualObjects;

namespace ZalmeVan.Tests
{
    public class GLViewTests
    {
        class View : GLCameraControl
        {
            public void Down(MouseButtons button, int x, int y) => OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
            public void Move(MouseButtons button, int x, int y) => OnMouseMove(new MouseEventArgs(button, 0, x, y, 0));
            public void Up(MouseButtons button, int x, int y) => OnMouseUp(new MouseEventArgs(button, 1, x, y, 0));
            public void Wheel(int delta) => OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 100, 100, delta));
        }

        static void Show(Action<View> test, int x = 0, int y = 0)
        {
            using (var form = new Form { ClientSize = new Size(200, 200), StartPosition = FormStartPosition.Manual, Location = new Point(x, y) })
            {
                var view = new View { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                form.Show();
                // DoEvents processes the pending show and load messages before Loaded is checked.
                Application.DoEvents();
                Assert.True(view.Loaded);
                view.Refresh();
                // The form and the view in it are disposed when the test returns or throws.
                test(view);
            }
        }

        static GPolygon Square(double x0, double y0, double size) => new GPolygon(new Poly2D(new[]
        {
            new Vector2d(x0, y0), new Vector2d(x0 + size, y0), new Vector2d(x0 + size, y0 + size), new Vector2d(x0, y0 + size)
        }));

        static Color[] Row(View view, int y)
        {
            // Without swapping, the frame that Refresh has just drawn stays in the back buffer,
            // which is read below.
            view.SwapBuffersActivated = false;
            view.Refresh();
            view.MakeCurrent();
            int width = view.ClientSize.Width;
            var pixels = new byte[width * 4];
            GL.ReadBuffer(ReadBufferMode.Back);
            // OpenGL counts rows from the bottom of the view; each pixel takes four bytes, and
            // alpha is ignored.
            GL.ReadPixels(0, y, width, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
            return Enumerable.Range(0, width).Select(i => Color.FromArgb(pixels[4 * i], pixels[4 * i + 1], pixels[4 * i + 2])).ToArray();
        }

        [Fact]
        public void PaintsBackgroundRasterAndObjects()
        {
            Show(view =>
            {
                view.BackgroundColor = Color.FromArgb(40, 50, 60);
                view.RasterColor = Color.FromArgb(250, 250, 0);
                Color[] row = Row(view, 55);
                // Row 55 crosses both the background and a raster line.
                Assert.Contains(Color.FromArgb(40, 50, 60), row);
                Assert.Contains(Color.FromArgb(250, 250, 0), row);

                view.ShowRaster = false;
                Assert.All(Row(view, 55), c => Assert.Equal(Color.FromArgb(40, 50, 60), c));

                view.AllObjectsList.ObjectsToDraw.Add(Square(-10, -10, 20));
                // The 20 × 20 square around the origin covers the view's centre pixel.
                Assert.NotEqual(Color.FromArgb(40, 50, 60), Row(view, 100)[100]);

                Assert.Same(view.Camera_2D, view.Camera);
                view.CameraChange();
                Assert.Same(view.Camera_3D, view.Camera);
                // Switching cameras keeps the background colour.
                Assert.Equal(Color.FromArgb(40, 50, 60), view.BackgroundColor);
                view.CameraChange();
                Assert.Same(view.Camera_2D, view.Camera);
            });
        }

        [Fact]
        public void AGrownViewDrawsCentred()
        {
            Show(view =>
            {
                view.BackgroundColor = Color.FromArgb(40, 50, 60);
                view.ShowRaster = false;
                view.AllObjectsList.ObjectsToDraw.Add(Square(-10, -10, 20));
                // After the form grows to 400 × 300, the origin must still be drawn at the new
                // centre pixel (200, 150).
                view.FindForm().ClientSize = new Size(400, 300);
                Application.DoEvents();
                Assert.Equal(new Size(400, 300), view.ClientSize);
                Assert.NotEqual(Color.FromArgb(40, 50, 60), Row(view, 150)[200]);
            });
        }

        [Fact]
        public void ZoomAllCentresTheObjects()
        {
            Show(view =>
            {
                view.AllObjectsList.ObjectsToDraw.Add(Square(100, 200, 40));
                view.AllObjectsList.ObjectsToDraw.Add(Square(160, 200, 20));
                view.ZoomAll();
                // The squares span x 100 to 180 and y 200 to 240; the camera's X and Y are the
                // negated centre (140, 220).
                Assert.Equal(-140, view.Camera.Position.X, 6);
                Assert.Equal(-220, view.Camera.Position.Y, 6);
                Assert.Equal(40, view.Camera.Position.Z, 6);
            });
        }

        [Fact]
        public void RightDragPansAndWheelZooms()
        {
            Show(view =>
            {
                double z = view.Camera.Position.Z;
                view.Wheel(120);
                // A positive wheel delta moves the camera closer.
                Assert.True(view.Camera.Position.Z < z);

                Cursor.Position = new Point(50, 50);
                view.Down(MouseButtons.Right, 50, 50);
                Cursor.Position = new Point(70, 50);
                view.Move(MouseButtons.Right, 70, 50);
                view.Up(MouseButtons.Right, 70, 50);
                // Dragging 20 pixels right raises the camera's X and leaves its Y.
                Assert.True(view.Camera.Position.X > 0);
                Assert.Equal(0, view.Camera.Position.Y, 6);

                // The 3D camera has not drawn yet, so no point of the plane lies under the cursor.
                view.CameraChange();
                view.Down(MouseButtons.Right, 70, 50);
                Cursor.Position = new Point(90, 60);
                view.Move(MouseButtons.Right, 90, 60);
                Assert.Equal(0, view.Camera.Position.X, 6);
            });
        }

        [Fact]
        public void ThreeDimensionalDragKeepsTheGrabbedPointUnderTheCursor()
        {
            Show(view =>
            {
                view.CameraChange();
                // Unlike the previous test, the 3D camera draws once before the point under (50,
                // 50) is taken.
                view.Refresh();
                var grabbed = view.Camera.GetPointXYPtn(50, 50);
                // The form sits at (300, 200), so client points go through PointToScreen to place
                // the cursor.
                Cursor.Position = view.PointToScreen(new Point(50, 50));
                view.Down(MouseButtons.Right, 50, 50);
                Cursor.Position = view.PointToScreen(new Point(70, 50));
                view.Move(MouseButtons.Right, 70, 50);
                view.Up(MouseButtons.Right, 70, 50);
                view.Refresh();
                var under = view.Camera.GetPointXYPtn(70, 50);
                // The grabbed plane point stays under the cursor to three places.
                Assert.Equal(grabbed.X, under.X, 3);
                Assert.Equal(grabbed.Y, under.Y, 3);
            }, 300, 200);
        }

        class Dragged : GPolygon
        {
            public Vector2d? Moved;
            public Dragged(Poly2D poly) : base(poly) { }
            /// <summary>
            /// Records the point each mouse move hands to the object.
            /// </summary>
            public override void MouseMove(MouseEventArgs e, Vector2d point) => Moved = point;
        }

        [Fact]
        public void LeftClickReachesTheInteractObjects()
        {
            Show(view =>
            {
                var square = new Dragged(Square(-10, -10, 20).Poly);
                view.AllObjectsList.ObjectsToInteract.Add(square);
                view.MouseMode = "Draw";
                view.Down(MouseButtons.Left, 100, 100);
                view.Move(MouseButtons.Left, 110, 100);
                // The move over the square at the view's centre reaches its MouseMove.
                Assert.NotNull(square.Moved);
                view.Up(MouseButtons.Left, 110, 100);
                Assert.True(view.AllObjectsList.ObjectsToInteract.FoundInteractObj());

                view.Down(MouseButtons.Left, 10, 10);
                // (10, 10) lies outside the square, so no interact object is found.
                Assert.False(view.AllObjectsList.ObjectsToInteract.FoundInteractObj());
            });
        }
    }
}
