/*
 * Wraps three imm32 functions to switch a window's IME off: it gets the input context, sets its
 * open status to false, then releases the context.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// IME（入力方式エディタ）の操作
    /// </summary>
    internal static class Ime
    {
        [DllImport("imm32.dll")]
        private static extern IntPtr ImmGetContext(IntPtr hWnd);

        [DllImport("imm32.dll")]
        private static extern bool ImmSetOpenStatus(IntPtr hIMC, bool fOpen);

        [DllImport("imm32.dll")]
        private static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);

        /// <summary>
        /// 指定ウィンドウのIMEを閉じる（直接入力に戻す）
        /// </summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        public static void ImeClose(IntPtr hWnd)
        {
            IntPtr hIMC = ImmGetContext(hWnd);
            // A zero context means the window has no input context; nothing was acquired, so
            // nothing needs releasing.
            if (hIMC == IntPtr.Zero)
            {
                return;
            }
            ImmSetOpenStatus(hIMC, false);
            // Each successful ImmGetContext must be paired with ImmReleaseContext.
            ImmReleaseContext(hWnd, hIMC);
        }
    }
}
