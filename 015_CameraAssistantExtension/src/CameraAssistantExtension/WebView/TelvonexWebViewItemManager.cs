/*
 * Shows a web page as a view item in the client and remembers, for each item, the address and zoom
 * level it last had. The platform first restores the two stored properties through
 * PropertiesLoaded, then asks GenerateViewItemWpfUserControl for the UI, which builds the browser
 * control from them. If the browser cannot start, an error control is returned instead. When the
 * browser control closes, its OnClose event writes the final address and zoom back into the item
 * properties, so the next load reopens the same page.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.WebBrowser;
using CameraAssistantExtension.WebView.UI;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.WebView;

/// <summary>
/// Owns the one browser control it last created. That reference lets the close handler ignore
/// controls it no longer owns, and lets Dispose release the browser.
/// </summary>
public class TelvonexWebViewItemManager : ViewItemManager, IDisposable
{
    private TelvonexWebViewItemWpfUserControl webViewViewItemUserControl;

    public TelvonexWebViewItemManager() : base(Properties.Resources.WebViewPluginTitle)
    {
    }

    private string savedAddress;

    /// <summary>
    /// Each assignment writes the value to the item property and saves all properties at once, so
    /// the value persists without any further call.
    /// </summary>
    public string SavedAddress
    {
        get => savedAddress;
        set
        {
            savedAddress = value;
            SetProperty(propertyAddressId, savedAddress);
            SaveProperties();
        }
    }

    private string savedZoom;

    public string SavedZoomSetting
    {
        get => savedZoom;
        set
        {
            savedZoom = value;
            SetProperty(propertyZoomSettingId, savedZoom);
            SaveProperties();
        }
    }

    [Localizable(false)]
    private readonly string propertyAddressId = "TelvonexWebViewSavedAddress";

    [Localizable(false)]
    private readonly string propertyZoomSettingId = "TelvonexWebViewSavedZoomSetting";

    /// <summary>
    /// Fills the backing fields directly rather than through the setters, so loading does not
    /// trigger a save.
    /// </summary>
    public override void PropertiesLoaded()
    {
        try
        {
            savedAddress = GetProperty(propertyAddressId);
            savedZoom = GetProperty(propertyZoomSettingId);
        }
        catch (Exception e)
        {
            Tracker.Instance.TrackException(e);
        }
    }

    /// <summary>
    /// A CefRelaunchException gets its own relaunch message; any other failure is tracked and shows
    /// the general load error. The caller always gets a control back.
    /// </summary>
    public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
    {
        try
        {
            // Covers a call that arrives before PropertiesLoaded has filled the field.
            if (savedAddress == null)
                savedAddress = GetProperty(propertyAddressId);

            return CreateAndGetTelvonexWebViewItemWpfUserControl();
        }
        catch (CefRelaunchException ex)
        {
            Log.Error(ex.Message);
            return CreateAndGetErrorViewItemWpfUserControl(Properties.Resources.WebBrowserRelaunchError);
        }
        catch (Exception ex)
        {
            Tracker.Instance.TrackError("Web Browser Load Error", ex);
            return CreateAndGetErrorViewItemWpfUserControl(Properties.Resources.WebBrowserLoadError);
        }
    }

    #region IDisposable Support

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            webViewViewItemUserControl?.ViewModel.WebViewWinFormsUserControl.Dispose();
        }
    }

    #endregion

    private static ViewItemWpfUserControl CreateAndGetErrorViewItemWpfUserControl(string message)
        => new UI.ErrorMessageWpf(message);

    private ViewItemWpfUserControl CreateAndGetTelvonexWebViewItemWpfUserControl()
    {
        var userControl = new TelvonexWebViewItemWpfUserControl(SavedAddress, SavedZoomSetting);

        // An empty stored address means the control has just asked the user for a page. Its chosen
        // address and zoom are saved now, so a restart does not ask again.
        if (string.IsNullOrEmpty(SavedAddress))
        {
            SaveSettings(userControl.ViewModel.WebViewWinFormsUserControl.ZoomValue, userControl.ViewModel.WebViewWinFormsUserControl.AddressValue);
        }

        userControl.ViewModel.WebViewWinFormsUserControl.OnClose += TelvonexWebViewItemUserControl_OnClose;
        webViewViewItemUserControl = userControl;
        return userControl;
    }

    /// <summary>
    /// Zoom is written with the invariant culture, so 110 is stored as "110" on every locale. Each
    /// setter saves, so this call saves twice.
    /// </summary>
    private void SaveSettings(double zoomValue, string address)
    {
        SavedZoomSetting = zoomValue.ToString(CultureInfo.InvariantCulture);
        SavedAddress = address;
    }

    private void TelvonexWebViewItemUserControl_OnClose(object sender, EventArgs e)
    {
        try
        {
            var userControl = sender as UI.TelvonexWebViewUserControl;
            // Only the control this manager holds saves settings. A control that has since been
            // replaced cannot overwrite the newer values.
            if (webViewViewItemUserControl.ViewModel.WebViewWinFormsUserControl == userControl)
            {
                userControl.OnClose -= TelvonexWebViewItemUserControl_OnClose;
                SaveSettings(userControl.ZoomValue, userControl.AddressValue);
            }
        }
        catch (Exception ex)
        {
            Tracker.Instance.TrackException(ex);
        }
    }
}
