/*
 * Declares a P/Invoke to Shell32's SHGetKnownFolderPath, which returns the path of a known folder
 * given its GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace CameraAssistantExtension.DeviceBrowser.UI.AcapUpdateUI
{
	internal class NativeMethods
	{
		[DllImport("Shell32.dll")]
		public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);
	}
}
