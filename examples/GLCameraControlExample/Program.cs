/*
 * Builds a window with a GLCameraControl that fills it, adds three polygons, fits the view to them
 * once the control loads, and binds F2 to CameraChange.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using ZalmeVan.CustomGLControl;
using ZalmeVan.Geometry;
using ZalmeVan.VisualObjects;

namespace GLCameraControlExample
{
    /// <summary>A window showing a few polygons in a GLCameraControl: right-drag pans, the wheel zooms, F2 switches to 3D.</summary>
    static class Program
    {
        /// <summary>
        /// WinForms needs its UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var form = new Form { Text = "GLCameraControl", ClientSize = new Size(640, 480) };
            var view = new GLCameraControl { Dock = DockStyle.Fill };
            form.Controls.Add(view);

            // The polygons go to ObjectsToDraw, not ObjectsToInteract, so ObjectsInteractList
            // never tests a press against them. The points of each polygon run counterclockwise.
            view.AllObjectsList.ObjectsToDraw.Add(Polygon(new Vector2d(0, 0), new Vector2d(40, 0), new Vector2d(40, 25), new Vector2d(0, 25)));
            view.AllObjectsList.ObjectsToDraw.Add(Polygon(new Vector2d(50, 0), new Vector2d(80, 10), new Vector2d(70, 40), new Vector2d(55, 30)));
            view.AllObjectsList.ObjectsToDraw.Add(Polygon(new Vector2d(10, 35), new Vector2d(45, 35), new Vector2d(45, 60), new Vector2d(30, 45), new Vector2d(10, 60)));

            // ZoomAll runs on Load, after the polygons above are in the list.
            view.Load += (s, e) => view.ZoomAll();
            view.KeyDown += (s, e) => { if (e.KeyCode == Keys.F2) view.CameraChange(); };
            Application.Run(form);
        }

        /// <summary>
        /// The params array becomes the single loop of the Poly2D, which GPolygon.Draw tessellates,
        /// fills and outlines.
        /// </summary>
        static GPolygon Polygon(params Vector2d[] points) => new GPolygon(new Poly2D(points));
    }
}
