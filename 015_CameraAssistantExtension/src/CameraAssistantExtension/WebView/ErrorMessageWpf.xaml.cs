/*
 * Shows a warning icon beside a message passed in at construction. TextBoxMaxWidth reads and
 * writes the text's maximum width, and a read drops any fractional part.
 */
using Telvonex.OptimizerCommon.UI.Wpf;
using CameraAssistantExtension.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace CameraAssistantExtension.WebView
{
	public partial class ErrorMessageWpf : UserControl
	{
		public ErrorMessageWpf(string message)
		{
			InitializeComponent();
			WarningImage.Source = ImageHelper.ToBitmapImage(Properties.Resources.Warning_32x32);
			TextInfo.Text = message;
		}

		public int TextBoxMaxWidth
		{
			get => (int)TextInfo.MaxWidth;
			set => TextInfo.MaxWidth = value;
		}
	}
}
