/*
 * Declares P/Invoke bindings to opengl32.dll. GL holds immediate-mode drawing, state, matrix and
 * error calls, plus the constants passed to them. wgl holds the calls that create, bind, swap and
 * delete a rendering context for a device context. Each method maps straight to the named export
 * with no checking. GL calls only take effect after wgl.MakeCurrent has bound a context on the
 * calling thread.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenGL
{
    /// <summary>
    /// OpenGL 1.1 functions that opengl32.dll exports directly, and the constants the callers pass
    /// to them. Values are those of the OpenGL specification; some are named both with and
    /// without the GL_ prefix.
    /// </summary>
    public static partial class GL
    {
        /// <summary>
        /// Mode for Begin. Each pair of Vertex2f calls between Begin and End draws one line
        /// segment.
        /// </summary>
        public const Int32 LINES = 0x0001;
        public const Int32 GL_DEPTH_BUFFER_BIT = 0x0100;
        /// <summary>
        /// Source and destination factors for BlendFunc. They only take effect while GL_BLEND is
        /// enabled.
        /// </summary>
        public const Int32 GL_SRC_ALPHA = 0x0302;
        public const Int32 GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const Int32 LINE_SMOOTH = 0x0B20;
        /// <summary>
        /// LINE_SMOOTH and GL_LINE_SMOOTH share one value, so either name works with Enable and
        /// Disable.
        /// </summary>
        public const Int32 GL_LINE_SMOOTH = 0x0B20;
        public const Int32 LINE_STIPPLE = 0x0B24;
        public const Int32 GL_BLEND = 0x0BE2;
        public const Int32 GL_LINE_SMOOTH_HINT = 0x0C52;
        public const Int32 GL_DONT_CARE = 0x1100;
        public const Int32 GL_MODELVIEW = 0x1700;
        /// <summary>
        /// GL_COLOR_BUFFER_BIT and GL_DEPTH_BUFFER_BIT are bits for Clear. OR them together to
        /// clear both buffers in one call.
        /// </summary>
        public const Int32 GL_COLOR_BUFFER_BIT = 0x4000;

        [DllImport("opengl32.dll", EntryPoint = "glBegin")]
        public static extern void Begin(Int32 mode);

        /// <summary>
        /// Every Begin must be matched by End. Between the two, only vertex and color calls such as
        /// Vertex2f and Color3f are allowed.
        /// </summary>
        [DllImport("opengl32.dll", EntryPoint = "glEnd")]
        public static extern void End();

        [DllImport("opengl32.dll", EntryPoint = "glVertex2f")]
        public static extern void Vertex2f(Single x, Single y);

        [DllImport("opengl32.dll", EntryPoint = "glColor3f")]
        public static extern void Color3f(Single red, Single green, Single blue);

        [DllImport("opengl32.dll", EntryPoint = "glEnable")]
        public static extern void Enable(Int32 cap);

        [DllImport("opengl32.dll", EntryPoint = "glDisable")]
        public static extern void Disable(Int32 cap);

        [DllImport("opengl32.dll", EntryPoint = "glBlendFunc")]
        public static extern void BlendFunc(Int32 sfactor, Int32 dfactor);

        [DllImport("opengl32.dll", EntryPoint = "glClearColor")]
        public static extern void ClearColor(Single red, Single green, Single blue, Single alpha);

        [DllImport("opengl32.dll", EntryPoint = "glClear")]
        public static extern void Clear(Int32 mask);

        [DllImport("opengl32.dll", EntryPoint = "glViewport")]
        public static extern void Viewport(Int32 x, Int32 y, Int32 width, Int32 height);

        [DllImport("opengl32.dll", EntryPoint = "glMatrixMode")]
        public static extern void MatrixMode(Int32 mode);

        /// <summary>
        /// PushMatrix and PopMatrix save and restore the matrix of the mode chosen with MatrixMode.
        /// Scaled and Translated applied in between then do not carry over to later drawing. Pushes
        /// and pops must balance.
        /// </summary>
        [DllImport("opengl32.dll", EntryPoint = "glPushMatrix")]
        public static extern void PushMatrix();

        [DllImport("opengl32.dll", EntryPoint = "glPopMatrix")]
        public static extern void PopMatrix();

        [DllImport("opengl32.dll", EntryPoint = "glScaled")]
        public static extern void Scaled(Double x, Double y, Double z);

        [DllImport("opengl32.dll", EntryPoint = "glTranslated")]
        public static extern void Translated(Double x, Double y, Double z);

        /// <summary>
        /// Returns the oldest recorded error flag and clears it. Callers repeat the call until it
        /// returns 0 to drain every error.
        /// </summary>
        [DllImport("opengl32.dll", EntryPoint = "glGetError")]
        public static extern Int32 GetError();
    }

    /// <summary>
    /// The WGL functions of opengl32.dll that tie a rendering context to a window's device context.
    /// </summary>
    public static class wgl
    {
        /// <summary>
        /// Returns IntPtr.Zero on failure. The context must be bound with MakeCurrent before any GL
        /// call and released with DeleteContext.
        /// </summary>
        [DllImport("opengl32.dll", EntryPoint = "wglCreateContext")]
        public static extern IntPtr CreateContext(IntPtr hdc);

        /// <summary>Returns 1 on success and 0 on failure.</summary>
        [DllImport("opengl32.dll", EntryPoint = "wglMakeCurrent")]
        public static extern Int32 MakeCurrent(IntPtr hdc, IntPtr hglrc);

        [DllImport("opengl32.dll", EntryPoint = "wglDeleteContext")]
        public static extern Int32 DeleteContext(IntPtr hglrc);

        /// <summary>
        /// Shows the back buffer of a double-buffered device context once drawing is done.
        /// </summary>
        [DllImport("opengl32.dll", EntryPoint = "wglSwapBuffers")]
        public static extern Int32 SwapBuffers(IntPtr hdc);

        /// <summary>Used by Delegates to look up entry points in the current context's driver.</summary>
        [DllImport("opengl32.dll", EntryPoint = "wglGetProcAddress")]
        internal static extern IntPtr GetProcAddress(string name);
    }
}
