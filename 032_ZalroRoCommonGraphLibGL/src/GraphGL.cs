/*
 * Hosts OpenGL rendering inside a Windows Forms control by binding a WGL rendering context to the
 * control's window device context. The constructor obtains the device context, picks and sets a
 * pixel format, creates the context and sets the clear colour. Each paint calls Draw, which makes
 * the context current, clears the frame, sets a pixel-based coordinate system, lets the attached
 * IDrawGL draw, and swaps buffers. Dispose tears the context down.
 */
using ZalroRo.Common.Graph.Lib;
using System;
using System.Runtime.InteropServices;

using OpenGL;
using System.Windows.Forms;

namespace ZalroRo.Common.Graph.LibGL
{
    public class GraphGL : Control
    {
        
        /// <summary>
        /// Callback that draws the scene; it may stay null, in which case Draw presents only the
        /// cleared frame.
        /// </summary>
        IDrawGL drawContents = null;


        bool antialiasing = false;
        public bool Antialiasing {get { return antialiasing; } set { antialiasing = value; }}



        /// <summary>
        /// Rendering context and window device context, both set in the constructor and used
        /// together by every Draw and by ReleaseOpenGL.
        /// </summary>
        IntPtr hRC = IntPtr.Zero;
        IntPtr hDC = IntPtr.Zero;



        /// <summary>
        /// Reading Handle here creates the window handle if needed, so GetDC has a window to bind
        /// to. The clear colour is taken from BackColor once, so a later BackColor change does not
        /// reach the GL frame.
        /// </summary>
        public GraphGL()
        {
            InitializeComponent();

            // Antialiasing is on by default, overriding the field's false initializer.
            antialiasing = true;

            hDC = GetDC(Handle);
            SetupPixelFormat(hDC, out hRC);
            GL.ClearColor(BackColor.R / 255.0f, BackColor.G / 255.0f, BackColor.B / 255.0f, BackColor.A / 255.0f);
        }



        void ReleaseOpenGL()
        {
            wgl.MakeCurrent(hRC, IntPtr.Zero);
            wgl.DeleteContext(hRC);
            wgl.MakeCurrent(hDC, IntPtr.Zero);
            wgl.DeleteContext(hDC);
        }



        /// <summary>
        /// Passing null is allowed and makes Draw skip the callback.
        /// </summary>
        public void SetDrawContents(IDrawGL drawContents)
        {
            this.drawContents = drawContents;
        }



        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            Draw();
        }



        /// <summary>
        /// GL.Clear in Draw already fills the whole area, so a GDI background fill is not needed
        /// under the GL frame.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            //背景は何も描かない
        }
        





        /// <summary>
        /// Chooses the closest available pixel format for the requested RGBA, 32-bit colour, 8-bit
        /// alpha and 24-bit depth, applies it, then creates and activates the rendering context.
        /// Each failing step throws, and hRC is only usable once all steps pass.
        /// </summary>
        static void SetupPixelFormat(IntPtr hDC, out IntPtr hRC)
        {
            var pixelFormatDescriptor = new PIXELFORMATDESCRIPTOR();
            pixelFormatDescriptor.dwFlags = 0x25;
            pixelFormatDescriptor.iPixelType = PFD_TYPE_RGBA;
            pixelFormatDescriptor.cColorBits = 32;
            pixelFormatDescriptor.cAlphaBits = 8;
            pixelFormatDescriptor.cDepthBits = 24;

            var iPixelFormat = ChoosePixelFormat(hDC, ref pixelFormatDescriptor);
            if (iPixelFormat == 0)
            {
                throw new Exception("Error : Cann't Find A Suitable PixelFormat.");
            }

            if (!SetPixelFormat(hDC, iPixelFormat, ref pixelFormatDescriptor))
            {
                throw new Exception("Error : Cann't Set The PixelFormat.");
            }

            //GLレンダリングコンテキストの取得
            hRC = wgl.CreateContext(hDC);
            if (hRC == IntPtr.Zero)
            {
                throw new Exception("Error : Cann't Create A GLRendering Context.");
            }

            //GLレンダリングコンテキストとデバイスコンテキストを関連付け
            if (wgl.MakeCurrent(hDC, hRC) != 1)
            {
                var iErrorCode = GL.GetError();
                if (iErrorCode != 0)
                {
                    throw new Exception("GL Error : " + iErrorCode);
                }
            }
        }



        /// <summary>
        /// Public, so callers can redraw outside a paint event; it re-makes the context current
        /// first so it targets this control's context.
        /// </summary>
        public void Draw()
        {
            float dpiRatioX;
            float dpiRatioY;
            CalcDpiRatio(out dpiRatioX, out dpiRatioY);

			wgl.MakeCurrent(hDC, hRC);

            // The viewport is sized in device pixels: a 200-pixel-wide control at 144 DPI gives a
            // ratio of 1.5 and a 300-pixel viewport.
            GL.Viewport(0, 0, (int)(this.Width * dpiRatioX), (int)(this.Height * dpiRatioY));

            GL.Clear(GL.GL_COLOR_BUFFER_BIT | GL.GL_DEPTH_BUFFER_BIT);

            //非線形を滑らかにする設定
            if (antialiasing)
            {
                GL.Enable(GL.GL_LINE_SMOOTH);
                GL.Enable(GL.GL_BLEND);
                GL.BlendFunc(GL.GL_SRC_ALPHA, GL.GL_ONE_MINUS_SRC_ALPHA);
                GL.Hint(GL.GL_LINE_SMOOTH_HINT, GL.GL_DONT_CARE);
            }

            GL.MatrixMode(GL.GL_MODELVIEW);
            GL.LoadIdentity();
            // The push and the pop after DrawGL restore the modelview matrix, so the callback's
            // transforms do not outlive one frame.
            GL.PushMatrix();

            double w = this.Width;
            double h = this.Height;
            // Scale and translate map control coordinates to clip space with the origin top-left
            // and y pointing down. At 96 DPI the ratio is 1, the y translation is -0.5h, so point
            // (0,0) maps to (-1, 1) and (w,h) maps to (1, -1).
            GL.Scaled(2.0 / w, -2.0 / h, 1.0);
            GL.Translated(-0.5 * w, (0.5 - 1.0 / dpiRatioY) * h, 0);

            if (drawContents != null)
            {
                drawContents.DrawGL();
            }

            GL.PopMatrix();

            wgl.SwapBuffers(hDC);
        }



        /// <summary>
        /// Loads opengl32.dll into the process before the gdi32 SetPixelFormat call.
        /// </summary>
        static bool SetPixelFormat(IntPtr deviceContext, int pixelFormat, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor)
        {
            LoadLibrary("opengl32.dll");
            return _SetPixelFormat(deviceContext, pixelFormat, ref pixelFormatDescriptor);
        }

        /// <summary>
        /// Compares the window's DPI against 96: 120 DPI gives 1.25 on that axis.
        /// </summary>
        public void CalcDpiRatio(out float dpiRatioX, out float dpiRatioY)
        {
            using (var g = System.Drawing.Graphics.FromHwnd(Handle))
            {
                dpiRatioX = g.DpiX / 96;
                dpiRatioY = g.DpiY / 96;
            }
        }



        #region ネイティブライブラリからのインポート
        /// <summary>
        /// Win32 pixel-format constants used with PIXELFORMATDESCRIPTOR.
        /// </summary>
        private const int PFD_TYPE_RGBA = 0;
        private const int PFD_TYPE_COLORINDEX = 1;

        private const int PFD_MAIN_PLANE = 0;
        private const int PFD_OVERLAY_PLANE = 1;
        private const int PFD_UNDERLAY_PLANE = -1;

        private const int PFD_DOUBLEBUFFER = 1;
        private const int PFD_STEREO = 2;
        private const int PFD_DRAW_TO_WINDOW = 4;
        private const int PFD_DRAW_TO_BITMAP = 8;
        private const int PFD_SUPPORT_GDI = 16;
        private const int PFD_SUPPORT_OPENGL = 32;
        private const int PFD_GENERIC_FORMAT = 64;
        private const int PFD_NEED_PALETTE = 128;
        private const int PFD_NEED_SYSTEM_PALETTE = 256;
        private const int PFD_SWAP_EXCHANGE = 512;
        private const int PFD_SWAP_COPY = 1024;
        private const int PFD_SWAP_LAYER_BUFFERS = 2048;
        private const int PFD_GENERIC_ACCELERATED = 0x1000;
        private const int PFD_SUPPORT_DIRECTDRAW = 0x2000;


        /// <summary>
        /// Sequential layout so the fields are marshalled in the order of the Win32 structure;
        /// fields left unset stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PIXELFORMATDESCRIPTOR
        {
            public short nSize;
            public short nVersion;

            public int dwFlags;

            public byte iPixelType;

            public byte cColorBits;
            public byte cRedBits;
            public byte cRedShift;

            public byte cGreenBits;
            public byte cGreenShift;

            public byte cBlueBits;
            public byte cBlueShift;

            public byte cAlphaBits;
            public byte cAlphaShift;

            public byte cAccumBits;
            public byte cAccumRedBits;
            public byte cAccumGreenBits;
            public byte cAccumBlueBits;
            public byte cAccumAlphaBits;

            public byte cDepthBits;
            public byte cStencilBits;
            public byte cAuxBuffers;

            public byte iLayerType;
            public byte bReserved;

            public int dwLayerMask;
            public int dwVisibleMask;
            public int dwDamageMask;
        }


        [DllImport("gdi32.dll", EntryPoint = "ChoosePixelFormat", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern int ChoosePixelFormat(IntPtr deviceContext, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor);
        [DllImport("gdi32.dll", EntryPoint = "SetPixelFormat", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool _SetPixelFormat(IntPtr deviceContext, int pixelFormat, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor);




        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern IntPtr LoadLibrary(string fileName);

        [DllImport("user32.dll", EntryPoint = "GetDC", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern IntPtr GetDC(IntPtr windowHandle);

        #endregion






        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// ReleaseOpenGL runs on every Dispose call, whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            this.ReleaseOpenGL();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }

}
