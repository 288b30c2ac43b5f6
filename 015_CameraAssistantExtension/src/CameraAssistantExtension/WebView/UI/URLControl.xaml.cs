/*
 * Dialog that asks for a web address or a local HTML file and leaves the result in Address for the
 * caller to read after it closes. The text box shows a placeholder that is cleared on mouse-down
 * and restored when left empty. Browse fills both the text and a file URI, OK builds a URI from
 * the text only when none is set yet, and Cancel or Escape resets to defaultAddress. The Closing
 * handler makes sure Address is not null after the window closes, whichever way it was closed.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

using Telvonex.OptimizerCommon.UI.Wpf;

using CameraAssistantExtension.WebView.ViewModels;

using VideoOS.Platform;

using System.Windows.Controls;

namespace CameraAssistantExtension.WebView.UI {
    public partial class URLControl : Window {
        [Localizable(false)]
        private string defaultAddress = "http://www.vendor.example";

        public URLControl() {
            InitializeComponent();
            Icon      = ImageHelper.ToImageSource(Telvonex.OptimizerCommon.Properties.Resources.Optimizer);
            Closing  += URLControl_Closing;
        }

        public Uri Address { get; set; }

        private void TextBoxAddress_OnPreviewMouseDown(object sender, MouseButtonEventArgs e) {
            try {
                // Cancel draws the placeholder in dark grey, so clicking in switches to the client
                // theme's text colour before any typing.
                TextBoxAddress.Foreground = ToBrush(VideoOS.Platform.ClientControl.Instance.Theme.TextColor);
                if (TextBoxAddress.Text == Properties.Resources.URLDefaultAdressText) {
                    TextBoxAddress.Text = string.Empty;
                }
            } catch (Exception ex) {
                Tracker.Instance.TrackException(ex, "Clicking TextBoxAddress failed");
            }
        }

        private void TextBoxAddress_OnLostFocus(object sender, RoutedEventArgs e) {
            if (TextBoxAddress.Text == string.Empty) {
                TextBoxAddress.Text = Properties.Resources.URLDefaultAdressText;
            }
        }

        [Localizable(false)]
        private void ButtonBrowse_Click(object sender, RoutedEventArgs e) {
            try {
                string currentAddress = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // An existing file or folder in the box becomes the start point; GetDirectoryName
                // then takes its parent part, so a file opens in its own folder and a folder opens
                // one level up.
                if (File.Exists(TextBoxAddress.Text) || Directory.Exists(TextBoxAddress.Text)) {
                    currentAddress = TextBoxAddress.Text;
                }
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog {
                    InitialDirectory = Path.GetDirectoryName(currentAddress),
                    Filter           = Properties.Resources.HtmlFilter + @"|*.htm;*.html",
                    FilterIndex      = 0,
                    RestoreDirectory = true
                };

                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
                    return;
                }

                string fileNameFromDialog = openFileDialog.FileName;
                TextBoxAddress.Text       = fileNameFromDialog;
                TextBoxAddress.Foreground = ToBrush(VideoOS.Platform.ClientControl.Instance.Theme.TextColor);
                // Setting Address here makes SetAddressAndClose keep this file URI instead of
                // parsing the text.
                Address                   = new Uri("file:///" + fileNameFromDialog);
            } catch (Exception ex) {
                Tracker.Instance.TrackException(ex, "Browsing files failed");
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e) {
            try {
                SetAddressAndClose();
            } catch (Exception ex) {
                Tracker.Instance.TrackException(ex, "Clicking OK failed");
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            try {
                CancelAndResetToDefault();
            } catch (Exception ex) {
                Tracker.Instance.TrackException(ex, "Clicking Cancel failed");
            }
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e) {
            try {
                if (e.Key == Key.Return || e.Key == Key.Return) {
                    SetAddressAndClose();
                }

                if (e.Key == Key.Escape) {
                    CancelAndResetToDefault();
                }
            } catch (Exception ex) {
                Tracker.Instance.TrackException(ex, "Clicking Enter or Escape failed");
            }
        }

        private void CancelAndResetToDefault() {
            TextBoxAddress.Foreground = new SolidColorBrush(Colors.DarkGray);
            TextBoxAddress.Text       = Properties.Resources.URLDefaultAdressText;
            Address                   = new Uri(defaultAddress);
            Close();
        }

        [Localizable(false)]
        private void SetAddressAndClose() {
            try {
                // Text is parsed only when nothing, such as Browse, has set Address before.
                if (Address == null) {
                    if (!TextBoxAddress.Text.Contains("http://")
                       && !TextBoxAddress.Text.Contains("https://")) {
                        TextBoxAddress.Text = TextBoxAddress.Text.Insert(0, "http://");
                    }

                    Address = new Uri(TextBoxAddress.Text);
                    if (Address.OriginalString == Properties.Resources.URLDefaultAdressText) {
                        Address = new Uri(defaultAddress);
                    }
                }

                Close();
            } catch (UriFormatException ex) {
                Telvonex.LoggerRegistryConfig.Log.Error("Uri Address was incorrect format", ex);
            }
        }

        private Brush ToBrush(System.Drawing.Color color) {
            // Copies the four ARGB channels of a WinForms colour into a WPF brush.
            return new SolidColorBrush(
                Color.FromArgb(color.A, color.R, color.G, color.B));
        }

        private void URLControl_Closing(object sender, CancelEventArgs e) {
            try {
                // Runs on every close, including the title-bar button, so Address falls back to
                // defaultAddress when no button set it.
                if (Address == null) {
                    Address = new Uri(defaultAddress);
                }
            } catch (Exception ex) {
                Tracker.Instance.TrackException(ex, "Closing control failed");
            }
        }
    }
}
