/*
 * Builds the native structures for a WinVerifyTrust signature check of one file and holds the
 * unmanaged memory they point into. WINTRUST_FILE_INFO copies the path and an optional subject
 * Guid into unmanaged memory, and WINTRUST_DATA copies that file info into another unmanaged block
 * whose address it carries, so the file info has to stay undisposed until the check has run.
 * UnmanagedPointer keeps a pointer together with the allocator it came from, so that it is
 * released with the matching free call.
 */
using System;
using System.Runtime.InteropServices;

namespace Telvonex.OptimizerCommon.Util.Private
{
    /// <summary>
    /// The structures WinVerifyTrust (wintrust.dll) takes to check the signature of one file.
    /// </summary>
    internal static class WinTrust
    {
        /// <summary>
        /// Tells UnmanagedPointer which Marshal free call matches the allocation the pointer came
        /// from.
        /// </summary>
        public enum AllocMethod
        {
            HGlobal,
            CoTaskMem
        }

        /// <summary>
        /// Frees the unmanaged memory it holds when disposed.
        /// </summary>
        public sealed class UnmanagedPointer : IDisposable
        {
            private IntPtr pointer;
            private readonly AllocMethod method;

            public UnmanagedPointer(IntPtr pointer, AllocMethod method)
            {
                this.pointer = pointer;
                this.method = method;
            }

            /// <summary>
            /// Hands out the raw address, which is IntPtr.Zero after Dispose, so an address taken
            /// earlier must not be used once the wrapper is disposed.
            /// </summary>
            public static implicit operator IntPtr(UnmanagedPointer unmanagedPointer)
            {
                return unmanagedPointer.pointer;
            }

            public void Dispose()
            {
                if (pointer == IntPtr.Zero)
                {
                    return;
                }

                if (method == AllocMethod.HGlobal)
                {
                    Marshal.FreeHGlobal(pointer);
                }
                else
                {
                    Marshal.FreeCoTaskMem(pointer);
                }

                // Zeroing the pointer makes a second Dispose return early instead of freeing the
                // same memory twice.
                pointer = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The fields are marshalled in declaration order and must match the layout of the native
        /// structure, so none may be reordered, added or removed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public sealed class WINTRUST_FILE_INFO : IDisposable
        {
            /// <summary>
            /// Native code reads the structure's size from this first field, which is the
            /// marshalled size of this class.
            /// </summary>
            private readonly uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            private IntPtr pcwszFilePath;
            /// <summary>
            /// No open handle is passed, so the file is found by its path alone.
            /// </summary>
            private readonly IntPtr hFile = IntPtr.Zero;
            private IntPtr pgKnownSubject;

            public WINTRUST_FILE_INFO(string filePath, Guid subject)
            {
                pcwszFilePath = Marshal.StringToCoTaskMemUni(filePath);
                // With Guid.Empty the subject pointer stays zero and no memory is allocated for
                // it.
                if (subject != Guid.Empty)
                {
                    pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                    Marshal.StructureToPtr(subject, pgKnownSubject, true);
                }
            }

            public void Dispose()
            {
                // Each pointer is zeroed after it is freed, so a second Dispose frees nothing.
                if (pcwszFilePath != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pcwszFilePath);
                    pcwszFilePath = IntPtr.Zero;
                }

                if (pgKnownSubject != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pgKnownSubject);
                    pgKnownSubject = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Checks one file (WTD_CHOICE_FILE) with no user interface, no revocation check and
        /// the verification state closed again after the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class WINTRUST_DATA
        {
            private const uint WTD_UI_NONE = 2;
            private const uint WTD_REVOKE_NONE = 0;
            private const uint WTD_CHOICE_FILE = 1;
            private const uint WTD_STATEACTION_IGNORE = 0;

            /// <summary>
            /// The same layout rule as for WINTRUST_FILE_INFO holds: the order and types of these
            /// fields mirror the native structure.
            /// </summary>
            private readonly uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            private readonly IntPtr pPolicyCallbackData = IntPtr.Zero;
            private readonly IntPtr pSIPClientData = IntPtr.Zero;
            private readonly uint dwUIChoice = WTD_UI_NONE;
            private readonly uint fdwRevocationChecks = WTD_REVOKE_NONE;
            private readonly uint dwUnionChoice = WTD_CHOICE_FILE;
            private readonly IntPtr pInfoStruct;
            private readonly uint dwStateAction = WTD_STATEACTION_IGNORE;
            private readonly IntPtr hWVTStateData = IntPtr.Zero;
            private readonly IntPtr pwszURLReference = IntPtr.Zero;
            private readonly uint dwProvFlags = 0;
            private readonly uint dwUIContext = 0;

            public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
            {
                pInfoStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
                // StructureToPtr copies the file info's pointer values, not the path and Guid
                // behind them, so this copy still points into memory that fileInfo frees on
                // Dispose.
                Marshal.StructureToPtr(fileInfo, pInfoStruct, false);
            }
        }
    }
}
