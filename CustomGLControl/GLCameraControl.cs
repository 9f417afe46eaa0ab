/*
 * A WinForms OpenTK control that renders an object list through one of two cameras: an
 * orthographic 2D camera and a perspective 3D camera, with the Camera field pointing at whichever
 * is active. The Load event sets Loaded, applies the default colours and sets the viewport. Paint,
 * Resize and the mouse handlers do nothing until then. Right-button drags pan, zoom, or rotate the
 * active camera. Left-button events go to the objects in AllObjectsList. MouseDown, MouseMove and
 * MouseUp share _lastMouseLocation and the _panRotate/_move flags, so their order matters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using ZalmeVan.Geometry;
using ZalmeVan.VisualObjects;

namespace ZalmeVan.CustomGLControl
{
    /// <summary>
    /// The initialization fuctions are already done.
    /// For rendering you can use all OpenGL functions.
    /// </summary>
    public class GLCameraControl : GLControl
    {
        /// <summary>
        /// Last cursor position in screen coordinates (from Cursor.Position), not client
        /// coordinates. It stays null until the first MouseDown, and MouseMove ignores movement
        /// until then. The right-drag branch of MouseMove overwrites it after each step, so every
        /// drag step is measured from the previous one.
        /// </summary>
        private Vector3D _lastMouseLocation;
        /// <summary>
        /// Becomes true only in the Load handler. Paint, Resize and all mouse handlers return early
        /// while it is false, because the GL context and viewport are not ready before that.
        /// </summary>
        public bool Loaded { get; protected set; }
        /// <summary>
        /// Set by a right-button press in "ScreenMove" mode when the 3D camera is active. MouseUp
        /// consumes it so the release does not reach the interactive objects.
        /// </summary>
        bool _panRotate;
        /// <summary>
        /// Set by a right-button press in "ScreenMove" mode when the 2D camera is active. MouseUp
        /// consumes it in the same way as _panRotate.
        /// </summary>
        bool _move;

        // Camera
        public Camera Camera_2D;
        public Camera Camera_3D;
        /// <summary>
        /// The camera used for painting and all mouse handling. CameraChange only toggles it when
        /// it refers to Camera_2D or Camera_3D; any other camera assigned here is left unchanged.
        /// </summary>
        public Camera Camera;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// When false, Paint still renders but skips SwapBuffers, so the finished frame is not
        /// presented.
        /// </summary>
        public bool SwapBuffersActivated { get; set; }
        /// <summary>
        /// The getter reads only the active camera, but the setter writes both cameras. That way
        /// the colour stays the same after CameraChange.
        /// </summary>
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                 return ConvertColor.CreateColor(Camera.BackgroundColor);
            }
            set
            {
                Camera_2D.BackgroundColor = ConvertColor.CreateOpenTKColor4(value);
                Camera_3D.BackgroundColor = ConvertColor.CreateOpenTKColor4(value);
            }
        }
        /// <summary>
        /// Same read-active/write-both pattern as BackgroundColor, so both cameras share one raster
        /// colour.
        /// </summary>
        public System.Drawing.Color RasterColor
        {
            get
            {
                return ConvertColor.CreateColor(Camera.RasterColor);
            }
            set
            {
                Camera_2D.RasterColor = ConvertColor.CreateOpenTKColor4(value);
                Camera_3D.RasterColor = ConvertColor.CreateOpenTKColor4(value);
            }
        }
        /// <summary>
        /// Reads the flag from the active camera and writes it to both cameras. It keeps the raster
        /// setting consistent across CameraChange.
        /// </summary>
        public bool ShowRaster 
        { 
            get 
            { 
                return Camera.DrawRaster; 
            }
            set 
            {
                Camera_2D.DrawRaster = value;
                Camera_3D.DrawRaster = value;
            }
        } 

        /// <summary>
        /// Drawn in full on every Paint. ObjectsToInteract receives the left-button mouse events,
        /// and ObjectsToDraw supplies the bounding boxes for ZoomAll and receives MouseUp points.
        /// </summary>
        public ObjectsAllList AllObjectsList { get; set; }
        
        /// <summary>
        /// Compared by exact string equality in MouseDown only. "ScreenMove" reserves right-button
        /// presses for camera moves; any other value forwards left presses to the interactive
        /// objects. MouseMove does not check this value.
        /// </summary>
        public string MouseMode
        {
            get;
            set;
        }

        /// <summary>
        /// The GraphicsMode requests 32-bit colour, a 24-bit depth buffer, an 8-bit stencil buffer
        /// and 4 samples for multisampling.
        /// </summary>
        public GLCameraControl() : base(new GraphicsMode(32, 24, 8, 4))
        {
            InitializeComponent();

            AllObjectsList = new ObjectsAllList();
            // The default mode is camera navigation, so left clicks reach objects only after
            // MouseMode is changed.
            MouseMode = "ScreenMove";

            SwapBuffersActivated = true;

            // Add Mouse Event Handlers
            this.MouseWheel += glControl_MouseWheel;

            // MouseWheel is subscribed here only. DeactivateInteraction and ActivateInteraction
            // leave it alone, so wheel zoom always stays active.
            this.MouseMove += glControl_MouseMove;
            this.MouseDown += glControl_MouseDown;
            this.MouseUp += glControl_MouseUp;

            // No GL work is done in the constructor. Load marks the control ready and Paint draws
            // only after that.
            this.Load += glControl_Load;
            this.Resize += glControl_Resize;
            this.Paint += glControl_Paint;

            //
            // Create Camera_2D
            Camera_2D = new Camera()
            {
                Beta = (float)-(Math.PI / 2),
                Znear = -9999.9f,
                Zfar = 9999.9f,
                Ortho = true
            };

            // The 2D camera uses a symmetric near/far range of ±9999.9 because it is orthographic,
            // so geometry behind the camera position is still clipped in.
            Camera_2D.SetPosition(0, 0, 50);

            //
            // Create Camera_3D
            Camera_3D = new Camera()
            {
                Alpha = (float)-(Math.PI / 4),
                Beta = (float)-(Math.PI / 15),
                Zoom = 60.0f,
                Znear = 0.1f,
                Zfar = 9999.9f,
                Ortho = false
            };

            // The 3D camera is perspective with a positive near plane. It starts at the same
            // position as the 2D camera, so toggling keeps the view roughly centred.
            Camera_3D.SetPosition(0, 0, 50);

            //
            // Camera
            Camera = Camera_2D;

        }

/******************************************************************************
 *                                                                            *
 * Camera change                                                              *
 *                                                                            *
 ******************************************************************************/
        public void CameraChange()
        {
            // Toggles between the two built-in cameras. The view settings of each camera are kept
            // while it is inactive.
            if (Camera == Camera_2D)
                Camera = Camera_3D;
            else if (Camera == Camera_3D)
                Camera = Camera_2D;

            // Invalidate queues a Paint, which redraws through the newly selected camera.
            this.Invalidate();
        }

/******************************************************************************
 *                                                                            *
 *  glControl_Load                                                            *
 *                                                                            *
 ******************************************************************************/
        private void glControl_Load(object sender, EventArgs e)
        {
            // Set first so the Resize and Paint that follow are no longer skipped.
            Loaded = true;
            //
            // Set Background and Raster
            BackgroundColor = System.Drawing.Color.LightGray;
            // These assignments go through the property setters, so both cameras get the same
            // defaults.
            RasterColor = System.Drawing.Color.White;
            //
            // Initialization after Connection
            SetupViewport();

        }

/******************************************************************************
 *                                                                            *
 * Setup Tranformation matrix in glControl                                    *
 *                                                                            *
 ******************************************************************************/
        public void SetupViewport()
        {
            // GL calls act on the current context, so this control's context must be made current
            // before the viewport is changed.
            this.MakeCurrent();     // Activate context
            // The viewport covers the whole client area. ZoomAll reads it back with GL.GetInteger
            // to get the aspect ratio.
            GL.Viewport(0, 0, ClientSize.Width, ClientSize.Height);
        }

/******************************************************************************
 *                                                                            *
 *  private void glControl_paint                                              *
 *                                                                            *
 ******************************************************************************/
        void glControl_Paint(object sender, PaintEventArgs e)
        {
            // Paint can arrive before Load, when no context or viewport is set up yet.
            if(!Loaded)
                return;

            this.MakeCurrent();     // Activate context
            //
            // Clear canvas
            InitOpenGL();
            //
            GL.ClearColor(BackgroundColor);
            // The depth buffer is cleared together with the colour buffer because InitOpenGL
            // enables depth testing. Stale depth values would otherwise hide the new frame.
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            //
            this.Camera.SetOpenGLMatrixes();

            //
            // Draw Raster
            this.Camera.DrawKoordinatenkreuz();

            //
            // Objektliste zeichnen
            AllObjectsList.Draw();

            //
            // Buffertausch (load -> Frame buffer)
            if (SwapBuffersActivated)
                SwapBuffers();
            
        }
        /// <summary>
        /// Called at the start of every Paint, so the GL state below is reset each frame even if
        /// drawn objects change it.
        /// </summary>
        private void InitOpenGL()
        {
           // With depth testing on, nearer geometry hides farther geometry regardless of draw
           // order.
           GL.Enable(EnableCap.DepthTest); 
           GL.ClearColor(BackgroundColor);
           // 1.0 is the far end of the depth range, so every fragment at the clear depth or nearer
           // passes the test.
           GL.ClearDepth(1.0f);

            // Blending must be on for the point, line and polygon smoothing below to show as soft
            // edges.
            GL.Enable(EnableCap.Blend);
            GL.Enable(EnableCap.PointSmooth);
            GL.Enable(EnableCap.LineSmooth);
            GL.Enable(EnableCap.PolygonSmooth);

            // Standard alpha blending: the source colour is weighted by its alpha and the existing
            // pixel by one minus that alpha.
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            GL.ShadeModel(ShadingModel.Smooth);

            // Lequal lets a fragment at exactly the stored depth pass. Something drawn later at
            // the same depth as the raster therefore still appears.
            GL.DepthFunc(DepthFunction.Lequal); 

            // Both polygon faces are drawn filled rather than as outlines or points.
            GL.PolygonMode(MaterialFace.FrontAndBack, OpenTK.Graphics.OpenGL.PolygonMode.Fill);

        }
/******************************************************************************
 *                                                                            *
 *  private void glControl_Resize                                             *
 *                                                                            *
 ******************************************************************************/
        private void glControl_Resize(object sender, EventArgs e)
        {
            // Resize fires during creation before Load. Load calls SetupViewport itself.
            if(!Loaded)
                return;

            // The viewport must follow the new client size, or drawing would stay stretched to the
            // old size.
            SetupViewport();
            this.Invalidate();
            
        }

/******************************************************************************
 *                                                                            *
 *  Interaction Deactivation                                                  *
 *                                                                            *
 ******************************************************************************/
        public void DeactivateInteraction()
        {
            // Removing a handler that is not subscribed does nothing, so repeated calls are
            // harmless.
            this.MouseMove -= glControl_MouseMove;
            this.MouseDown -= glControl_MouseDown;
            this.MouseUp -= glControl_MouseUp;         
        }

/******************************************************************************
 *                                                                            *
 *  Interaction Activation                                                    *
 *                                                                            *
 ******************************************************************************/
        public void ActivateInteraction()
        {
            // Each call adds one more subscription. Since the constructor already subscribes, this
            // must follow DeactivateInteraction, or each event would run its handler twice.
            this.MouseMove += glControl_MouseMove;
            this.MouseDown += glControl_MouseDown;
            this.MouseUp += glControl_MouseUp; 
        }


/******************************************************************************
 *                                                                            *
 *  private void OpenTkControl_MouseDown                                      *
 *                                                                            *
 ******************************************************************************/
        
        private void glControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Mouse presses before Load are ignored.
            if (!Loaded)
                return;

            Vector3D aktwXYPtn;
            Vector2d aktwXYPtn2;

            // Screen coordinates are stored here, and MouseMove converts them back with
            // PointToClient. Storing screen coordinates keeps the drag reference valid when the
            // cursor leaves the control.
            _lastMouseLocation = new Vector3D(Cursor.Position.X, Cursor.Position.Y, 0.0);
            // In this mode only the right button sets a flag. A left press leaves the flags from
            // the previous press unchanged.
            if (MouseMode == "ScreenMove")
            {
                if (System.Windows.Forms.MouseButtons.Right == e.Button)
                {
                    _panRotate = false;
                    _move = true;
                }

                // In 3D this overrides the _move setting made just above, so only one flag ends up
                // true.
                if (System.Windows.Forms.MouseButtons.Right == e.Button && Camera == Camera_3D) 
                {
                    _panRotate = true;
                    _move = false;
                }
            }
            else
            {                
                if (System.Windows.Forms.MouseButtons.Left == e.Button)     // Draw button
                {
                    // Converts the client pixel to a world point. A null result means no point
                    // could be found, and the handler returns without redrawing.
                    aktwXYPtn = Camera.GetPointXYPtn(e.X, e.Y);
                    if (aktwXYPtn == null)
                        return;

                    aktwXYPtn2 = new Vector2d(aktwXYPtn.X, aktwXYPtn.Y);

                    AllObjectsList.ObjectsToInteract.MouseDown(e, aktwXYPtn2);

                }

                // Both flags are cleared so the matching MouseUp is forwarded to the objects
                // instead of being swallowed.
                _panRotate = false;
                _move = false;
            }
            this.Invalidate();

        }

/******************************************************************************
 *                                                                            *
 *  private void OpenTkControl_MouseMove                                      *
 *                                                                            *
 ******************************************************************************/
        
        private void glControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Movement before Load is ignored.
            if (!Loaded)
                return;
            
            // pan and rotate screen
            if (_lastMouseLocation == null)
                return;

            // Screen-pixel deltas, used only for 3D rotation. Pan and zoom use world-space deltas
            // instead.
            double diffX = Cursor.Position.X - _lastMouseLocation.X;
            double diffY = Cursor.Position.Y - _lastMouseLocation.Y;

            Vector3D aktwXYPtn;
            Vector2d aktwXYPtn2;

            // Right-button drags move the camera regardless of MouseMode.
            if (System.Windows.Forms.MouseButtons.Right == e.Button)
            {
                double  worldDiffY;  // the drag in world coordinates
                double  worldDiffX;

                Vector3D old;
                Vector3D neu;

                // Both the previous and the current cursor positions are projected into the world.
                // This way pan follows the cursor in world units.
                Point lastPoint = PointToClient(new Point((int)_lastMouseLocation.X, (int)_lastMouseLocation.Y));
                Point point = PointToClient(Cursor.Position);
                old = this.Camera.GetPointXYPtn(lastPoint.X, lastPoint.Y);
                neu = this.Camera.GetPointXYPtn(point.X, point.Y);
                // Returning here leaves _lastMouseLocation unchanged, so the next move is measured
                // from the older position.
                if (old == null || neu == null)
                    return;

                worldDiffX = (neu.X - old.X);
                worldDiffY = (neu.Y - old.Y);

                // Exact equality means only Ctrl is held. A combination such as Ctrl+Shift matches
                // none of the first three branches and falls through to panning.
                if (Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                {
                    float mfactor = 0.01f;
                    // Closer than z 10 the zoom speed is ten times larger per world unit.
                    if (this.Camera.Position.z <= 10.0)
                        mfactor = 0.1f;
                    
                    // Example: worldDiffY 5 with mfactor 0.01 gives z × 0.95. Near the camera
                    // (mfactor 0.1) it gives z × 0.5. A world drag of 100 units (10 when near)
                    // makes the factor zero.
                    this.Camera.Position.z *= Convert.ToSingle(1.0 - worldDiffY * mfactor);
                }
                else if (Control.ModifierKeys == System.Windows.Forms.Keys.Shift && Camera == Camera_3D)                    
                {
                    //
                    // Drehen
                    this.Camera.Alpha += Convert.ToSingle(diffY * 0.01f);
                    // 0.01 radian per pixel: a 100-pixel horizontal drag turns Beta by 1 radian.
                    // Vertical drags change Alpha.
                    this.Camera.Beta += Convert.ToSingle(diffX * 0.01f);

                    // The loops wrap both angles into 0 to 2π. Example: Alpha -0.1 becomes about
                    // 6.183.
                    while (this.Camera.Alpha < 0)
                        this.Camera.Alpha += Convert.ToSingle(2 * Math.PI);

                    while (this.Camera.Alpha > 2 * Math.PI)
                        this.Camera.Alpha -= Convert.ToSingle(2 * Math.PI);

                    while (this.Camera.Beta < 0)
                        this.Camera.Beta += Convert.ToSingle(2 * Math.PI);

                    while (this.Camera.Beta > 2 * Math.PI)
                        this.Camera.Beta -= Convert.ToSingle(2 * Math.PI);
                }
                else if (Control.ModifierKeys == System.Windows.Forms.Keys.Alt || Control.ModifierKeys == System.Windows.Forms.Keys.Shift && Camera == Camera_2D)
                {
                    //
                    // 2D Rotieren
                    Vector3D center = new Vector3D(0, 0, 0);
                    // Angles are measured around the world origin, not around the view centre.
                    Vector3D v0 = new Vector3D(old.X - center.X, old.Y - center.Y, 0);
                    Vector3D v1 = new Vector3D(neu.X - center.X, neu.Y - center.Y, 0);
                    double angle1 = Math.Atan2(v1.Y, v1.X);
                    double angle0 = Math.Atan2(v0.Y, v0.X);

                    // Example: old at (1,0) gives angle0 0, neu at (0,1) gives angle1 π/2. The
                    // angle is then -π/2, so Gamma increases by π/2. Gamma is not wrapped.
                    double angle = angle0 - angle1;

                    this.Camera.Gamma -= (float)angle;
                }
                else
                {
                    //
                    // 2D Verschieben
                    CGeom3d.Vec_3d pos = this.Camera.GetCameraPos;
                    // The camera position moves by the world-space drag delta.
                    pos.x += worldDiffX; 
                    pos.y += worldDiffY;
                                       
                    // The moved position is applied back to the camera through SetPosition.
                    this.Camera.SetPosition(pos.x, pos.y, pos.z);
                }
                // The reference point advances so that the next step applies only the new
                // movement.
                _lastMouseLocation.X = Cursor.Position.X;
                _lastMouseLocation.Y = Cursor.Position.Y;
                _lastMouseLocation.Z = 0.0;

                this.Invalidate();
                return;
            }
            else if (System.Windows.Forms.MouseButtons.Left == e.Button)   // Linke Maustaste im Polygonmode
            {
                // Left drags are forwarded in any MouseMode. A null world point drops the event.
                aktwXYPtn = Camera.GetPointXYPtn(e.X, e.Y);
                if (aktwXYPtn == null)
                    return;
               
                aktwXYPtn2 = new Vector2d(aktwXYPtn.X, aktwXYPtn.Y);

                AllObjectsList.ObjectsToInteract.MouseMove(e, aktwXYPtn2);

            }

        }

/******************************************************************************
 *                                                                            *
 *  private void OpenTkControl_MouseUp                                        *
 *                                                                            *
 ******************************************************************************/
        private void glControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (!Loaded)
                return;

            // A release that ends a camera drag is consumed here and does not reach the objects or
            // cause a redraw.
            if (_panRotate || _move)
            {
                _panRotate = false;
                _move = false;
                return;
            }

            // Mouse up event in all Sockets
            AllObjectsList.ObjectsToInteract.MouseUp(e);

            // Bei Klick in einen Sockel soll diese Zeichenoperation übernehmen -> keine Lchte
            if (AllObjectsList.ObjectsToInteract.FoundInteractObj())
            {
                // When an interactive object was hit, the release point is also passed to
                // ObjectsToDraw in world coordinates.
                Vector3D aktwXYPtn = Camera.GetPointXYPtn(e.X, e.Y);
                if (aktwXYPtn == null)
                    return;

                Vector2d aktwXYPtn2 = new Vector2d(aktwXYPtn.x, aktwXYPtn.y);

                // POINT in description of object
                AllObjectsList.ObjectsToDraw.MouseUp(e, aktwXYPtn2);
            }

            this.Invalidate();
            
        }

/******************************************************************************
 *                                                                            *
 *   OpenTkControl_MouseWheel                                                    *
 *                                                                            *
 ******************************************************************************/
        private void glControl_MouseWheel(object sender, MouseEventArgs e)
        {
           if (!Loaded)
                return;
            //
            // Zoom
            float mfactor = 0.0005f;
            // Near the camera each wheel unit zooms twice as strongly.
            if (Camera.Position.z <= 10.0)
                mfactor = 0.001f;

           // Example: one standard wheel notch (Delta 120) gives 1 - 0.06, so z shrinks by 6%.
           // With z at 10 or below it shrinks by 12%. Scrolling the other way multiplies z by 1.06
           // or 1.12.
           this.Camera.Position.z *= Convert.ToSingle(1.0 - e.Delta * mfactor);

            this.Invalidate();
            
        }

        public void ZoomAll()
        {
            //Aktuelle Perspektive wird ermittelt
            BoundingBox allObjBb = new BoundingBox();
            
            // The same box is passed to every drawable object so that it grows to cover all of
            // them.
            if(AllObjectsList.ObjectsToDraw.Count>0)
            {
                foreach (GeoObject obj in AllObjectsList.ObjectsToDraw)
                {
                    obj.GetBoundingBox(allObjBb);
                }
            }

            Vector3D vMin = allObjBb.GetMin();
            Vector3D vMax = allObjBb.GetMax();

            // With no drawable objects or an invalid box, the camera is left as it is.
            if (!allObjBb.IsValid())
                return;

            if (Camera == Camera_2D)
            {

                // The camera is centred on the box midpoint, passed to SetPosition with both signs
                // negated.
                CGeom3d.Vec_3d vMitte = (vMin + vMax) / 2;
                double zoom = Camera.Position.z;
                if (zoom <= 0)  // sollte eigentlich nicht sein
                {
                    zoom = 50;
                }
                else
                {
                    // Example: a box 100 × 40 from the origin gives centre (50,20) and z 50.
                    // SetPosition then gets (-50, -20, 50).
                    zoom = Math.Max(vMax.X - vMin.X, vMax.Y - vMin.Y) / 2;
                }
                Camera.SetPosition(-vMitte.x, -vMitte.y, zoom);
            }
            else
            {
                CGeom3d.Vec_3d vMitte = (vMin + vMax) / 2;
                
                double zoom = Camera.Position.z;
                if (zoom <= 0)  // sollte eigentlich nicht sein
                {
                    zoom = 50;
                }
                else
                {
                   // 45/360·π is 22.5°, half of a 45° vertical field of view, and tan(22.5°) is
                   // about 0.4142. A box 40 units tall gives d1 = 20/0.4142 ≈ 48.3.
                   double d1 = (vMax.Y - vMin.Y) / 2 / Math.Tan(45f / 360f * Math.PI);                   
                   int[] viewport = new int[4];
	               // This reads the viewport of the current GL context, which SetupViewport made
	               // current for this control.
	               GL.GetInteger(GetPName.Viewport, viewport);
                   double aspect = Convert.ToDouble(viewport[2]) / Convert.ToDouble(viewport[3]);
                   // The width is divided by the aspect ratio. Example: width 100 and an 800 × 400
                   // viewport (aspect 2) give d2 ≈ 60.4. The larger distance wins, so both
                   // dimensions fit.
                   double d2 = (vMax.X - vMin.X) / 2 / Math.Tan(45f / 360f * Math.PI) / aspect;

                   zoom = Math.Max(d2, d1);
                }
                Camera.SetPosition(-vMitte.x, -vMitte.y, zoom);

                // The orientation is reset so the fitted view looks straight at the box.
                Camera.Alpha = 0.0f;
                Camera.Beta = 0.0f;
                Camera.Gamma = 0.0f;
            }
            
            this.Invalidate();

        }

        // Bestimmt d
        // erg: Mittelpunkt "mitte" soll auf "p" zeigen, der sich in der Entfernung möchte.
        //    : Punkt P muss in Entfernung d sein
        // angle: "Öffnungswinkel"
        // zoomfak: mit welchem Faktor etwa neu gezoomt werden soll

        private double GetDistMitte(CGeom3d.Vec_3d mitte, CGeom3d.Vec_3d blick, CGeom3d.Vec_3d p, double angle, ref CGeom3d.Vec_3d erg, double zoomfak)
        {
            // Finds erg on the line through the foot point loPunkt along blick, at a distance
            // where p falls at half the opening angle, and returns the distance from mitte to erg.
            double  a, b, c;
            double  d3, i;
            Vector3D loPunkt = new Vector3D();
            double   dist;

            a = blick.x;
            b = blick.y;
            c = blick.z;
            // Defines the plane through p with normal blick as a·x + b·y + c·z + d3 = 0.
            d3 = - p.x * a - p.y * b - p.z * c;
            i = a*a + b*b + c*c;
                
            // Dividing by the squared normal length makes loPunkt the exact foot of the
            // perpendicular from mitte onto that plane. A zero blick yields NaN.
            dist = (a*mitte.x + b*mitte.y + c*mitte.z + d3) / i;
            loPunkt.x = mitte.x - blick.x * dist;
            loPunkt.y = mitte.y - blick.y * dist;
            loPunkt.z = mitte.z - blick.z * dist;

            double dall = Math.Sqrt( Math.Pow(loPunkt.x - p.x, 2) + Math.Pow(loPunkt.y - p.y, 2) + Math.Pow(loPunkt.z - p.z, 2));

            // Example: mitte (0,0,0), blick (0,0,1), p (3,0,0), angle π/2, zoomfak 1. Here dall is
            // 3 and ret is 3, so erg is (0,0,-3) and the function returns 3.
            double ret = dall / Math.Tan(angle/2) * zoomfak; // Kosinus / Sinus
            erg.x = loPunkt.x - blick.x * ret;
            erg.y = loPunkt.y - blick.y * ret;
            erg.z = loPunkt.z - blick.z * ret;

            double ret2;
            ret2 = Math.Sqrt( Math.Pow(erg.x-mitte.x,2) + Math.Pow(erg.y-mitte.y,2) + Math.Pow(erg.z-mitte.z,2));

            return ret2;            
        }

        /// <summary>
        /// Rotates v about axis by angle (in radians) using Rodrigues' formula: the part along the
        /// axis is kept, and the perpendicular part is turned by cos and sin. The result is a true
        /// rotation only for a unit-length axis. Example: v (1,0,0), axis (0,0,1), angle π/2 gives
        /// (0,1,0).
        /// </summary>
        public static ZalmeVan.Geometry.Vector3D Rotate(ZalmeVan.Geometry.Vector3D v, ZalmeVan.Geometry.Vector3D axis, double angle)
        {
            // Das Folgende war für die Berechnungen nötig

            double axisxvx = axis.X * v.X;
            double axisxvy = axis.X * v.Y;
            double axisxvz = axis.X * v.Z;


            double axisyvx = axis.Y * v.X;
            double axisyvy = axis.Y * v.Y;
            double axisyvz = axis.Y * v.Z;


            double axiszvx = axis.Z * v.X;
            double axiszvy = axis.Z * v.Y;
            double axiszvz = axis.Z * v.Z;

            double sinAngle = Math.Sin(angle);
            double cosAngle = Math.Cos(angle);

            // den gedrehten Vektor definieren
            double xval = axis.X * (axisxvx + axisyvy + axiszvz) + (v.X * (axis.Y * axis.Y + axis.Z * axis.Z) - axis.X * (axisyvy + axiszvz)) * cosAngle + (-axiszvy + axisyvz) * sinAngle;
            // The sin term is the cross product axis × v, so the rotation is counter-clockwise
            // when viewed from the axis tip.
            double yval = axis.Y * (axisxvx + axisyvy + axiszvz) + (v.Y * (axis.X * axis.X + axis.Z * axis.Z) - axis.Y * (axisxvx + axiszvz)) * cosAngle + (axiszvx - axisxvz) * sinAngle;
            double zval = axis.Z * (axisxvx + axisyvy + axiszvz) + (v.Z * (axis.X * axis.X + axis.Y * axis.Y) - axis.Z * (axisxvx + axisyvy)) * cosAngle + (-axisyvx + axisxvy) * sinAngle;


            // den Rückgabevektor in einen Vektor verwandeln
            return new ZalmeVan.Geometry.Vector3D(xval, yval, zval);
            

        }

        protected override void Dispose(bool disposing)
        {
            // Only disposes the component container when it exists and disposal was explicit, then
            // lets GLControl release its context.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets font-based auto-scaling and the control name, inside a suspended layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GLCameraControl";
            this.ResumeLayout(false);
        }

    }
}
