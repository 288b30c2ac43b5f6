using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI.Wpf;
using CameraAssistantExtension.Properties;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VideoOS.Platform.Client;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using Environment = System.Environment;

namespace CameraAssistantExtension.WebView
{
	public partial class URLControl : Window
	{
		/// <summary>
		/// Fallback used on Cancel and whenever the dialog closes without an address.
		/// </summary>
		[Localizable(false)]
		private string defaultAddress = "http://www.vendor.example";

		public URLControl()
		{
			InitializeComponent();
			Icon = ImageHelper.ToImageSource(Telvonex.OptimizerCommon.Properties.Resources.Optimizer);

			Closing += URLControl_Closing;
		}

		public Uri Address { get; set; }

		private void TextBoxAddress_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// A click switches the text to the theme color and clears the placeholder, so
				// typing starts in an empty box.
				TextBoxAddress.Foreground = ToBrush(ClientControl.Instance.Theme.TextColor);
				if (TextBoxAddress.Text == Properties.Resources.URLDefaultAdressText)
				{
					TextBoxAddress.Text = string.Empty;
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Clicking TextBoxAddress failed");
			}
		}

		private void TextBoxAddress_OnLostFocus(object sender, RoutedEventArgs e)
		{
			// Restores the placeholder when the box is left empty; the text color stays as the
			// click set it.
			if (TextBoxAddress.Text == string.Empty)
			{
				TextBoxAddress.Text = Properties.Resources.URLDefaultAdressText;
			}
		}

		[Localizable(false)]
		private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The file dialog opens in the parent folder of the typed path when that path
				// exists as a file or directory, so a typed C:\site\index.html opens C:\site.
				// Otherwise it opens in the parent of the Personal folder.
				string currentAddress = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

				if (File.Exists(TextBoxAddress.Text) || Directory.Exists(TextBoxAddress.Text))
				{
					currentAddress = TextBoxAddress.Text;
				}
				var browseForHtmlDialog = new OpenFileDialog
				{
					InitialDirectory = Path.GetDirectoryName(currentAddress),
					Filter = Properties.Resources.HtmlFilter + @"|*.htm;*.html",
					FilterIndex = 0,
					RestoreDirectory = true
				};
				if (browseForHtmlDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					currentAddress = browseForHtmlDialog.FileName;
					TextBoxAddress.Text = currentAddress;
					TextBoxAddress.Foreground = ToBrush(ClientControl.Instance.Theme.TextColor);
					// Because Address is set here, SetAddressAndClose keeps it and ignores the
					// text box.
					Address = new Uri(@"file:///" + currentAddress);
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Browsing files failed");
			}
		}

		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				SetAddressAndClose();
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Clicking OK failed");
			}
		}

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				CancelAndResetToDefault();
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Clicking Cancel failed");
			}
		}

		private void OnKeyDownHandler(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Key == Key.Return || e.Key == Key.Return)
				{
					SetAddressAndClose();
				}
				if (e.Key == Key.Escape)
				{
					CancelAndResetToDefault();
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Clicking Enter or Escape failed");
			}
		}

		private void CancelAndResetToDefault()
		{
			// Address is set before Close, so the Closing handler leaves it alone and a cancelled
			// dialog still returns the default page.
			TextBoxAddress.Foreground = new SolidColorBrush(System.Windows.Media.Colors.DarkGray);
			TextBoxAddress.Text = Properties.Resources.URLDefaultAdressText;
			Address = new Uri(defaultAddress);
			Close();
		}

		[Localizable(false)]
		private void SetAddressAndClose()
		{
			try
			{
				if (Address == null)
				{
					if (!TextBoxAddress.Text.Contains(@"http://") && !TextBoxAddress.Text.Contains(@"https://"))
					{
						TextBoxAddress.Text = TextBoxAddress.Text.Insert(0, @"http://");
					}
					Address = new Uri(TextBoxAddress.Text);
					if (Address.OriginalString == Properties.Resources.URLDefaultAdressText)
					{
						Address = new Uri(defaultAddress);
					}
				}
				Close();
			}
			catch (UriFormatException ex)
			{
				// A malformed URI is logged and Close is skipped, which leaves the dialog open for
				// another try.
				Log.Error("Uri Address was incorrect format", ex);
			}
		}

		/// <summary>
		/// Copies the alpha and RGB values of a WinForms color into a WPF brush.
		/// </summary>
		private Brush ToBrush(System.Drawing.Color color)
		{
			return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
		}

		private void URLControl_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				if (Address == null)
				{
					Address = new Uri(defaultAddress);
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Closing control failed");
			}
		}
	}
}
