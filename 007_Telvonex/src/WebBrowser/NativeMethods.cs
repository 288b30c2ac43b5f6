/*
 * Win32 user32 calls that WebBrowserControl uses to reparent, restyle and resize the browser
 * window.
 */
using System;
using System.Runtime.InteropServices;

namespace Telvonex.WebBrowser
{
    internal class NativeMethods
    {
        public const int GwlStyle = -16;
        public const int WsVisible = 268435456;
        public const int WmClose = 16;

        /// <summary>
        /// A missing user32 surfaces as DllNotFoundException, a subclass of TypeLoadException,
        /// which is the type WebBrowserControl catches.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
        public static extern long SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>
        /// Takes the style as a long; the ANSI entry point takes and returns a 32-bit value.
        /// </summary>
        public static long SetWindowLong(IntPtr hwnd, int nIndex, long dwNewLong)
        {
            // The unchecked cast keeps only the low 32 bits. The one style passed in, 268435456,
            // is below 2^31, so it arrives unchanged.
            return SetWindowLongNative(hwnd, nIndex, unchecked((int)dwNewLong));
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowLongA", SetLastError = true)]
        private static extern int SetWindowLongNative(IntPtr hwnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "MoveWindow", SetLastError = true)]
        public static extern bool MoveWindow(IntPtr hwnd, int x, int y, int cx, int cy, bool repaint);
    }
}
