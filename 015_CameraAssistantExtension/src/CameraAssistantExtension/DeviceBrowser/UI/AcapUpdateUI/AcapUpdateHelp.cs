/*
 * Shows a fixed help dialog whose content is an HTML page built from localized resource strings
 * and embedded screenshots. The constructor lays out the form and then assigns the generated HTML
 * to the WebBrowser's DocumentText. Screenshots are inlined as base64 data URIs, and square
 * brackets in resource text become italic tags.
 */
using Telvonex.OptimizerCommon.UI;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CameraAssistantExtension.Properties;
using System.ComponentModel;

namespace CameraAssistantExtension.DeviceBrowser.UI.AcapUpdateUI
{
	public class AcapUpdateHelp : OptimizerForm
	{
		private RichTextBox infoRtf;
		private WebBrowser webBrowser;
		private IContainer components = null;

		public AcapUpdateHelp()
		{
			InitializeComponent();

			webBrowser.DocumentText = GetHtml();
		}

		[Localizable(false)]
		private string GetHtml()
		{
			var html = new StringBuilder();
			html.Append("<html><head>");
			html.Append("<style>");
			html.Append(GetCss());
			html.Append("</style>");
			html.Append("</head><body>");

			html.Append("<h1>");
			html.Append(Resources.AcapUpdateHelpHeader);
			html.Append("</h1>");

			html.Append("<p>");
			// Italic runs before Format, so brackets have already become tags. The {0} placeholder
			// in the resource text receives the inline screenshot wrapped in a span.
			var text = string.Format(Italic(Resources.AcapUpdateHelpParagraph1), "<span>" + GetImageElement(Resources.DeviceSettings_screenshot, "inline") + "</span>");
			html.Append(text);
			html.Append("</p>");

			html.Append(GetImageElement(Resources.Apps_screenshot, "block"));

			html.Append("<p>");
			html.Append(Italic(Resources.AcapUpdateHelpParagraph2));
			html.Append("</p>");

			html.Append("</body></html>");

			return html.ToString();
		}

		[Localizable(false)]
		private string GetCss() => "body {font-family: 'Segoe UI';color: #666666;}\r\n\t\t\t\tp {margin:0px 20px 0px 20px; font-size:10pt; line-height:{0}pt; }\r\n\t\t\t\timg.inline {vertical-align: text-top; margin-top:-1px;}\r\n\t\t\t\timg.block {margin:10px 20px 15px 20px;}\r\n\t\t\t\th1 {font-size:14pt; margin:20px 20px 10px 20px; font-weight: normal;}\r\n\t\t\t\tspan {overflow:visible; display: inline-block; height: 16pt; margin-top:3px}";

		/// <summary>
		/// Each bracket is replaced on its own, so "[Note]" becomes "&lt;i&gt;Note&lt;/i&gt;".
		/// Brackets are not checked for matching pairs.
		/// </summary>
		[Localizable(false)]
		private string Italic(string s) => s.Replace("[", "<i>").Replace("]", "</i>");

		[Localizable(false)]
		private string GetImageElement(Image image, string cssClass)
		{
			// The class value is not quoted, so cssClass has to be a single token such as "inline"
			// or "block".
			string imgStr = "<img class=" + cssClass + " src=\"data:image/png;base64,";
			using (MemoryStream stream = new MemoryStream())
			{
				// The image bytes are written to a memory stream and then base64-encoded into the
				// src attribute.
				image.Save(stream, image.RawFormat);
				imgStr += Convert.ToBase64String(stream.ToArray());
			}

			imgStr += "\">";

			return imgStr;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(AcapUpdateHelp));
			infoRtf = new RichTextBox();
			webBrowser = new WebBrowser();
			SuspendLayout();
			// 
			// infoRtf
			// 
			infoRtf.BorderStyle = BorderStyle.None;
			resources.ApplyResources(infoRtf, "infoRtf");
			infoRtf.Name = "infoRtf";
			// 
			// webBrowser
			// 
			resources.ApplyResources(webBrowser, "webBrowser");
			webBrowser.Name = "webBrowser";
			webBrowser.ScrollBarsEnabled = false;
			// 
			// AcapUpdateHelp
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			Controls.Add(webBrowser);
			Controls.Add(infoRtf);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AcapUpdateHelp";
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			TopMost = true;
			ResumeLayout(false);
		}
	}
}
