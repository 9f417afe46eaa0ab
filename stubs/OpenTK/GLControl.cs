// Stands in for the OpenTK.GLControl package, which is not served here: a WinForms control that
// creates an OpenGL context on its own X11 window (Mono's WinForms under X11).
using System;
using System.Reflection;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK
{
    public class GLControl : UserControl
    {
        readonly GraphicsMode mode;
        IGraphicsContext context;
        IWindowInfo window;

        public GLControl(GraphicsMode mode)
        {
            this.mode = mode;
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Type x11 = Type.GetType("System.Windows.Forms.XplatUIX11, System.Windows.Forms");
            const BindingFlags any = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            window = Utilities.CreateX11WindowInfo((IntPtr)x11.GetField("DisplayHandle", any).GetValue(null),
                (int)x11.GetField("ScreenNo", any).GetValue(null), Handle, (IntPtr)x11.GetField("RootWindow", any).GetValue(null), IntPtr.Zero);
            context = new GraphicsContext(mode, window);
            context.MakeCurrent(window);
            context.LoadAll();
        }

        public void MakeCurrent() { context.MakeCurrent(window); }

        public void SwapBuffers() { context.SwapBuffers(); }
    }
}
