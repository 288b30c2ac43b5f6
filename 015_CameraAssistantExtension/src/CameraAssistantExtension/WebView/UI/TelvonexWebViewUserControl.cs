/*
 * Wraps the embedded web browser in a WinForms control that the WPF view item hosts. On
 * construction it starts the browser engine with a cache folder for the current user. It then
 * takes the address from the stored value, or from a modal address dialog when none is stored, and
 * loads the page at the stored zoom. Zoom values snap to multiples of ten. Close raises OnClose
 * before the browser is disposed, so handlers can still read ZoomValue and AddressValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.WebBrowser;
using Telvonex.WebBrowser.Client;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.WebView.UI;

public class TelvonexWebViewUserControl : UserControl
{
    public event EventHandler OnClose;

    /// <summary>
    /// Holds the absolute URI of the page loaded at setup. It is not updated by later navigation
    /// inside the browser.
    /// </summary>
    public string AddressValue { get; private set; }

    public double ZoomValue
    {
        get => webControl.ZoomLevelPercent;
    }

    private WebBrowserControl webControl;

    private IContainer components = null;

    public TelvonexWebViewUserControl(string savedAddress, string savedZoomSetting)
    {
        InitializeComponent();

        string cachePath = Definitions.RootBrowserCache + new XProtectUserService().GetUserClientPath();
        WebBrowserEngine.Init(cachePath);

        SetupChromeBrowser(savedZoomSetting, GetAddressAsUri(savedAddress));

        Tracker.Instance.TrackEvent("Web View Loaded");
    }

    public void Close()
    {
        try
        {
            OnClose?.Invoke(this, EventArgs.Empty);

            if (webControl != null)
            {
                webControl.Dispose();
            }
        }
        catch (Exception ex)
        {
            Tracker.Instance.TrackException(ex);
        }
    }

    /// <summary>
    /// For example, 110 + 10 gives 120. Because the sum is rounded, 115 + 10 = 125 becomes 120,
    /// since Math.Round rounds 12.5 to the even 12.
    /// </summary>
    public void ChangeZoomLevel(int zoomValue)
    {
        var zoomLevelPercent = webControl.ZoomLevelPercent + zoomValue;

        webControl.ZoomLevelPercent = GetZoomValueRounded(zoomLevelPercent);
    }

    private void SetupChromeBrowser(string savedZoomSetting, Uri address)
    {
        webControl = WebBrowserEngine.CreateNew();
        webControl.Dock = DockStyle.Fill;

        Controls.Add(webControl);

        webControl.ApplyTheme(VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == ThemeType.Dark);
        webControl.SecurityOptions = BrowserSecurityOptions.AllowFileAccessFromFileUrls;

        // The stored zoom must parse as a whole number. A value such as "112.5" fails the parse
        // and leaves the browser's current zoom in place.
        webControl.ZoomLevelPercent = int.TryParse(savedZoomSetting, out var zoomlevelValue) ? GetZoomValueRounded(zoomlevelValue) : ZoomValue;

        webControl.LoadPage(address.AbsoluteUri);
        AddressValue = address.AbsoluteUri;
    }

    /// <summary>
    /// With no stored address, a modal dialog blocks until the user closes it, and its Address is
    /// used.
    /// </summary>
    private Uri GetAddressAsUri(string savedAddress)
    {
        Uri address;

        if (string.IsNullOrEmpty(savedAddress))
        {
            Tracker.Instance.TrackEvent("New Web View Created");

            URLControl addressWindow = new URLControl();
            addressWindow.ShowDialog();

            address = addressWindow.Address;
        }
        else
        {
            address = new Uri(savedAddress);
        }

        return address;
    }

    /// <summary>
    /// Rounds to the nearest ten: 127 gives 130 and 124 gives 120.
    /// </summary>
    private int GetZoomValueRounded(double zoomValue)
            => (int)Math.Round(zoomValue / 10) * 10;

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
        SuspendLayout();
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Name = "TelvonexWebViewUserControl";
        ResumeLayout(false);
    }
}
