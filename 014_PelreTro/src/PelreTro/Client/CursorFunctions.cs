using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PelreTro.Client
{
    /// <summary>
    /// get the information about the cursor e.g. if it is hidden.
    /// </summary>
    internal static class CursorFunctions
    {
        /// <summary>
        /// structure in which the cursor information will be returned.
        /// </summary>
        struct CursorInfo
        {
            public Int32   cbSize;        // Specifies the size, in bytes, of the structure.
            public Int32   flags;         // Specifies the cursor state. This parameter can be one of the following values:
                                          //    0             The cursor is hidden.
                                          //    CURSOR_SHOWING    The cursor is showing.
            public IntPtr  hCursor;       // Handle to the cursor. 
            public Point ptScreenPos;   // A POINT structure that receives the screen coordinates of the cursor. 
        }

        /// <summary>
        /// screen coordinates of the cursor.
        /// </summary>
        struct Point
        {
            private readonly int x;
            private readonly int y;
        }

        /// <summary>
        /// returns true if the cursor is hidden or there is no cursor at all.
        /// </summary>
        public static Boolean FlagHidden()
        {
            // flags of 0 means the system cursor is hidden; a null WinForms Cursor.Current is
            // treated the same as hidden.
            return GetCursorInfo().flags == 0 || Cursor.Current == null;
        }

        /// <summary>
        /// get the informations from the DLL.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool GetCursorInfo(out CursorInfo pci);

        /// <summary>
        /// call the DLL and get the informations back.
        /// </summary>
        private static CursorInfo GetCursorInfo()
        {
            var ci = new CursorInfo();
            // GetCursorInfo fails unless cbSize holds the struct size, so it must be set before
            // the call; the out parameter passes that value in because the struct is blittable.
            ci.cbSize = Marshal.SizeOf(typeof(CursorInfo));
            // The bool result is ignored, so on failure the zeroed flags make FlagHidden report
            // hidden.
            GetCursorInfo(out ci);
            return ci;
        }


    }
}
