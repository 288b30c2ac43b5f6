/*
 * Links the browser control and the toolbar window for one view item.
 * SetWebViewWinFormsUserControl must run first, because CreateToolbar reads the browser's zoom to
 * start the toolbar's readout. It also wires the zoom buttons to change the browser zoom by 10 in
 * either direction. After each change, the toolbar shows the zoom the browser actually took after
 * rounding.
 */
using System;
using Telvonex.ApplicationTracking;
using CameraAssistantExtension.WebView.UI;
using CommunityToolkit.Mvvm.ComponentModel;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.WebView.ViewModels;

internal class TelvonexWebViewWpfItemUserControlVM : ObservableObject
{
    public TelvonexWebViewWpfItemUserControlVM()
    {
    }

    public WebViewToolbar WebViewToolbar { get; private set; }
    public TelvonexWebViewUserControl WebViewWinFormsUserControl { get; private set; }

    private bool showWebView;

    public bool ShowWebView
    {
        get => showWebView;
        set { SetProperty(ref showWebView, value); }
    }

    private string url;

    public string Url
    {
        get => url;
        set { SetProperty(ref url, value); }
    }

    public void SetWebViewWinFormsUserControl(TelvonexWebViewUserControl webViewWinFormsUserControl, bool showWebView)
    {
        WebViewWinFormsUserControl = webViewWinFormsUserControl;
        // Copies the address once. Url does not follow later changes to the browser's address.
        Url = webViewWinFormsUserControl.AddressValue;
        ShowWebView = showWebView;
    }

    public void CreateToolbar()
    {
        try
        {
            WebViewToolbar = new WebViewToolbar();
            WebViewToolbar.ViewModel.ZoomPercentage = (int)Math.Round(WebViewWinFormsUserControl.ZoomValue);

            WebViewToolbar.buttonZoomIn.Click += (o, e) => ChangeZoom(10);
            WebViewToolbar.buttonZoomOut.Click += (o, e) => ChangeZoom(-10);
        }
        catch (Exception e)
        {
            Tracker.Instance.TrackException(e, "Error when creating zoom buttons");
        }
    }

    /// <summary>
    /// Clears the reference after closing, so a second call does nothing.
    /// </summary>
    public void DisposeToolbar()
    {
        WebViewToolbar?.Close();
        WebViewToolbar = null;
    }

    private void ChangeZoom(int amount)
    {
        WebViewWinFormsUserControl?.ChangeZoomLevel(amount);
        WebViewToolbar.ViewModel.ZoomPercentage = (int)WebViewWinFormsUserControl?.ZoomValue;
    }
}
