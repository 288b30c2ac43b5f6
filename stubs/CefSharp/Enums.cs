// Stand-in for CefSharp (the Chromium browser control): the enumerations its callers use. Values
// follow Chromium's public error, certificate and menu numbers. See the README.
using System;

namespace CefSharp
{
    /// <summary>
    /// Network error of a failed load.
    /// </summary>
    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3,
        ConnectionReset = -101,
        ConnectionRefused = -102,
        NameNotResolved = -105,
        ConnectionTimedOut = -118,
        CertCommonNameInvalid = -200,
        CertDateInvalid = -201,
        CertAuthorityInvalid = -202,
        InvalidResponse = -320,
        InvalidUrl = -300,
        UnknownUrlScheme = -302,
        TooManyRedirects = -310,
    }

    /// <summary>
    /// Problems found with a server certificate.
    /// </summary>
    [Flags]
    public enum CertStatus
    {
        /// <summary>
        /// Revoked is 1 &lt;&lt; 4 in this stub; in CefSharp and Chromium that bit means
        /// NoRevocationMechanism, and Revoked is 1 &lt;&lt; 6.
        /// </summary>
        None = 0,
        CommonNameInvalid = 1 << 0,
        DateInvalid = 1 << 1,
        AuthorityInvalid = 1 << 2,
        Revoked = 1 << 4,
    }

    /// <summary>
    /// How a navigation came about.
    /// </summary>
    public enum TransitionType
    {
        LinkClicked = 0,
        Explicit = 1,
        AutoSubFrame = 3,
        ClientRedirect = 0x40000000,
    }

    public enum KeyType
    {
        RawKeyDown,
        KeyDown,
        KeyUp,
        Char
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
    }

    public enum CefMenuCommand
    {
        NotFound = -1,
        Back = 100,
        Forward = 101,
        Reload = 102,
        StopLoad = 104,
        Cut = 112,
        Copy = 113,
        Paste = 114,
        SelectAll = 116,
        Print = 131,
        CustomFirst = 220,
        CustomLast = 250,
    }

    /// <summary>
    /// This stub has no SingletonTab, so NewForegroundTab through NewWindow are 2 to 5 here, one
    /// less than in CefSharp.
    /// </summary>
    public enum WindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        NewForegroundTab,
        NewBackgroundTab,
        NewPopup,
        NewWindow,
    }

    public enum CefTerminationStatus
    {
        AbnormalTermination,
        ProcessWasKilled,
        ProcessCrashed,
        OutOfMemory,
    }

    public enum CefJsDialogType
    {
        Alert,
        Confirm,
        Prompt
    }

    [Flags]
    public enum MediaAccessPermissionType
    {
        None = 0,
        DeviceAudioCapture = 1 << 0,
        DeviceVideoCapture = 1 << 1,
        DesktopAudioCapture = 1 << 2,
        DesktopVideoCapture = 1 << 3,
    }

    [Flags]
    public enum PermissionRequestType
    {
        None = 0,
        CameraStream = 1 << 2,
        MicStream = 1 << 9,
    }

    public enum PermissionRequestResult
    {
        Accept,
        Deny,
        Dismiss,
        Ignore
    }
}
