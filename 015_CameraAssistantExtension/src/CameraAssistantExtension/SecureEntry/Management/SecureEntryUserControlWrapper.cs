namespace CameraAssistantExtension.SecureEntry.Management
{
    using CameraAssistantExtension.SecureEntry.Management.UI;
    using CameraAssistantExtension.SecureEntry.Management.UI.Util;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using VideoOS.Platform;
    using VideoOS.Platform.Admin;

    /// <summary>
    /// A User Control that provides wrappers around our logic within SecureEntryUserControl (WPF).
    /// Inherits from ItemNodeUserControl in the VMS Windows Form SDK.
    /// </summary>
    public partial class SecureEntryUserControlWrapper : ItemNodeUserControl
    {
        /// <summary>
        /// Constructor. Tracks the load event and initializes the hosted WPF control.
        /// </summary>
        public SecureEntryUserControlWrapper()
            : base()
        {
            // The load is tracked before the hosted WPF control is built, so it is recorded even
            // if InitializeComponent throws.
            Tracker.Instance.TrackEvent("Telvonex Secure Entry Loaded");
            InitializeComponent();
        }

        /// <summary>
        /// Catches and logs errors from the VideoOS.Platform.Admin.ItemNodeUserControl OnValidating event handler
        /// </summary>
        /// <param name="e">Event context</param>
        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                // Exceptions are tracked and swallowed so a failure here never reaches the VMS
                // admin host.
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
