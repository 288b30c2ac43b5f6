// Stand-in for the VMS SDK (VideoOS.*): the Smart Client's state a plug-in reads (theme, shown work space and
// its state) and services it asks for (theming, printing). See the README.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VideoOS.Platform.Client;
using VideoOS.Platform.UI;

namespace VideoOS.Platform
{
    public class ClientControl
    {
        /// <summary>The view item property holding the FQID (its XML) of the camera shown in it.</summary>
        public const string EmbeddedCameraFQIDProperty = "EmbeddedCameraFQID";

        public static readonly Guid LiveBuildInWorkSpaceId = new Guid("5d9a1a50-3f3c-4a43-9b8e-200000000001");
        public static readonly Guid PlaybackBuildInWorkSpaceId = new Guid("5d9a1a50-3f3c-4a43-9b8e-200000000002");

        private static readonly ClientControl instance = new ClientControl();
        private readonly List<Control> themedControls = new List<Control>();

        public static ClientControl Instance => instance;

        public Theme Theme { get; } = new Theme();

        /// <summary>The PC's microphone, as a source for an OutgoingSpeakerController.</summary>
        public VideoOS.Platform.Data.PcAudioRecorder GeneratePcAudioRecorder() => new VideoOS.Platform.Data.PcAudioRecorder();

        /// <summary>An audio player control for a plug-in's own window.</summary>
        public AudioPlayerControl GenerateAudioPlayerControl() => new AudioPlayerControl();

        /// <summary>An audio player control for the given Smart Client window.</summary>
        public AudioPlayerControl GenerateAudioPlayerControl(WindowInformation windowInformation) => new AudioPlayerControl(windowInformation);

        /// <summary>The work space the Smart Client shows (the host sets it).</summary>
        public Item ShownWorkSpace { get; set; }

        public WorkSpaceState WorkSpaceState { get; set; } = WorkSpaceState.Normal;

        /// <summary>Gives the control the theme's colours now and whenever the host changes the theme.</summary>
        public void RegisterUIControlForAutoTheming(Control control)
        {
            lock (themedControls)
            {
                themedControls.Add(control);
            }
            ApplyTheme(control);
        }

        /// <summary>
        /// Gives a WPF control the theme's colours now (WPF controls are not recoloured later). Taken as object so that
        /// callers without WPF references still bind the WinForms overload.
        /// </summary>
        public void RegisterUIControlForAutoTheming(object element)
        {
            if (element is System.Windows.Controls.Control control)
            {
                control.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(Theme.BackgroundColor.R, Theme.BackgroundColor.G, Theme.BackgroundColor.B));
                control.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(Theme.TextColor.R, Theme.TextColor.G, Theme.TextColor.B));
            }
        }

        /// <summary>Changes the theme (host): recolours the registered controls; the host sends ThemeChangedIndication.</summary>
        public void SetTheme(ThemeType themeType)
        {
            Theme.ThemeType = themeType;
            lock (themedControls)
            {
                themedControls.ForEach(ApplyTheme);
            }
        }

        /// <summary>The VMS prints the image with a title and a description; the stand-in saves it as a PNG in the temp folder.</summary>
        public void Print(Bitmap bitmap, string title, string description)
        {
            var file = Path.Combine(Path.GetTempPath(), "print-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".png");
            bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            Trace.WriteLine("Printed '" + title + "' (" + description + ") to " + file);
        }

        private void ApplyTheme(Control control)
        {
            control.BackColor = Theme.BackgroundColor;
            control.ForeColor = Theme.TextColor;
        }
    }
}
