using System;
using System.Runtime.InteropServices;

namespace Telvonex.OptimizerCommon.Util.Private
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Returns 0 when the file's signature is trusted.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern uint WinVerifyTrust(IntPtr hwnd, IntPtr pgActionID, IntPtr pWVTData);
    }
}
